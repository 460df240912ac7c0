// Stand-in for the Xfinium.Pdf library (not served): the flow document and its table content.
// Only the members the PDF code calls; FlowWriter lays the content out on PDFsharp pages.
using System;
using System.Collections.Generic;
using System.IO;
using Xfinium.Pdf.Graphics;

namespace Xfinium.Pdf.FlowDocument
{
    /// <summary>
    /// Content added in order and laid out on Save, starting a new page (and raising PageCreated for
    /// its size and margins) whenever the next block or table row does not fit.
    /// </summary>
    public class PdfFlowDocument : PdfDocument
    {
        private readonly List<PdfFlowContent> _contents = new List<PdfFlowContent>();

        public event EventHandler<PdfFlowPageCreatedEventArgs> PageCreated;

        public void AddContent(PdfFlowContent content)
        {
            _contents.Add(content);
        }

        public override void Save(Stream stream)
        {
            using (var writer = new FlowWriter(this))
            {
                foreach (var content in _contents)
                    writer.Write(content);
                writer.Save(stream);
            }
        }

        internal PdfFlowPageDefaults CreatePageDefaults()
        {
            var args = new PdfFlowPageCreatedEventArgs();
            PageCreated?.Invoke(this, args);
            return args.PageDefaults;
        }
    }

    public class PdfFlowPageCreatedEventArgs : EventArgs
    {
        public PdfFlowPageDefaults PageDefaults { get; } = new PdfFlowPageDefaults();
    }

    /// <summary>Page size in points (A4 unless a PageCreated handler sets it) and margins.</summary>
    public class PdfFlowPageDefaults
    {
        public double Width { get; set; } = 595.28;
        public double Height { get; set; } = 841.89;
        public PdfFlowContentMargins Margins { get; } = new PdfFlowContentMargins(0);
    }

    public class PdfFlowContentMargins
    {
        public PdfFlowContentMargins(double all)
            : this(all, all, all, all)
        {
        }

        public PdfFlowContentMargins(double left, double right, double top, double bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>A null edge is not drawn.</summary>
    public class PdfFlowContentBorders
    {
        public PdfPen Left { get; set; }
        public PdfPen Top { get; set; }
        public PdfPen Right { get; set; }
        public PdfPen Bottom { get; set; }
    }

    public abstract class PdfFlowContent
    {
        /// <summary>Space around the block: Top is the gap to the block above.</summary>
        public PdfFlowContentMargins OuterMargins { get; set; } = new PdfFlowContentMargins(0);

        internal abstract void Write(FlowWriter writer, double left, double width);
    }

    public class PdfFlowTableColumn
    {
        /// <summary>Points, or percent of the table width when WidthIsRelativeToTable.</summary>
        public double Width { get; set; }
        public bool WidthIsRelativeToTable { get; set; } = true;
    }

    /// <summary>
    /// A table as wide as the space between the page margins. Rows are never split; a row that does
    /// not fit on the page starts the next page.
    /// </summary>
    public class PdfFlowTableContent : PdfFlowContent
    {
        public PdfFlowTableContent(int columnCount)
        {
            Columns = new PdfFlowTableColumn[columnCount];
            for (int i = 0; i < columnCount; i++)
                Columns[i] = new PdfFlowTableColumn { Width = 100.0 / columnCount };
            Rows = new PdfFlowTableRowCollection(this);
        }

        public PdfFlowTableColumn[] Columns { get; }
        public PdfFlowTableRowCollection Rows { get; }
        /// <summary>Settings for cells that set none of their own (font, colour, margins).</summary>
        public PdfFlowTableCell DefaultCell { get; } = new PdfFlowTableStringCell
        {
            Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10),
            Color = new PdfBrush(new PdfRgbColor(0, 0, 0)),
            InnerMargins = new PdfFlowContentMargins(0)
        };
        /// <summary>Pen for every edge of the cells that have no Borders of their own.</summary>
        public PdfPen Border { get; set; }
        public double MinRowHeight { get; set; }

        internal override void Write(FlowWriter writer, double left, double width)
        {
            var columnLeft = new double[Columns.Length + 1];
            columnLeft[0] = left;
            for (int i = 0; i < Columns.Length; i++)
            {
                var column = Columns[i];
                columnLeft[i + 1] = columnLeft[i] + (column.WidthIsRelativeToTable ? width * column.Width / 100 : column.Width);
            }

            foreach (var row in Rows)
            {
                // Places the cells on their columns; the spans must not pass the last column.
                var placed = new List<(PdfFlowTableCell Cell, double Left, double Width)>();
                int columnIndex = 0;
                foreach (var cell in row.Cells)
                {
                    int end = Math.Min(Columns.Length, columnIndex + (int)Math.Max(1u, cell.ColSpan));
                    if (columnIndex >= end)
                        throw new InvalidOperationException("The row has more cells than the table has columns.");
                    placed.Add((cell, columnLeft[columnIndex], columnLeft[end] - columnLeft[columnIndex]));
                    columnIndex = end;
                }

                double height = MinRowHeight;
                foreach (var p in placed)
                    height = Math.Max(height, p.Cell.Measure(writer, this, p.Width));

                double top = writer.Reserve(height);
                foreach (var p in placed)
                    p.Cell.Draw(writer, this, p.Left, top, p.Width, height);
                writer.Advance(height);
            }
        }
    }

