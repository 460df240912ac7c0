/*
 * Common base for rows backed by a project data record. It keeps that record, which may not be
 * null, and requires subclasses to answer both child-row visitors with the rows they produce.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Models.PDF.Cells
{

  public abstract class PdfRowProjectDataModelBase : PdfRowModelBase
  {
    public abstract Task<IEnumerable<PdfRowProjectPictureModel>> AcceptAsync(IPdfImageChildrenVisitor visitor);
    public abstract Task<IEnumerable<PdfRowProjectAusmassDataModel>> AcceptAsync(IPdfAusmassChildrenVisitor visitor);
    public ProjectDataTableModel Model { get; }

    protected PdfRowProjectDataModelBase(ProjectDataTableModel model)
    {
      Model = model ?? throw new ArgumentNullException(nameof(model));
    }
  }
}
