/*
 * Summary variant of the project data row, constructed with the same arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Models.PDF.Cells
{
  public class PdfRowSummaryProjectDataModel : PdfRowProjectDataModel
  {
    public PdfRowSummaryProjectDataModel(
      ProjectDataTableModel model,
      string hpos,
      string upos,
      string text,
      string me,
      string ist
    ) : base(model, hpos, upos, text, me, ist)
    {

    }

    /// <summary>
    /// These overrides pass this as the summary type, so overload resolution picks the most
    /// specific VisitAsync the visitor interfaces offer. Accept is not overridden, so the drawing
    /// visitor receives this row through the same overload as PdfRowProjectDataModel.
    /// </summary>
    public override Task<IEnumerable<PdfRowProjectPictureModel>> AcceptAsync(IPdfImageChildrenVisitor visitor)
    {
      return visitor.VisitAsync(this);
    }

    public override Task<IEnumerable<PdfRowProjectAusmassDataModel>> AcceptAsync(IPdfAusmassChildrenVisitor visitor)
    {
      return visitor.VisitAsync(this);
    }
  }
}