    public class PdfFlowTableRowCollection : IEnumerable<PdfFlowTableRow>
    {
        private readonly PdfFlowTableContent _table;
        private readonly List<PdfFlowTableRow> _rows = new List<PdfFlowTableRow>();

        internal PdfFlowTableRowCollection(PdfFlowTableContent table)
        {
            _table = table;
        }

        public PdfFlowTableRow Add()
        {
            var row = new PdfFlowTableRow();
            _rows.Add(row);
            return row;
        }

        /// <summary>A string becomes a string cell, a PdfImage an image cell; both take the table's defaults.</summary>
        public PdfFlowTableRow AddRowWithCells(params object[] cells)
        {
            var row = Add();
            foreach (var content in cells)
            {
                if (content is PdfImage image)
                    row.Cells.Add(new PdfFlowTableImageCell { Content = image });
                else
                    row.Cells.Add(new PdfFlowTableStringCell { Content = content?.ToString() });
            }
            return row;
        }

        public IEnumerator<PdfFlowTableRow> GetEnumerator() => _rows.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PdfFlowTableRow
    {
        public PdfFlowTableCellCollection Cells { get; } = new PdfFlowTableCellCollection();
    }

    public class PdfFlowTableCellCollection : IEnumerable<PdfFlowTableCell>
    {
        private readonly List<PdfFlowTableCell> _cells = new List<PdfFlowTableCell>();

        public PdfFlowTableCell this[int index] => _cells[index];

        public void Add(PdfFlowTableCell cell)
        {
            _cells.Add(cell);
        }

        public IEnumerator<PdfFlowTableCell> GetEnumerator() => _cells.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class PdfFlowTableCell
    {
        public uint ColSpan { get; set; } = 1;
        public PdfGraphicAlign HorizontalAlign { get; set; }
        public PdfGraphicAlign VerticalAlign { get; set; }
        public PdfFlowContentBorders Borders { get; set; }
        public PdfFlowContentMargins InnerMargins { get; set; }

        /// <summary>The height the cell needs at the given width, margins included.</summary>
        internal abstract double Measure(FlowWriter writer, PdfFlowTableContent table, double width);

        internal abstract void Draw(FlowWriter writer, PdfFlowTableContent table, double left, double top, double width, double height);

        internal PdfFlowContentMargins Margins(PdfFlowTableContent table) => InnerMargins ?? table.DefaultCell.InnerMargins ?? new PdfFlowContentMargins(0);

        /// <summary>Top of a block of the given height inside the cell, by VerticalAlign.</summary>
        internal double AlignTop(PdfFlowTableContent table, double top, double height, double contentHeight)
        {
            var margins = Margins(table);
            double free = height - margins.Top - margins.Bottom - contentHeight;
            return top + margins.Top + (VerticalAlign == PdfGraphicAlign.Center ? free / 2 : VerticalAlign == PdfGraphicAlign.Far ? free : 0);
        }

        /// <summary>Left of a line of the given width inside the cell, by HorizontalAlign.</summary>
        internal double AlignLeft(PdfFlowTableContent table, double left, double width, double contentWidth)
        {
            var margins = Margins(table);
            double free = width - margins.Left - margins.Right - contentWidth;
            return left + margins.Left + (HorizontalAlign == PdfGraphicAlign.Center ? free / 2 : HorizontalAlign == PdfGraphicAlign.Far ? free : 0);
        }

        internal void DrawBorders(FlowWriter writer, PdfFlowTableContent table, double left, double top, double width, double height)
        {
            var borders = Borders ?? new PdfFlowContentBorders { Left = table.Border, Top = table.Border, Right = table.Border, Bottom = table.Border };
            double right = left + width;
            double bottom = top + height;
            writer.DrawLine(borders.Top, left, top, right, top);
            writer.DrawLine(borders.Bottom, left, bottom, right, bottom);
            writer.DrawLine(borders.Left, left, top, left, bottom);
            writer.DrawLine(borders.Right, right, top, right, bottom);
        }
    }

