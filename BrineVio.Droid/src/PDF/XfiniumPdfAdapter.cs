/*
 * Creates, reads and signs project-data PDF files with the Xfinium library. GenerateAsync lays out
 * a header, a table list and a customer signature area in a flow document and writes it to a path.
 * GetDocumentInfoAsync reads back the document information fields. InsertSignatureAsync replaces a
 * placeholder or earlier signature image on the last page with a JPEG. Each method does its file
 * work inside Task.Run, so its exceptions surface through the returned task.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using BrineVio.Core.Adapters;
using BrineVio.Core.Localization;
using BrineVio.Core.Models.PDF;
using Xfinium.Pdf;
using Xfinium.Pdf.FlowDocument;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Transforms;
using File = System.IO.File;
using PdfDocument = Xfinium.Pdf.PdfDocument;

namespace BrineVio.PDF
{
    [Preserve(AllMembers = true)]
    public class XfiniumPdfAdapter : IXfiniumPdfAdapter
    {
        /// <summary>
        /// Locale-aware strings; only the signature label is read from them.
        /// </summary>
        private readonly LocalizedResources _resources;
        private readonly ILogger<XfiniumPdfAdapter> _logger;

        public XfiniumPdfAdapter(ILocaleAdapter localeAdapter, ILogger<XfiniumPdfAdapter> logger)
        {
            _resources = new LocalizedResources(localeAdapter);
            _logger = logger;
        }

        public Task GenerateAsync(ProjectDataPdfSourceModel model, string pdfFilePath)
        {
            return Task.Run(() =>
            {
                PdfFlowDocument flowDocument = new PdfFlowDocument
                {
                    DocumentInformation =
                        new Xfinium.Pdf.PdfDocumentInformation
                        {
                            Author = model.DocumentInfo.Author,
                            CreationDate = model.DocumentInfo.CreationDate,
                            ModifyDate = model.DocumentInfo.ModifyDate,
                            Creator = model.DocumentInfo.Creator,
                            Producer = model.DocumentInfo.Producer,
                            Title = model.DocumentInfo.Title,
                            Subject = model.DocumentInfo.Subject
                        }
                };

                // Runs for each new page, so every page gets the same size and margins.
                flowDocument.PageCreated += (sender, e) =>
                {
                    e.PageDefaults.Margins.Left = PdfConstants.PageMargins.Left;
                    e.PageDefaults.Margins.Top = PdfConstants.PageMargins.Top;
                    e.PageDefaults.Margins.Right = PdfConstants.PageMargins.Right;
                    e.PageDefaults.Margins.Bottom = PdfConstants.PageMargins.Bottom;

                    e.PageDefaults.Width = PdfConstants.PageSize.Width;
                    e.PageDefaults.Height = PdfConstants.PageSize.Height;
                };

                // File.OpenWrite does not truncate an existing file, so a shorter new document
                // would keep trailing bytes of the old one. Deleting the file first prevents that.
                if (File.Exists(pdfFilePath))
                    File.Delete(pdfFilePath);

                using (var outFile = File.OpenWrite(pdfFilePath))
                {
                    // Content width is the page width minus the left and right margins. For
                    // example, width 595 with margins 40 and 40 leaves 515 for the tables.
                    var pdfDataBuilder = new ProjectDataPdfBuilder(PdfConstants.PageSize.Width - PdfConstants.PageMargins.Left - PdfConstants.PageMargins.Right, model.UseExtendedLayout);
                    var headerTable = pdfDataBuilder.BuildHeader(model.DocumentInfo.Title);
                    flowDocument.AddContent(headerTable);

                    var tableDataContainer = pdfDataBuilder.BuildTableList(model.TableData);
                    // PageVerticalSpacing is added as an outer margin so the table block stays
                    // apart from the signature area that follows.
                    tableDataContainer.OuterMargins = new PdfFlowContentMargins(0, 0, PdfConstants.PageVerticalSpacing, 0);
                    flowDocument.AddContent(tableDataContainer);

                    // The date format uses literal dots, so the text is two-digit day, two-digit
                    // month and four-digit year whatever the current culture.
                    var customerSignatureContainer = pdfDataBuilder.BuildSignatureArea(_resources["PdfProjectDataCustomerSignature"], model.DateTime.ToString("dd.MM.yyyy"));
                    customerSignatureContainer.OuterMargins = new PdfFlowContentMargins(0, 0, PdfConstants.PageVerticalSpacing, 0);
                    flowDocument.AddContent(customerSignatureContainer);

                    flowDocument.Save(outFile);
                }
            });
        }

        public Task<PdfInfoModel> GetDocumentInfoAsync(string pdfFilePath)
        {
            return Task.Run(() =>
            {
                // A missing file returns null rather than throwing, so null means either missing
                // or unreadable.
                if (!File.Exists(pdfFilePath))
                    return null;

                try
                {
                    using (var fileStream = File.OpenRead(pdfFilePath))
                    {
                        var fixedDocument = new PdfFixedDocument(fileStream);

                        return new PdfInfoModel(
                            fixedDocument.DocumentInformation.Author,
                            fixedDocument.DocumentInformation.Creator,
                            fixedDocument.DocumentInformation.Producer,
                            fixedDocument.DocumentInformation.Title,
                            fixedDocument.DocumentInformation.Subject,
                            fixedDocument.DocumentInformation.CreationDate,
                            fixedDocument.DocumentInformation.ModifyDate);
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged with the path filling the {0} placeholder and then
                    // swallowed, so callers only see null.
                    _logger.LogError(e, $"Cannot read document {{0}} info", pdfFilePath);
                    return null;
                }
            });
        }

        public Task InsertSignatureAsync(string pdfFilePath, string signatureFilePath)
        {
            return Task.Run(() =>
            {
                // The result goes to a sibling temp file because the source file is still open for
                // reading while the document is saved.
                var tempPath = pdfFilePath + ".tmp";
                var signatureImage = new PdfJpegImage(signatureFilePath);
                // Giving the signature the SignatureImageSize lets a later call match it by the
                // second size check and replace it again.
                signatureImage.Width = PdfConstants.SignatureImageSize.Width;
                signatureImage.Height = PdfConstants.SignatureImageSize.Height;
                using (var fileStream = File.OpenRead(pdfFilePath))
                {
                    var fixedDocument = new PdfFixedDocument(fileStream);
                    var replaceImageTransform = new PdfReplaceImageTransform();
                    // Decoding each existing image gives the handler OldImage with its width and
                    // height. When OldImage is null, the image is left in place.
                    replaceImageTransform.DecodeOldImage = true;
                    EventHandler<PdfReplaceImageEventArgs> replaceImageHandler = (sender, e) =>
                    {
                        if (e.OldImage != null)
                        {
                            bool replaceImage = false;
                            // Only images matching EmptyImageSize (an unsigned placeholder) or
                            // SignatureImageSize (an earlier signature) are replaced. An image of
                            // any other size is kept.
                            replaceImage |= e.OldImage.Width == PdfConstants.EmptyImageSize.Width && e.OldImage.Height == PdfConstants.EmptyImageSize.Height;
                            replaceImage |= e.OldImage.Width == PdfConstants.SignatureImageSize.Width && e.OldImage.Height == PdfConstants.SignatureImageSize.Height;
                            if (replaceImage)
                                e.NewImage = signatureImage;
                        }
                    };
                    replaceImageTransform.ReplaceImage += replaceImageHandler;

                    // Only images on the last page are considered.
                    var pageTransformer = new PdfPageTransformer(fixedDocument.Pages[fixedDocument.Pages.Count - 1]);
                    pageTransformer.ApplyTransform(replaceImageTransform);

                    replaceImageTransform.ReplaceImage -= replaceImageHandler;

                    // FileMode.Create truncates a temp file left by an earlier run.
                    using (var resultFileStream = System.IO.File.Open(tempPath, FileMode.Create))
                        fixedDocument.Save(resultFileStream);

                }
                // Runs after the using block has closed the read stream. If any earlier step
                // throws, the original file is left unchanged.
                File.Delete(pdfFilePath);
                File.Move(tempPath, pdfFilePath);
            });
        }
    }
}
