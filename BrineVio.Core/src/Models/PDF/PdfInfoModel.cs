/*
 * Metadata for a PDF document. Author, creator and title are required and throw on null, while
 * producer and subject may be null. Both dates are stored as given.
 */
using System;

namespace BrineVio.Core.Models.PDF
{
  public sealed class PdfInfoModel
  {
    public string Author { get; }
    public string Creator { get; }
    public string Producer { get; }
    public string Title { get; }
    public string Subject { get; }
    public DateTime CreationDate { get; }
    public DateTime ModifyDate { get; }

    public PdfInfoModel(
     string author,
     string creator,
     string producer,
     string title,
     string subject,
     DateTime creationDate,
     DateTime modifyDate
    )
    {
      Author = author ?? throw new ArgumentNullException(nameof(author));
      Creator = creator ?? throw new ArgumentNullException(nameof(creator));
      Title = title ?? throw new ArgumentNullException(nameof(title));
      Producer = producer;
      Subject = subject;
      CreationDate = creationDate;
      ModifyDate = modifyDate;
    }
  }
}