    public class PdfFlowTableStringCell : PdfFlowTableCell
    {
        public string Content { get; set; }
        public PdfFont Font { get; set; }
        public PdfBrush Color { get; set; }
        /// <summary>Wraps the text at the cell width and at line breaks; otherwise one line.</summary>
        public bool Multiline { get; set; }

        private PdfFont UsedFont(PdfFlowTableContent table) => Font ?? ((PdfFlowTableStringCell)table.DefaultCell).Font;

        private List<string> Lines(FlowWriter writer, PdfFlowTableContent table, double width)
        {
            var margins = Margins(table);
            string text = Content ?? string.Empty;
            if (!Multiline)
                return new List<string> { text.Replace("\r\n", " ").Replace('\n', ' ') };
            return writer.WrapText(text, UsedFont(table), width - margins.Left - margins.Right);
        }

        internal override double Measure(FlowWriter writer, PdfFlowTableContent table, double width)
        {
            var margins = Margins(table);
            return Lines(writer, table, width).Count * writer.LineHeight(UsedFont(table)) + margins.Top + margins.Bottom;
        }

        internal override void Draw(FlowWriter writer, PdfFlowTableContent table, double left, double top, double width, double height)
        {
            var font = UsedFont(table);
            var brush = Color ?? ((PdfFlowTableStringCell)table.DefaultCell).Color;
            var lines = Lines(writer, table, width);
            double lineHeight = writer.LineHeight(font);
            double y = AlignTop(table, top, height, lines.Count * lineHeight);
            foreach (var line in lines)
            {
                writer.DrawText(line, font, brush, AlignLeft(table, left, width, writer.TextWidth(line, font)), y);
                y += lineHeight;
            }
            DrawBorders(writer, table, left, top, width, height);
        }
    }

    public class PdfFlowTableImageCell : PdfFlowTableCell
    {
        public PdfImage Content { get; set; }
        /// <summary>Drawn size in points; when not set the image fills the cell width, keeping its proportions.</summary>
        public double ImageWidth { get; set; }
        public double ImageHeight { get; set; }

        private (double Width, double Height) DrawnSize(PdfFlowTableContent table, double width)
        {
            if (ImageWidth > 0 && ImageHeight > 0)
                return (ImageWidth, ImageHeight);
            var margins = Margins(table);
            double drawnWidth = width - margins.Left - margins.Right;
            return (drawnWidth, drawnWidth * Content.Height / Content.Width);
        }

        internal override double Measure(FlowWriter writer, PdfFlowTableContent table, double width)
        {
            var margins = Margins(table);
            return DrawnSize(table, width).Height + margins.Top + margins.Bottom;
        }

        internal override void Draw(FlowWriter writer, PdfFlowTableContent table, double left, double top, double width, double height)
        {
            var size = DrawnSize(table, width);
            writer.DrawImage(Content, AlignLeft(table, left, width, size.Width), AlignTop(table, top, height, size.Height), size.Width, size.Height);
            DrawBorders(writer, table, left, top, width, height);
        }
    }
}
