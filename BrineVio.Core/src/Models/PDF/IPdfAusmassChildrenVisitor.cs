/*
 * Declares a visitor that asynchronously gathers Ausmass data rows under three kinds of PDF row
 * models: project data, summary project data and Gliederung rows. A from/till range is supplied
 * through SetPeriod, where either bound may be null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineVio.Core.Models.PDF.Cells;

namespace BrineVio.Core.Models.PDF
{
    public interface IPdfAusmassChildrenVisitor
    {
        void SetPeriod(DateTime? from, DateTime? till);

        Task<IEnumerable<PdfRowProjectAusmassDataModel>> VisitAsync(PdfRowProjectDataModel model);

        Task<IEnumerable<PdfRowProjectAusmassDataModel>> VisitAsync(PdfRowSummaryProjectDataModel model);

        Task<IEnumerable<PdfRowProjectAusmassDataModel>> VisitAsync(PdfRowProjectDataGliederungModel model);
    }
}
