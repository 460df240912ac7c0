/*
 * Builds project PDFs from rows of project data, keyed by a document id that later locates the
 * file, with an Error string alongside. It can also insert a signature image into an existing PDF
 * and delete everything at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BrineVio.Core.Models.PDF.Cells;

namespace BrineVio.Core.Services.PDF
{
    public interface IPdfGeneratorService
    {
        string Error { get; }

        Task<bool> GenerateProjectPdfAsync(string documentId, string documentTitle, IEnumerable<PdfRowProjectDataModelBase> projectData, bool includeDetails, DateTime? detailsFrom, DateTime? detailsTill, bool includeImages);

        Task DeleteAllAsync();

        Task<string> GetPdfFullPathAsync(string documentId);

        Task InsertSignatureAsync(string pdfFilePath, string signatureFilePath);
    }
}
