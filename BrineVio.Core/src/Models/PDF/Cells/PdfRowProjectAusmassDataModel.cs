/*
 * A measurement line in the PDF table, with its text, date and quantity already formatted as
 * strings.
 */
namespace BrineVio.Core.Models.PDF.Cells
{
  public sealed class PdfRowProjectAusmassDataModel : PdfRowModelBase
  {
    public string Text { get; }
    public string Date { get; }
    public string Quantity { get; }

    public PdfRowProjectAusmassDataModel(string text, string date, string quantity)
    {
      Text = text;
      Date = date;
      Quantity = quantity;
    }

    public override void Accept(IPdfGeneratorVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

}
