/*
 * Content to share: recipient, subject and body, with an optional attachment.
 */
using System;

namespace BrineVio.Core.Models
{
  public sealed class SharingDataModel
  {
    public string To { get; }
    public string Subject { get; }
    public string Body { get; }
    public string AttachmentFilePath { get; }
    public string AttachmentMimeType { get; }
    public bool HasAttachment { get => AttachmentFilePath != null && AttachmentMimeType != null; }

    /// <summary>
    /// The attachment path and MIME type must be given together, and either one alone throws
    /// ArgumentException, while both null means no attachment. Recipient, subject and body may be
    /// null. After construction, HasAttachment is true exactly when AttachmentFilePath is non-null.
    /// </summary>
    public SharingDataModel(string to, string subject, string body, string attachmentFilePath, string attachmentMimeType)
    {
      if (attachmentFilePath != null && attachmentMimeType == null)
      {
        throw new ArgumentException("attachmentMimeType must be provided");
      }

      if (attachmentMimeType != null && attachmentFilePath == null)
      {
        throw new ArgumentException("attachmentFilePath must be provided");
      }

      To = to;
      Subject = subject;
      Body = body;
      AttachmentFilePath = attachmentFilePath;
      AttachmentMimeType = attachmentMimeType;
    }
  }
}
