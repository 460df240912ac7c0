/*
 * Describes one local picture file linked to a project data entry for blob upload, and cannot be
 * changed after construction. The three shorter constructors all forward to the four-argument one,
 * which defaults the id to null and the upload flag to false, so all validation happens in one
 * place.
 */
using System;
using System.IO;

namespace BrineVio.Core.Models.Azure
{
  public class AzureBlobPictureModel
  {
    public string ProjectDataNr { get; }
    public string ProjectDataId { get; }
    public string FilePath { get; }
    /// <summary>
    /// Computed from FilePath on every read, so "a/b/pic.jpg" gives "pic.jpg", the same value
    /// FileName holds.
    /// </summary>
    public string BlobName { get => Path.GetFileName(FilePath); }
    public string FileName { get; }
    public bool IsUploaded { get; }

    public AzureBlobPictureModel(string projectDataNr, string filePath) : this(projectDataNr, null, filePath, false)
    {
    }

    public AzureBlobPictureModel(string projectDataNr, string filePath, bool isUploaded) : this(projectDataNr, null, filePath, isUploaded)
    {
    }

    public AzureBlobPictureModel(string projectDataNr, string projectDataId, string filePath) : this(projectDataNr, projectDataId, filePath, false)
    {
    }

    public AzureBlobPictureModel(string projectDataNr, string projectDataId, string filePath, bool isUploaded)
    {
      // Nr and path are required and throw on null, while ProjectDataId may stay null.
      ProjectDataNr = projectDataNr ?? throw new ArgumentNullException(nameof(projectDataNr));
      ProjectDataId = projectDataId;
      FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
      FileName = Path.GetFileName(FilePath);
      IsUploaded = isUploaded;
    }
  }
}
