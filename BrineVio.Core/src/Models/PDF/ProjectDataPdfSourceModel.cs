/*
 * Everything needed to render one project data PDF: an id, its metadata, the ordered row sequence
 * and a layout switch. The id, the info and the rows each throw on null.
 */
using System;
using System.Collections.Generic;
using BrineVio.Core.Models.PDF.Cells;

namespace BrineVio.Core.Models.PDF
{
  public sealed class ProjectDataPdfSourceModel
  {
    public string DocumentId { get; }
    public PdfInfoModel DocumentInfo { get; }
    /// <summary>
    /// Not stored on its own: every access reads the creation date from DocumentInfo.
    /// </summary>
    public DateTime DateTime { get => DocumentInfo.CreationDate; }
    public IEnumerable<PdfRowModelBase> TableData { get; }
    public bool UseExtendedLayout { get; }

    public ProjectDataPdfSourceModel(string documentId, PdfInfoModel documentInfo, IEnumerable<PdfRowModelBase> tableData, bool useExtendedLayout)
    {
      DocumentId = documentId ?? throw new ArgumentNullException(nameof(documentId));
      DocumentInfo = documentInfo ?? throw new ArgumentNullException(nameof(documentInfo));
      TableData = tableData ?? throw new ArgumentNullException(nameof(tableData));
      UseExtendedLayout = useExtendedLayout;
    }
  }
}
