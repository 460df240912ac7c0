/*
 * Fills one display row from a project data table model: positions, text, unit and quantities go
 * into the base view model's properties. The constructor calls SetModel, which can be called again
 * to refresh the row. SetModel stores the model first and then derives every shown value from it.
 * Rows with a unit are editable, show missing quantities as 0 and give measurement data; rows
 * without a unit give none.
 */
using System;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.ViewModels.Projects.MeasurementData;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Items
{
    /// <summary>
    /// Regular project row. It shows quantities only when the row has a unit.
    /// </summary>
    public sealed class ProjectDataListItemViewModel : ProjectDataListItemViewModelBase
    {
        #region - Private fields -

        /// <summary>
        /// Replaced only in SetModel and read through Model.
        /// </summary>
        private ProjectDataTableModel _model;

        private bool _isEditModeForced;

        #endregion

        #region - Public properties -

        /// <inheritdoc />
        public override ProjectDataTableModel Model => _model;

        /// <summary>
        /// True when Co is "D" and a unit is set, or when the model has any outline value.
        /// </summary>
        public bool IsEditModeForced
        {
            get => _isEditModeForced;
            set => SetProperty(ref _isEditModeForced, value);
        }

        /// <inheritdoc />
        public override MeasurementViewModel.InData MeasurementData
        {
            get
            {
                // A row without a unit has no measurement input.
                if (!IsEditable)
                    return null;

                // Built anew from the current model on every read.
                return new MeasurementViewModel.InData(Model);
            }
        }

        #endregion

        #region - Constructor -

        public ProjectDataListItemViewModel(ILocaleAdapter localeAdapter, IProjectDataCommands parentCommands, int sectionNumber, ProjectDataTableModel model, bool hasImages) : base(localeAdapter, parentCommands, sectionNumber)
        {
            // A null model makes SetModel throw ArgumentNullException, so construction fails as
            // well.
            SetModel(model);
            HasImages = hasImages;
        }

        #endregion

        #region - Public methods -

        public void SetModel(ProjectDataTableModel value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            // The new model is stored before any step below reads it through Model.
            SetProperty(ref _model, value);
            var model = Model;

            IsPreliminaryRemark = model.IsPreliminaryRemark();
            IsEditModeForced = (model.Co == "D" && !string.IsNullOrEmpty(model.EinH)) || model.HasGliederungValue();

            // A zero main position is shown blank.
            Hpos = model.IsZeroHPos() ? string.Empty : model.HPos;
            Upos = model.UPos;

            MainText = model.Text;
            ME = model.EinH;
            // Must be set before Soll, Ist and Diff, which read it. For example, EinH "m" with
            // Soll null gives 0, while an empty EinH with Soll 3 gives null.
            IsEditable = !string.IsNullOrEmpty(model.EinH);

            Soll = IsEditable ? model.Soll ?? 0 : (decimal?)null;
            Ist = IsEditable ? model.Ist ?? 0 : (decimal?)null;
            Diff = IsEditable ? model.Diff ?? 0 : (decimal?)null;
        }

        #endregion
    }
}
