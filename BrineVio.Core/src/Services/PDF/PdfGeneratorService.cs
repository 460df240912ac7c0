/*
 * Builds the row list for a project PDF and hands it, with document info, to the PDF adapter,
 * which writes it to a file named after the document ID in the local PDF directory. The list
 * starts with a localized header row; each project row follows, optionally with its picture rows
 * and then its Ausmass detail rows. Those child rows come from two visitors that each row accepts,
 * and the Ausmass visitor is given the date period before the loop. Failures inside the background
 * task are logged, stored in Error and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Localization;
using BrineVio.Core.Models.PDF;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.Services.Pictures;
using BrineVio.Core.Services.Projects;

namespace BrineVio.Core.Services.PDF
{
    /// <summary>
    /// Generates PDF file in the filesystem with provided data.
    /// </summary>
    public class PdfGeneratorService : IPdfGeneratorService
    {
        private readonly ILogger<PdfGeneratorService> _logger;
        private readonly IXfiniumPdfAdapter _xfiniumAdapter;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ILocalFileStorageAdapter _localStorageAdapter;
        private readonly IPdfImageChildrenVisitor _pdfImageVisitor;
        private readonly IPdfAusmassChildrenVisitor _pdfAusmassVisitor;
        /// <summary>
        /// Looks up localized strings by key for the column titles and the creator text.
        /// </summary>
        private readonly LocalizedResources _resources;

        public PdfGeneratorService(IProjectsService projectsService, IPicturesService pictureService, ISettingsAdapter settingsAdapter, IXfiniumPdfAdapter xfiniumPdfAdapter, ILocalFileStorageAdapter localStorageAdapter, ILocaleAdapter localeAdapter, ILogger<PdfGeneratorService> logger)
        {
            _settingsAdapter = settingsAdapter;
            _localStorageAdapter = localStorageAdapter;
            _xfiniumAdapter = xfiniumPdfAdapter;
            _pdfImageVisitor = new PdfImageChildrenVisitor(pictureService);
            _pdfAusmassVisitor = new PdfAusmassChildrenVisitor(projectsService);
            _resources = new LocalizedResources(localeAdapter);
            _logger = logger;
        }

        /// <summary>
        /// Holds the message of the most recent failure; each generation resets it to null before
        /// starting.
        /// </summary>
        public string Error { get; private set; }

        #region IPdfGeneratorService
        
        /// <summary>
        /// Generates PDF with given data. If there are already generated files with same ID, they will be overwritten.
        /// </summary>
        public Task<bool> GenerateProjectPdfAsync(string documentId, string documentTitle, IEnumerable<PdfRowProjectDataModelBase> projectData, bool includeDetails, DateTime? detailsFrom, DateTime? detailsTill, bool includeImages)
        {
            // These checks run before Task.Run, so their exceptions reach the caller directly
            // instead of through the returned task.
            if (!includeDetails)
            {
                if(detailsFrom != null)
                    throw new ArgumentException("Value must be null if includeDetails is false", nameof(detailsFrom));
                if(detailsTill != null)
                    throw new ArgumentException("Value must be null if includeDetails is false", nameof(detailsTill));
            }

            if (projectData == null)
                throw new ArgumentNullException(nameof(projectData));
            
            return Task.Run(async () =>
            {
                Error = null;
                try
                {
                    // The visitor is a shared field, so the period set here applies to every row
                    // visited during this run.
                    _pdfAusmassVisitor.SetPeriod(detailsFrom, detailsTill);
                    // The capacity is only a sizing hint of two rows per project row; the list
                    // grows beyond it as needed.
                    var pdfSourceList = new List<PdfRowModelBase>(projectData.Count() * 2);
                    pdfSourceList.Add(new PdfRowHeaderModel(_resources["PdfProjectDataTableHeaderHpos"],
                        _resources["PdfProjectDataTableHeaderUpos"],
                        _resources["PdfProjectDataTableHeaderText"],
                        _resources["PdfProjectDataTableHeaderME"],
                        _resources["PdfProjectDataTableHeaderDate"],
                        _resources["PdfProjectDataTableMenge"],
                        _resources["PdfProjectDataTableHeaderIst"]));
                    foreach (var cellModel in projectData)
                    {
                        pdfSourceList.Add(cellModel);
                        if (includeImages)
                        {
                            // AcceptAsync dispatches to the visitor overload for the row's
                            // concrete type. Picture rows are added before Ausmass rows for the
                            // same project row.
                            var imageModels = await cellModel.AcceptAsync(_pdfImageVisitor);
                            pdfSourceList.AddRange(imageModels);
                        }

                        if (includeDetails)
                        {
                            var ausmassModels = await cellModel.AcceptAsync(_pdfAusmassVisitor);
                            pdfSourceList.AddRange(ausmassModels);
                        }
                    }

                    var time = DateTime.Now;
                    var pdfInfoModel = new PdfInfoModel(_settingsAdapter.UserFullName, _resources["PdfProjectDataCreator"], null, documentTitle, null, time, time);
                    var docInfo = new ProjectDataPdfSourceModel(documentId, pdfInfoModel, pdfSourceList, includeDetails);
                    // The path depends only on the document ID, so regenerating with the same ID
                    // targets the same file.
                    var filePath = await GetPdfFullPathAsync(documentId);
                    await _xfiniumAdapter.GenerateAsync(docInfo, filePath);
                    _logger.LogDebug("Successfully generated a PDF: {0}", filePath);
                    return true;
                }
                catch (Exception e)
                {
                    // All exceptions, including adapter and file errors, become a false result
                    // with the message kept in Error.
                    _logger.LogError(e, "Exception in PDF generator");
                    Error = e.Message;
                    return false;
                }
            });
        }

        public Task<string> GetPdfFullPathAsync(string documentId)
        {
            return _localStorageAdapter.GetLocalFilePathAsync(LocalStorageDirectory.PDFs, $"{documentId}.pdf");
        }
        
        public Task DeleteAllAsync()
        {
            // The lambda returns the deletion task, so Task.Run unwraps it and the returned task
            // completes only when deletion has finished.
            return Task.Run(() => _localStorageAdapter.DeleteAsync(LocalStorageDirectory.PDFs));
        }
        
        public Task InsertSignatureAsync(string pdfFilePath, string signatureFilePath)
        {
            return _xfiniumAdapter.InsertSignatureAsync(pdfFilePath, signatureFilePath);
        }
        
        #endregion
    }
}
