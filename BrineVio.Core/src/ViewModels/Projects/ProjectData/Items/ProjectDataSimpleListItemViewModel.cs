/*
 * A list row backed by a single table model. SetModel stores the model and derives every display
 * value from it. The constructor goes through SetModel, and because it is public, an existing row
 * can be refreshed with a new model.
 */
using System;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using BrineVio.Core.Adapters;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Items
{
    public sealed class ProjectDataSimpleListItemViewModel : ProjectDataListItemViewModelBase
    {
        #region Fields

        private ProjectDataTableModel _model;

        #endregion

        #region Properties

        public override ProjectDataTableModel Model => _model;

        public override MeasurementViewModel.InData MeasurementData
        {
            get
            {
                // Non-editable rows return null, so no measurement input is offered.
                if (!IsEditable)
                    return null;

                return new MeasurementViewModel.InData(Model);
            }
        }

        #endregion

        #region Constructors

        public ProjectDataSimpleListItemViewModel(ILocaleAdapter localeAdapter,
                                                  IProjectDataCommands parentCommands,
                                                  int sectionNumber,
                                                  ProjectDataTableModel model,
                                                  bool hasImages) : base(localeAdapter, parentCommands, sectionNumber)
        {
            SetModel(model);

            HasImages = hasImages;
        }

        #endregion


        #region Methods

        public void SetModel(ProjectDataTableModel value)
        {
            // A null model throws before any state changes.
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            // Raises a change notification when the model instance differs, then recomputes every
            // derived value below.
            SetProperty(ref _model, value);

            var model = Model;

            IsPreliminaryRemark = model.IsPreliminaryRemark();

            // An HPos for which IsZeroHPos is true shows as an empty string.
            Hpos = value.IsZeroHPos() ? string.Empty : value.HPos;
            Upos = value.UPos;

            MainText = model.Text;

            ME = model.EinH;

            // With EinH "m" and a null Soll, Soll becomes 0 and SollStr shows a formatted zero.
            // With an empty EinH, all three values are null and display blank.
            IsEditable = !string.IsNullOrEmpty(model.EinH);

            Soll = IsEditable ? model.Soll ?? 0 : (decimal?) null;
            Ist = IsEditable ? model.Ist ?? 0 : (decimal?) null;
            Diff = IsEditable ? model.Diff ?? 0 : (decimal?) null;
        }

        #endregion
    }
}
