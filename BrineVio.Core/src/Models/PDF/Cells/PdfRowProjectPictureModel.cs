/*
 * A picture row holding up to two image paths, where the first is required and the second may be
 * null.
 */
using System;

namespace BrineVio.Core.Models.PDF.Cells
{
  public class PdfRowProjectPictureModel : PdfRowModelBase
  {
    public string FirstFilePath { get; }
    public string SecondFilePath { get; }

    public PdfRowProjectPictureModel(string firstFilePath, string secondsFilePath)
    {
      FirstFilePath = firstFilePath ?? throw new ArgumentNullException(nameof(firstFilePath));
      SecondFilePath = secondsFilePath;
    }

    public override void Accept(IPdfGeneratorVisitor visitor)
    {
      visitor.Visit(this);
    }
  }
}
