/*
 * One header row of the PDF table, holding column captions as plain strings, any of which may be
 * null.
 */
namespace BrineVio.Core.Models.PDF.Cells
{
  public class PdfRowHeaderModel : PdfRowModelBase
  {
    public string Hpos { get; }
    public string Upos { get; }
    public string Text { get; }
    public string ME { get; }
    public string Date { get; }
    public string Quantity { get; }
    public string Ist { get; }

    public PdfRowHeaderModel(string hpos, string upos, string text, string me, string date, string quantity, string ist)
    {
      Hpos = hpos;
      Upos = upos;
      Text = text;
      ME = me;
      Date = date;
      Quantity = quantity;
      Ist = ist;
    }

    /// <summary>
    /// Double dispatch: passing this selects the visitor overload for the header row type.
    /// </summary>
    public override void Accept(IPdfGeneratorVisitor visitor)
    {
      visitor.Visit(this);
    }
  }
}
