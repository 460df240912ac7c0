/*
 * A summary row whose text, positions and unit come from a table model, while its three numbers
 * are totals passed in by the caller. It produces a summary-specific PDF row and builds its
 * measurement data from Nr and MainText, whether or not EinH is set.
 */
using System;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using BrineVio.Core.Adapters;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Items
{
    public sealed class ProjectDataSummaryListItemViewModel : ProjectDataListItemViewModelBase
    {
        #region Fields

        private ProjectDataTableModel _model;

        #endregion

        #region Properties

        public override ProjectDataTableModel Model => _model;

        /// <summary>
        /// Read from the current model on every access.
        /// </summary>
        public string Nr => Model.Nr;
        public string Co => Model.Co;
        

        public override PdfRowProjectDataModelBase PdfCellData => new PdfRowSummaryProjectDataModel(Model,
                                                                                                    Hpos,
                                                                                                    Upos,
                                                                                                    MainText,
                                                                                                    ME,
                                                                                                    IstStr);

        /// <summary>
        /// Unlike the other row types, this builds new measurement data on every read and never
        /// returns null.
        /// </summary>
        public override MeasurementViewModel.InData MeasurementData => new MeasurementViewModel.InData(Nr, MainText);

        #endregion
        
        #region Constructors

        public ProjectDataSummaryListItemViewModel(ILocaleAdapter localeAdapter,
                                                   IProjectDataCommands parentCommands,
                                                   int sectionNumber,
                                                   ProjectDataTableModel modelBase,
                                                   decimal totalSoll,
                                                   decimal totalIst,
                                                   decimal totalDiff) : base(localeAdapter, parentCommands, sectionNumber)
        {
            SetModel(modelBase);

            // Set after SetModel, and not gated on EinH. The totals are non-null, so their string
            // forms always show formatted values, even when they are zero.
            Soll = totalSoll;
            Ist = totalIst;
            Diff = totalDiff;
        }

        #endregion

        #region Methods
        
        private void SetModel(ProjectDataTableModel value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            // Passes nameof(Model) so the change notification names the Model property.
            SetProperty(ref _model, value, nameof(Model));

            IsPreliminaryRemark = Model.IsPreliminaryRemark();

            // HPos is copied as it is, without a zero check.
            Hpos = Model.HPos;
            Upos = Model.UPos;

            MainText = Model.Text;

            ME = Model.EinH;
        }

        #endregion
    }
}
