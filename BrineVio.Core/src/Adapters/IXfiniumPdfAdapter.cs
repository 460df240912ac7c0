/*
 * Declares asynchronous PDF operations: generating a file from a project data model, reading
 * document info from a path, and inserting a signature file.
 */
using System.Threading.Tasks;
using BrineVio.Core.Models.PDF;

namespace BrineVio.Core.Adapters
{
    public interface IXfiniumPdfAdapter
    {
        Task GenerateAsync(ProjectDataPdfSourceModel model, string pdfFilePath);

        Task<PdfInfoModel> GetDocumentInfoAsync(string pdfFilePath);

        Task InsertSignatureAsync(string pdfFilePath, string signatureFilePath);
    }
}
