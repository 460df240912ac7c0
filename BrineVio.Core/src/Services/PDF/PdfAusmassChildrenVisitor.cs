/*
 * Turns a project's saved measurements into PDF detail rows, keeping only those whose saved date
 * falls inside an optional period. Project rows and outline rows load their measurements through
 * the projects service by the model's id, and summary rows get no detail rows. SetPeriod stores
 * the period in fields that later visits share, so it has to be called before visiting. The rows
 * are produced lazily, so the period is read when the caller enumerates the result, not when
 * VisitAsync returns.
 */
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.PDF;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.Services.Projects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrineVio.Core.Services.PDF
{
    public class PdfAusmassChildrenVisitor : IPdfAusmassChildrenVisitor
    {
        private readonly IProjectsService _projectsService;
        /// <summary>
        /// A null bound leaves that side of the period open. Both bounds are inclusive.
        /// </summary>
        private DateTime? _detailsFrom;
        private DateTime? _detailsTill;

        public PdfAusmassChildrenVisitor(IProjectsService projectsService)
        {
            _projectsService = projectsService;
        }

        public void SetPeriod(DateTime? from, DateTime? till)
        {
            _detailsFrom = from;
            _detailsTill = till;
        }

        public Task<IEnumerable<PdfRowProjectAusmassDataModel>> VisitAsync(PdfRowProjectDataModel model)
        {
            return GetAusmassData(model.Model);
        }

        public Task<IEnumerable<PdfRowProjectAusmassDataModel>> VisitAsync(PdfRowSummaryProjectDataModel model)
        {
            return Task.FromResult(Enumerable.Empty<PdfRowProjectAusmassDataModel>());
        }

        public Task<IEnumerable<PdfRowProjectAusmassDataModel>> VisitAsync(PdfRowProjectDataGliederungModel model)
        {
            return GetAusmassData(model.Model);
        }

        /// <summary>
        /// Awaits the whole measurement list first. Filtering and mapping only happen once the
        /// returned sequence is enumerated.
        /// </summary>
        private async Task<IEnumerable<PdfRowProjectAusmassDataModel>> GetAusmassData(ProjectDataTableModel tableModel)
        {
            var data = await _projectsService.GetAllMeasurementDataAsync(tableModel.Id);
            return CreateRange(data);
        }

        private IEnumerable<PdfRowProjectAusmassDataModel> CreateRange(IList<ProjectMeasurementDataTableModel> measurements)
        {
            foreach (var measurement in measurements)
            {
                // Only the date part of SavedDate is compared. With bounds at midnight, a
                // measurement saved at 18:30 on the till day still passes.
                if ((_detailsFrom == null || measurement.SavedDate.Date >= _detailsFrom.Value) &&
                    (_detailsTill == null || measurement.SavedDate.Date <= _detailsTill.Value))
                {
                    // Each row holds the display text, the date as day.month.year, and Menge
                    // formatted by ToHumanizedString.
                    yield return new PdfRowProjectAusmassDataModel
                    (
                        GetDisplayedText(measurement),
                        measurement.SavedDate.ToString("dd.MM.yyyy"),
                        measurement.Menge.ToHumanizedString()
                    );
                }
            }
        }

        /// <summary>
        /// Drops a null or empty Text or Formel before joining. Text "Wall" with Formel "2*3" gives
        /// "Wall / 2*3", only one gives that value alone, and neither gives an empty string.
        /// </summary>
        private string GetDisplayedText(ProjectMeasurementDataTableModel model)
        {
            return string.Join(" / ", new string[] { model.Text, model.Formel }.Where(str => !string.IsNullOrEmpty(str)));
        }
    }
}
