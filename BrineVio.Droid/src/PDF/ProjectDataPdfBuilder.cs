/*
 * Builds three self-contained flow-content blocks for a project data PDF with the Xfinium flow
 * document API: a header table with the title and logo, a dashed-border data table, and a
 * signature row. The caller places and orders the returned blocks. The table width given to the
 * constructor sets the logo column share in the header and the leftover text column in the data
 * table. The extended-layout flag picks a 10-column or an 8-column data table. The same flag and
 * the dash pattern go to the row visitor, so the cells it adds match the chosen columns and border
 * style. Images are read from the app's assets under the PDF folder.
 */
using BrineVio.Core.Extensions;
using BrineVio.Core.Models.PDF.Cells;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Android.App;
using MvvmCross;
using Xfinium.Pdf;
using Xfinium.Pdf.FlowDocument;
using Xfinium.Pdf.Graphics;

namespace BrineVio.PDF
{
    [Preserve(AllMembers = true)]
    internal sealed class ProjectDataPdfBuilder
    {
        /// <summary>
        /// Base fonts: other sizes are made by copying these with a new Size, as in the header
        /// title and signature row.
        /// </summary>
        readonly PdfStandardFont _helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
        readonly PdfStandardFont _helveticaBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);

        readonly double _tableWidth;
        readonly PdfPen _defaultPen;
        readonly bool _useExtendedLayout;
        /// <summary>
        /// Dash pattern of 1 point drawn and 5 points skipped, used for the table border and also
        /// passed to the row visitor.
        /// </summary>
        double[] _borderDashPattern = new double[] { 1, 5 };

        internal ProjectDataPdfBuilder(double tableWidth, bool useExtendedLayout)
        {
            _tableWidth = tableWidth;
            _useExtendedLayout = useExtendedLayout;
            // Light grey, half-point dashed pen used as the data table's border.
            _defaultPen = new PdfPen(
                new PdfRgbColor(207, 207, 207),
                0.5)
            {
                DashPattern = _borderDashPattern
            };
        }

        internal PdfFlowContent BuildHeader(
            string title)
        {
            // Header column widths are percentages of the table. With a table width of 500, 116.8
            // / 500 gives about 0.234, so the title column gets about 76.6 percent and the logo
            // column about 23.4 percent.
            double logoCellWidthFraction = PdfConstants.LogoImageSize.Width / _tableWidth;
            var tableContent = new PdfFlowTableContent(2);
            tableContent.Columns[0].Width = 100 * (1 - logoCellWidthFraction);
            tableContent.Columns[1].Width = 100 * logoCellWidthFraction;

            // The logo asset stream is disposed when this block ends.
            using (Stream logoStream = GetJpegLogoStream())
            {
                PdfJpegImage image = new PdfJpegImage(logoStream);
                var titleRow =
                    tableContent.Rows.AddRowWithCells(
                        title, image);
                // A copy of Helvetica resized to 18 points, set multiline so a long title wraps
                // inside its column.
                titleRow.Cells[0].As<PdfFlowTableStringCell>().Font = new PdfStandardFont(_helvetica) { Size = 18 };
                titleRow.Cells[0].As<PdfFlowTableStringCell>().Multiline = true;

                // The logo is pushed to the right edge, centered vertically and drawn at the fixed
                // LogoImageSize, whatever its pixel size.
                titleRow.Cells[1].As<PdfFlowTableImageCell>().HorizontalAlign = PdfGraphicAlign.Far;
                titleRow.Cells[1].As<PdfFlowTableImageCell>().VerticalAlign = PdfGraphicAlign.Center;
                titleRow.Cells[1].As<PdfFlowTableImageCell>().ImageWidth = PdfConstants.LogoImageSize.Width;
                titleRow.Cells[1].As<PdfFlowTableImageCell>().ImageHeight = PdfConstants.LogoImageSize.Height;

            }

            return tableContent;
        }

