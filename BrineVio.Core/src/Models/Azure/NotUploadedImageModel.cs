/*
 * Names an image that still needs uploading, together with the project data entry it belongs to,
 * using public writable fields.
 */
using System;

namespace BrineVio.Core.Models.Azure
{

  public sealed class NotUploadedImageModel
  {
    public string ProjectDataId;
    public string ProjectDataNr;
    public string ImageFilePath;
    public string ImageFileName;

    /// <summary>
    /// Id may be null, and the other three values throw ArgumentNullException when null. The fields
    /// stay writable afterwards, so these checks apply only at construction.
    /// </summary>
    public NotUploadedImageModel(string projectDataNr, string projectDataId, string imageFilePath, string imageFileName)
    {
      ProjectDataNr = projectDataNr ?? throw new ArgumentNullException(nameof(projectDataNr));
      ProjectDataId = projectDataId;
      ImageFilePath = imageFilePath ?? throw new ArgumentNullException(nameof(imageFilePath));
      ImageFileName = imageFileName ?? throw new ArgumentNullException(nameof(imageFileName));
    }
  }

}
