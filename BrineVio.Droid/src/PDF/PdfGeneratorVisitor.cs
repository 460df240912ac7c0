/*
 * Fills a PDF flow table with rows by acting as a visitor: each Visit overload appends one row to
 * the table given to the constructor and fills it with string or image cells. All cells come from
 * CreateTextCell and CreateImageCell, which share the fonts, pens, margins and brushes set up once
 * in the constructor. The extended-layout flag picks a 10-column grid, with Date and Quantity
 * columns, over an 8-column one. Each Visit adds cells whose column spans sum to that width, and
 * rows appear in the order Visit is called.
 */
using System;
using MvvmCross;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Device;
using BrineVio.Core.Models.PDF;
using BrineVio.Core.Models.PDF.Cells;
using Xfinium.Pdf;
using Xfinium.Pdf.FlowDocument;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace BrineVio.PDF
{
    /// <summary>
    /// AllMembers keeps every member of this class from being stripped by the Xamarin linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PdfGeneratorVisitor : IPdfGeneratorVisitor
    {
        /// <summary>
        /// The table every Visit call appends one row to; this class only adds rows and never reads
        /// or removes them.
        /// </summary>
        private readonly PdfFlowTableContent _targetTableContent;
        /// <summary>
        /// Fixed for the object's lifetime, so all rows from one visitor agree on the 8- or
        /// 10-column width.
        /// </summary>
        private readonly bool _useExtendedLayout;

        private readonly PdfStandardFont _fontDefault;
        private readonly PdfStandardFont _fontSmall;
        private readonly PdfStandardFont _fontBig;
        private readonly PdfStandardFont _fontBold;
        private readonly PdfStandardFont _fontBoldBig;

        /// <summary>
        /// Both pens share colour and width, but only the horizontal one gets the caller's dash
        /// pattern, so top and bottom borders are dashed while left and right borders are solid.
        /// </summary>
        private readonly PdfPen _penVertical;
        private readonly PdfPen _penHorizontal;

        private readonly PdfFlowContentMargins _marginsDefault;
        private readonly PdfFlowContentMargins _marginsSmall;
        private readonly PdfFlowContentMargins _marginsImage;

        private readonly PdfBrush _brushDefault;
        private readonly PdfBrush _brushRed;
        private readonly PdfBrush _brushBlue;

        /// <summary>
        /// Used when a text cell gets no borders: it has no top line, so in stacked rows the line
        /// between them comes from the upper cell's bottom border.
        /// </summary>
        private readonly Thickness<bool> _bordersDefault;

        public PdfGeneratorVisitor(PdfFlowTableContent targetTableContent, double[] borderDashPattern, bool useExtendedLayout)
        {
            _targetTableContent = targetTableContent;
            _useExtendedLayout = useExtendedLayout;

            _fontDefault = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            _fontSmall = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            _fontBig = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            _fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
            _fontBoldBig = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12);

            _penVertical = new PdfPen(new PdfRgbColor(0xCF, 0xCF, 0xCF), 0.5);
            _penHorizontal = new PdfPen(new PdfRgbColor(0xCF, 0xCF, 0xCF), 0.5)
            {
                DashPattern = borderDashPattern,
            };

            // The default and small margins differ only in their last value, 0 against -1; the
            // image margins are built from the single value 4.
            _marginsDefault = new PdfFlowContentMargins(4, 4, 4, 0);
            _marginsSmall = new PdfFlowContentMargins(4, 4, 4, -1);
            _marginsImage = new PdfFlowContentMargins(4);

            _brushDefault = new PdfBrush(new PdfRgbColor(0x00, 0x00, 0x00));
            _brushRed = new PdfBrush(new PdfRgbColor(0xB7, 0x1C, 0x1C));
            _brushBlue = new PdfBrush(new PdfRgbColor(0x1D, 0x89, 0xD2));

            _bordersDefault = new Thickness<bool>()
            {
                Left = true,
                Top = false,
                Right = true,
                Bottom = true
            };
        }

        /// <summary>
        /// Header row: every cell uses the bold 12-point font, and Text spans 4 columns. With the
        /// extended layout, Date and Quantity are inserted before Ist, giving 1+1+4+1+2+1 = 10
        /// columns against 8 without it.
        /// </summary>
        public void Visit(PdfRowHeaderModel model)
        {
            var row = _targetTableContent.Rows.Add();

            row.Cells.Add(CreateTextCell(model.Hpos, font: _fontBoldBig));
            row.Cells.Add(CreateTextCell(model.Upos, font: _fontBoldBig));
            row.Cells.Add(CreateTextCell(model.Text, font: _fontBoldBig, colSpan: 4));
            row.Cells.Add(CreateTextCell(model.ME, font: _fontBoldBig));
            if (_useExtendedLayout)
            {
                row.Cells.Add(CreateTextCell(model.Date, font: _fontBoldBig));
                row.Cells.Add(CreateTextCell(model.Quantity, font: _fontBoldBig));
            }
            // Unlike the default borders, the Ist header cell is boxed on all four sides and
            // right-aligned.
            row.Cells.Add(CreateTextCell(model.Ist, new Thickness<bool>() { Left = true, Top = true, Right = true, Bottom = true }, horizontalAlign: Xfinium.Pdf.Graphics.PdfGraphicAlign.Far, font: _fontBoldBig));
        }

        public void Visit(PdfRowProjectDataModel model)
        {
            var row = _targetTableContent.Rows.Add();
            // Colour and font depend on the wrapped model, so Hpos, Upos, Text, ME and Ist all
            // share one style within the row.
            var textBrush = GetTextBrush(model);
            var textFont = GetTextFont(model);

            row.Cells.Add(CreateTextCell(model.Hpos, font: textFont, brush: textBrush));
            row.Cells.Add(CreateTextCell(model.Upos, font: textFont, brush: textBrush));
            row.Cells.Add(CreateTextCell(model.Text, font: textFont, brush: textBrush, colSpan: 4, multiline: true));
            row.Cells.Add(CreateTextCell(model.ME, font: textFont, brush: textBrush));
            if (_useExtendedLayout)
            {
                // Empty cells fill the Date and Quantity columns so Ist stays under its header.
                row.Cells.Add(CreateTextCell());
                row.Cells.Add(CreateTextCell());
            }
            row.Cells.Add(CreateTextCell(model.Ist, horizontalAlign: Xfinium.Pdf.Graphics.PdfGraphicAlign.Far, font: textFont, brush: textBrush));
        }

        public void Visit(PdfRowProjectDataGliederungModel model)
        {
            var row = _targetTableContent.Rows.Add();

            row.Cells.Add(CreateTextCell(model.Hpos, font: _fontSmall, margins: _marginsSmall));
            row.Cells.Add(CreateTextCell(model.Upos, font: _fontSmall));

            // The first three Gliederung parts are split with the same limit, 7 in the extended
            // layout and 10 otherwise; the fourth gets 11, or int.MaxValue in the narrow layout.
            var linesLimit = _useExtendedLayout ? 7 : 10;
            var lastLinesLimit = _useExtendedLayout ? 11 : int.MaxValue;
            // The four single-column cells take the place of the 4-column Text cell. Only the
            // first has a left border and only the last a right border, so together they read as
            // one framed block. The list must hold at least four entries; a null entry gives null
            // through ?. and then an empty cell.
            row.Cells.Add(CreateTextCell(model.Gliederungs[0]?.Split(linesLimit), new Thickness<bool>() { Left = true, Top = true, Bottom = true }, font: _fontSmall, margins: _marginsSmall, multiline: true));
            row.Cells.Add(CreateTextCell(model.Gliederungs[1]?.Split(linesLimit), new Thickness<bool>() { Top = true, Bottom = true }, font: _fontSmall, margins: _marginsSmall, multiline: true));
            row.Cells.Add(CreateTextCell(model.Gliederungs[2]?.Split(linesLimit), new Thickness<bool>() { Top = true, Bottom = true }, font: _fontSmall, margins: _marginsSmall, multiline: true));
            row.Cells.Add(CreateTextCell(model.Gliederungs[3]?.Split(lastLinesLimit), new Thickness<bool>() { Top = true, Bottom = true, Right = true }, font: _fontSmall, margins: _marginsSmall, multiline: true));

            row.Cells.Add(CreateTextCell(model.ME, font: _fontSmall, margins: _marginsSmall));
            if (_useExtendedLayout)
            {
                row.Cells.Add(CreateTextCell(null, font: _fontSmall, margins: _marginsSmall));
                row.Cells.Add(CreateTextCell(null, font: _fontSmall, margins: _marginsSmall));
            }
            row.Cells.Add(CreateTextCell(model.Ist, font: _fontSmall, margins: _marginsSmall, horizontalAlign: Xfinium.Pdf.Graphics.PdfGraphicAlign.Far));
        }

        /// <summary>
        /// This row fills Date and Quantity, so it only fits the 10-column grid. Without the
        /// extended layout it throws before adding a row, leaving the table unchanged.
        /// </summary>
        public void Visit(PdfRowProjectAusmassDataModel model)
        {
            if (!_useExtendedLayout)
            {
                throw new InvalidOperationException("Adding ProjectAusmassDataPdfCellModel requires extended layout to be used");
            }

            var row = _targetTableContent.Rows.Add();

            row.Cells.Add(CreateTextCell(font: _fontSmall, margins: _marginsSmall));
            row.Cells.Add(CreateTextCell(font: _fontSmall, margins: _marginsSmall));
            row.Cells.Add(CreateTextCell(model.Text, font: _fontSmall, margins: _marginsSmall, colSpan: 4, multiline: true));
            row.Cells.Add(CreateTextCell(font: _fontSmall, margins: _marginsSmall));
            row.Cells.Add(CreateTextCell(model.Date, font: _fontSmall, horizontalAlign: Xfinium.Pdf.Graphics.PdfGraphicAlign.Far, margins: _marginsSmall));
            row.Cells.Add(CreateTextCell(model.Quantity, font: _fontSmall, horizontalAlign: Xfinium.Pdf.Graphics.PdfGraphicAlign.Far, margins: _marginsSmall));
            row.Cells.Add(CreateTextCell(font: _fontSmall, margins: _marginsSmall));
        }

        /// <summary>
        /// Places one or two images under the Text columns. The first image spans 4 columns in the
        /// extended layout and 3 otherwise. The second spans 3 or 2 columns, or is replaced by that
        /// many empty cells, so the row stays at 10 or 8 columns: 1+1+4+3+1 or 1+1+3+2+1.
        /// </summary>
        public void Visit(PdfRowProjectPictureModel model)
        {
            if (_useExtendedLayout)
            {
                var row = _targetTableContent.Rows.Add();

                row.Cells.Add(CreateTextCell());
                row.Cells.Add(CreateTextCell());
                row.Cells.Add(CreateImageCell(model.FirstFilePath, new Thickness<bool>() { Left = true, Top = true, Bottom = true }, colSpan: 4));
                // Only SecondFilePath is checked for null. FirstFilePath goes straight to
                // CreateImageCell, where a null path throws on EndsWith.
                if (model.SecondFilePath != null)
                {
                    row.Cells.Add(CreateImageCell(model.SecondFilePath, new Thickness<bool>() { Right = true, Top = true, Bottom = true }, colSpan: 3));
                }
                else
                {
                    row.Cells.Add(CreateTextCell());
                    row.Cells.Add(CreateTextCell());
                    row.Cells.Add(CreateTextCell());
                }
                row.Cells.Add(CreateTextCell());
            }
            else
            {
                var row = _targetTableContent.Rows.Add();

                row.Cells.Add(CreateTextCell());
                row.Cells.Add(CreateTextCell());
                row.Cells.Add(CreateImageCell(model.FirstFilePath, new Thickness<bool>() { Left = true, Top = true, Bottom = true }, colSpan: 3));
                if (model.SecondFilePath != null)
                {
                    row.Cells.Add(CreateImageCell(model.SecondFilePath, new Thickness<bool>() { Right = true, Top = true, Bottom = true }, colSpan: 2));
                }
                else
                {
                    row.Cells.Add(CreateTextCell());
                    row.Cells.Add(CreateTextCell());
                }
                row.Cells.Add(CreateTextCell());
            }
        }

        private PdfFlowTableImageCell CreateImageCell(string imagePath, Thickness<bool> borders, uint colSpan = 1)
        {
            // The format is chosen by a case-insensitive check for a "png" ending, so "a.PNG"
            // loads as PNG, while any other ending, such as "a.jpeg" or "a.gif", is loaded as
            // JPEG.
            var image = imagePath.EndsWith("png", StringComparison.InvariantCultureIgnoreCase)
                ? (PdfImage)new PdfPngImage(imagePath)
                : new PdfJpegImage(imagePath);


            return new PdfFlowTableImageCell()
            {
                Content = image,
                Borders = new PdfFlowContentBorders()
                {
                    Bottom = borders.Bottom ? _penHorizontal : null,
                    Left = borders.Left ? _penVertical : null,
                    Right = borders.Right ? _penVertical : null,
                    Top = borders.Top ? _penHorizontal : null
                },
                InnerMargins = _marginsImage,
                ColSpan = colSpan,
                HorizontalAlign = Xfinium.Pdf.Graphics.PdfGraphicAlign.Near
            };
        }

        /// <summary>
        /// Every optional argument left null is swapped for the shared default field, so callers
        /// pass only what differs. Borders is a nullable struct, hence the .Value reads below once
        /// the default is applied.
        /// </summary>
        private PdfFlowTableStringCell CreateTextCell(string content = null, Thickness<bool>? borders = null, PdfFont font = null, PdfGraphicAlign horizontalAlign = PdfGraphicAlign.Near, PdfGraphicAlign verticalAlign = PdfGraphicAlign.Near, PdfBrush brush = null, PdfFlowContentMargins margins = null, bool multiline = false, uint colSpan = 1)
        {
            // A null content, such as a missing model value, becomes an empty cell rather than
            // being handed to the PDF library.
            content = content ?? string.Empty;
            borders = borders ?? _bordersDefault;
            font = font ?? _fontDefault;
            brush = brush ?? _brushDefault;
            margins = margins ?? _marginsDefault;

            return new PdfFlowTableStringCell()
            {
                Content = content,
                Borders = new PdfFlowContentBorders()
                {
                    Bottom = borders.Value.Bottom ? _penHorizontal : null,
                    Left = borders.Value.Left ? _penVertical : null,
                    Right = borders.Value.Right ? _penVertical : null,
                    Top = borders.Value.Top ? _penHorizontal : null,
                },
                Font = font,
                InnerMargins = margins,
                ColSpan = colSpan,
                Multiline = multiline,
                HorizontalAlign = horizontalAlign,
                VerticalAlign = verticalAlign,
                Color = brush,
            };
        }

        private PdfBrush GetTextBrush(PdfRowProjectDataModelBase model)
        {
            // Only rows whose model answers true to IsKM get the blue brush; every other row keeps
            // the default brush.
            if (model.Model.IsKM())
            {
                return _brushBlue;
            }

            return _brushDefault;
        }

        private PdfFont GetTextFont(PdfRowProjectDataModelBase model)
        {
            // The choice is two independent tests: IsKTMJ picks bold over regular, and IsM picks
            // 12 point over 10. A model that is IsKTMJ but not IsM gets bold 10 point; one that is
            // only IsM gets regular 12 point.
            if (model.Model.IsKTMJ())
            {
                if (model.Model.IsM())
                {
                    return _fontBoldBig;
                }
                else
                {
                    return _fontBold;
                }
            }
            else
            {
                if (model.Model.IsM())
                {
                    return _fontBig;
                }
                else
                {
                    return _fontDefault;
                }
            }
        }
    }
}