        internal PdfFlowContent BuildTableList(IEnumerable<PdfRowModelBase> data)
        {
            int rowsCount = data.Count();

            double[] columnWidths;
            if (_useExtendedLayout)
            {
                // Define default widths and calculate text block width
                double defaultWidth = 40;     // Default column width: 40 points
                // With a table width of 500, the text column gets 500 - 240 - 130 - 80 = 50
                // points, since the nine other columns take up 450.
                double dateWidth = 65;        // Width for date-like columns
                double serialWidth = 80;      // Width for serial number column

                // Calculate the width for the text block:
                // Base Width: _tableWidth minus 6 default widths, 2 date widths and the serial number width
                double textColumnWidth = _tableWidth
                                         - (defaultWidth * 6)  // Subtract default width columns
                                         - (dateWidth * 2)    // Subtract width for date columns
                                         - (serialWidth * 1); // Subtract width for "serial number"

                // Column widths array: 5 default columns, text block, default column, date, serial number, date
                columnWidths = new double[]
                {
                    defaultWidth,
                    defaultWidth,
                    defaultWidth,
                    defaultWidth,
                    defaultWidth,
                    textColumnWidth,  // (Width left over)
                    defaultWidth,
                    dateWidth,
                    serialWidth,
                    dateWidth
                };
            }
            else
            {
                // Define column widths
                double w_smallest = 40;  // Width for columns 1, 2 and 7
                // With a table width of 500, column 6 gets 500 - 120 - 165 - 65 = 150 points.
                double w_small = 55;     // Width for columns 3-5
                double w_large = 65;     // Width for the last column

                // Calculate the width for the text block (Column 6)
                double w_text = _tableWidth - (w_smallest * 3) - (w_small * 3) - w_large;

                // Column widths array
                columnWidths = new double[]
                {
                    w_smallest, // Column 1
                    w_smallest, // Column 2
                    w_small,    // Column 3
                    w_small,    // Column 4
                    w_small,    // Column 5
                    w_text,     // Column 6 (adjusted)
                    w_smallest, // Column 7
                    w_large     // Column 8
                };
            }

            // Create the table with the calculated column widths
            PdfFlowTableContent docContents = new PdfFlowTableContent(columnWidths.Length)
            {
                Border = _defaultPen,
                MinRowHeight = 16
            };

            // Apply the calculated column widths
            for (int i = 0; i < docContents.Columns.Length; i++)
            {
                // These widths are absolute points, unlike the percentage widths in the header and
                // signature tables, so together the columns equal the table width passed to the
                // constructor.
                docContents.Columns[i].Width = columnWidths[i];
                docContents.Columns[i].WidthIsRelativeToTable = false;
            }

            // Populate the table using data
            var tableRowVisitor = new PdfGeneratorVisitor(docContents, _borderDashPattern, _useExtendedLayout);
            // Each row model dispatches itself to the visitor, which appends its rows to
            // docContents in the order the data enumerates.
            foreach (var cell in data)
            {
                cell.Accept(tableRowVisitor);
            }

            return docContents;
        }


        internal PdfFlowContent BuildSignatureArea(
            string title, 
            string date)
        {
            // Five columns of 26, 10, 26, 10 and 26 percent hold the title, a gap, a blank image,
            // a gap and the date. The row is at least 60 points high.
            var table = new PdfFlowTableContent(5)
            {
                MinRowHeight = 60
            };
            var defaultCell = table.DefaultCell as PdfFlowTableStringCell;
            defaultCell.Font = new PdfStandardFont(_helvetica) { Size = 12 };

            table.Columns[0].Width = 26;
            table.Columns[0].WidthIsRelativeToTable = true;
            table.Columns[1].Width = 10;
            table.Columns[1].WidthIsRelativeToTable = true;
            table.Columns[2].Width = 26;
            table.Columns[2].WidthIsRelativeToTable = true;
            table.Columns[3].Width = 10;
            table.Columns[3].WidthIsRelativeToTable = true;
            table.Columns[4].Width = 26;
            table.Columns[4].WidthIsRelativeToTable = true;

            using (GetJpgEmptyStream())
            {
                // Builds a blank placeholder image from 4 × 3 = 12 bytes, one per pixel, each set
                // to 255. It takes the middle cell between the title and the date.
                byte[] imageData = Enumerable.Repeat<byte>(
                        255,
                        PdfConstants.EmptyImageSize.Width * PdfConstants.EmptyImageSize.Height)
                    .ToArray();
                MemoryStream imageStream = new MemoryStream(imageData);
                var emptyImage = new PdfRawImage(imageStream)
                {
                    Width = PdfConstants.EmptyImageSize.Width,
                    Height = PdfConstants.EmptyImageSize.Height
                };

                var row = table.Rows.AddRowWithCells(
                    title,
                    string.Empty,
                    emptyImage,
                    string.Empty,
                    date);

                // Centers the title and date vertically within the tall row.
                row.Cells[0].As<PdfFlowTableStringCell>().VerticalAlign = PdfGraphicAlign.Center;
                row.Cells[4].As<PdfFlowTableStringCell>().VerticalAlign = PdfGraphicAlign.Center;
            }

            return table;
        }

        /// <summary>
        /// Opens the asset at "PDF/&lt;name&gt;" through the Android asset manager. The caller owns
        /// the returned stream and must dispose it. A missing asset makes the open call throw.
        /// </summary>
        private Stream OpenResource(string resourceName)
        {
            const string resourceFolder = "PDF";
            string assetLocation = $"{resourceFolder}/{resourceName}";

            return Application.Context.Resources.Assets.Open(assetLocation);
        }

        private Stream GetJpgEmptyStream()
        {
            return OpenResource(PdfConstants.EmptyImageAssetName);
        }

        private Stream GetJpegLogoStream()
        {
            return OpenResource(PdfConstants.LogoImageAssetName);
        }

    }
}
