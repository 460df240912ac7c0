/*
 * Declares a visitor with one synchronous Visit overload per PDF row model type: header, project
 * data, Gliederung, Ausmass data and picture.
 */
using BrineVio.Core.Models.PDF.Cells;

namespace BrineVio.Core.Models.PDF
{
    public interface IPdfGeneratorVisitor
    {
        void Visit(PdfRowHeaderModel model);

        void Visit(PdfRowProjectDataModel model);

        void Visit(PdfRowProjectDataGliederungModel model);

        void Visit(PdfRowProjectAusmassDataModel model);

        void Visit(PdfRowProjectPictureModel model);
    }
}
