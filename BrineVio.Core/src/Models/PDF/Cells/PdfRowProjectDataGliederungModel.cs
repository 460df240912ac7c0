/*
 * A project data row that carries four Gliederung values in place of a text. Like other project
 * data rows, it can hand itself to visitors that build its child picture or measurement rows
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Models.PDF.Cells
{
  public class PdfRowProjectDataGliederungModel : PdfRowProjectDataModelBase
  {
    public string Hpos { get; }
    public string Upos { get; }
    public string ME { get; }
    public string Ist { get; }
    public IReadOnlyList<string> Gliederungs { get; }

    /// <summary>
    /// The base constructor runs first, so a null model fails before the list is checked. The list
    /// must then hold exactly four entries, and empty strings are allowed. A null list throws
    /// ArgumentNullException, and any other count, such as 3 or 5, throws ArgumentException.
    /// </summary>
    public PdfRowProjectDataGliederungModel(ProjectDataTableModel model, string hpos, string upos, string me, string ist, IReadOnlyList<string> gliederungs)
      : base(model)
    {
      Hpos = hpos;
      Upos = upos;
      ME = me;
      Ist = ist;
      if (gliederungs == null)
      {
        throw new ArgumentNullException(nameof(gliederungs));
      }
      if (gliederungs.Count != 4)
      {
        throw new ArgumentException("Must be 4 items length", nameof(gliederungs));
      }
      Gliederungs = gliederungs;
    }

    public override void Accept(IPdfGeneratorVisitor visitor)
    {
      visitor.Visit(this);
    }

    /// <summary>
    /// Each AcceptAsync passes this with its own static type, so the VisitAsync overload for this
    /// row type is chosen at compile time.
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
