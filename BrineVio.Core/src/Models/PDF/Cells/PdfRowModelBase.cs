/*
 * Root of all PDF table rows, where each concrete row implements Accept to route itself to its
 * matching visitor overload.
 */
namespace BrineVio.Core.Models.PDF.Cells
{
  public abstract class PdfRowModelBase
  {
    public abstract void Accept(IPdfGeneratorVisitor visitor);
  }
}
