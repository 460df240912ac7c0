/*
 * For each of three project row kinds, fetches that row's local picture files and pairs them into
 * picture rows of two images each. Data rows and Gliederung rows are looked up by number and ID,
 * and summary rows by number alone.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineVio.Core.Models.PDF;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.Services.Pictures;

namespace BrineVio.Core.Services.PDF
{
    /// <summary>
    /// Retrieves child images for given cell model.
    /// </summary>
    public class PdfImageChildrenVisitor : IPdfImageChildrenVisitor
    {        
        private readonly IPicturesService _pictureService;

        public PdfImageChildrenVisitor(IPicturesService pictureService)
        {
            _pictureService = pictureService;
        }

        #region IPdfImageChildrenVisitor
        
        public async Task<IEnumerable<PdfRowProjectPictureModel>> VisitAsync(PdfRowProjectDataModel model)
        {
            var imageFilePaths = await _pictureService.GetLocalFilesAsync(model.Model.Nr, model.Model.Id);
            return CreateRange(imageFilePaths);
        }

        public async Task<IEnumerable<PdfRowProjectPictureModel>> VisitAsync(PdfRowSummaryProjectDataModel model)
        {
            var imageFilePaths = await _pictureService.GetLocalFilesAsync(model.Model.Nr);
            return CreateRange(imageFilePaths);
        }

        public async Task<IEnumerable<PdfRowProjectPictureModel>> VisitAsync(PdfRowProjectDataGliederungModel model)
        {
            var imageFilePaths = await _pictureService.GetLocalFilesAsync(model.Model.Nr, model.Model.Id);
            return CreateRange(imageFilePaths);
        }
        
        #endregion

        /// <summary>
        /// Walks the paths two at a time and yields one row per pair. An odd count leaves the last
        /// row with a null second image, so five paths give (0,1), (2,3), (4,null), and an empty
        /// array gives no rows. As an iterator it runs only when enumerated, such as by AddRange in
        /// the PDF generator.
        /// </summary>
        private IEnumerable<PdfRowProjectPictureModel> CreateRange(string[] imageFilePaths)
        {
            for (var i = 0; i < imageFilePaths.Length; i += 2)
            {
                if (i == imageFilePaths.Length - 1)
                {
                    yield return new PdfRowProjectPictureModel(imageFilePaths[i], null);
                }
                else
                {
                    yield return new PdfRowProjectPictureModel(imageFilePaths[i], imageFilePaths[i + 1]);
                }
            }
        }
    }
}
