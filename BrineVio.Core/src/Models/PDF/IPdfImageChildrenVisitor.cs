/*
 * Declares a visitor that asynchronously collects the picture rows belonging to three PDF row
 * model types: project data, summary project data and Gliederung rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineVio.Core.Models.PDF.Cells;

namespace BrineVio.Core.Models.PDF
{
    public interface IPdfImageChildrenVisitor
    {
        Task<IEnumerable<PdfRowProjectPictureModel>> VisitAsync(PdfRowProjectDataModel model);

        Task<IEnumerable<PdfRowProjectPictureModel>> VisitAsync(PdfRowSummaryProjectDataModel model);

        Task<IEnumerable<PdfRowProjectPictureModel>> VisitAsync(PdfRowProjectDataGliederungModel model);
    }
}
