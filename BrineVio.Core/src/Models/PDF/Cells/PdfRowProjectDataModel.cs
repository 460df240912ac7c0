/*
 * A standard project data row for the PDF table: the source model plus display strings for
 * position, text, unit and actual value. Besides Accept for drawing, it offers two AcceptAsync
 * overloads that let visitors build its picture or measurement child rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Models.PDF.Cells
{
  public class PdfRowProjectDataModel : PdfRowProjectDataModelBase
  {
    public string Hpos { get; }
    public string Upos { get; }
    public string Text { get; }
    public string ME { get; }
    public string Ist { get; }

    public PdfRowProjectDataModel(ProjectDataTableModel model, string hpos, string upos, string text, string me, string ist) : base(model)
    {
      Hpos = hpos;
      Upos = upos;
      Text = text;
      ME = me;
      Ist = ist;
    }

    public override void Accept(IPdfGeneratorVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override Task<IEnumerable<PdfRowProjectPictureModel>> AcceptAsync(IPdfImageChildrenVisitor visitor)
    {
      return visitor.VisitAsync(this);
    }

    /// <summary>
    /// The visitor interface type picks the overload, and each one calls the matching VisitAsync
    /// with this class as its argument.
    /// </summary>
    public override Task<IEnumerable<PdfRowProjectAusmassDataModel>> AcceptAsync(IPdfAusmassChildrenVisitor visitor)
    {
      return visitor.VisitAsync(this);
    }
  }
}
