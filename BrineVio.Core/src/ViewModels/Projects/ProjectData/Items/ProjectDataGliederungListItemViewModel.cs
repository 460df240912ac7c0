/*
 * Presents one outline row of the project data list, whose only visible content is its up to four
 * Gliederung texts. SetModel copies a ProjectDataTableModel into the base view model's display
 * properties. It clears Hpos, Upos and ME, joins the non-empty Gliederung values into MainText,
 * and keeps all four values, empty or not, in Gliederungs. That same Gliederungs array feeds the
 * PDF row built in PdfCellData and the exact-match outline filter. The text filter reads the
 * model's values directly instead.
 */
using System.Collections.Generic;
using System.Linq;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.Models.Projects;
using BrineVio.Core.ViewModels.Projects.MeasurementData;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Items
{
    public class ProjectDataGliederungListItemViewModel : ProjectDataListItemViewModelBase
    {
        #region - Private fields -

        private ProjectDataTableModel _model;

        private bool _isEditModeForced;

        public IReadOnlyList<string> _gliederungs;

        #endregion

        #region - Public properties -

        /// <inheritdoc />
        public override ProjectDataTableModel Model => _model;

        public bool IsEditModeForced
        {
            get => _isEditModeForced;
            set => SetProperty(ref _isEditModeForced, value);
        }

        public IReadOnlyList<string> Gliederungs
        {
            get => _gliederungs;
            set => SetProperty(ref _gliederungs, value);
        }

        /// <inheritdoc />
        public override MeasurementViewModel.InData MeasurementData
        {
            get
            {
                // Rows that cannot be edited return null here, so no measurement input is built
                // for them.
                if (!IsEditable)
                    return null;

                return new MeasurementViewModel.InData(Model);
            }
        }

        /// <inheritdoc />
        public override PdfRowProjectDataModelBase PdfCellData => new PdfRowProjectDataGliederungModel(Model, Hpos, Upos, ME, IstStr, Gliederungs);

        #endregion

        #region - Constructor -

        /// <summary>
        /// SetModel runs before HasImages is set, so a null model throws ArgumentNullException
        /// before any other state changes.
        /// </summary>
        public ProjectDataGliederungListItemViewModel(ILocaleAdapter localeAdapter, IProjectDataCommands parentCommands, int sectionNumber, ProjectDataTableModel model, bool hasImages) : base(localeAdapter, parentCommands, sectionNumber)
        {
            SetModel(model);
            HasImages = hasImages;
        }

        #endregion

        #region - Public methods -

        public void SetModel(ProjectDataTableModel value)
        {
            if (value == null)
                throw new System.ArgumentNullException(nameof(value));

            SetProperty(ref _model, value);
            var model = Model;

            IsPreliminaryRemark = model.IsPreliminaryRemark();
            // Forced when the model has Co equal to "D" with a non-empty EinH, or when
            // HasGliederungValue reports a value.
            IsEditModeForced = (model.Co == "D" && !string.IsNullOrEmpty(model.EinH)) || model.HasGliederungValue();
            IsEditable = true;

            // The array always has four entries in fixed order, null or empty ones included, so
            // index 0 to 3 in SatisfiesGliederungFilter maps directly to Gliederung1 to
            // Gliederung4.
            Gliederungs = new[] { model.Gliederung1, model.Gliederung2, model.Gliederung3, model.Gliederung4 };

            // Hide Hpos/Upos/Me
            Hpos = string.Empty;
            Upos = string.Empty;
            ME = string.Empty;

            // MainText
            var mainText = new System.Text.StringBuilder();
            // Appends only non-empty values and adds a line break only between entries; for
            // Gliederung1 "A", Gliederung2 null and Gliederung3 "C", the text becomes "A", a
            // newline, then "C".
            void TryAppend(string test)
            {
                if (!string.IsNullOrEmpty(test))
                {
                    if (mainText.Length > 0)
                        mainText.Append(System.Environment.NewLine);

                    mainText.Append(test);
                }
            }

            TryAppend(model.Gliederung1);
            TryAppend(model.Gliederung2);
            TryAppend(model.Gliederung3);
            TryAppend(model.Gliederung4);

            MainText = mainText.ToString();

            // IsEditable was set to true above, so a missing Soll, Ist or Diff is shown as 0
            // rather than left empty.
            Soll = IsEditable ? model.Soll ?? 0 : (decimal?)null;
            Ist = IsEditable ? model.Ist ?? 0 : (decimal?)null;
            Diff = IsEditable ? model.Diff ?? 0 : (decimal?)null;
        }

        /// <inheritdoc />
        public override bool SatisfiesTextFilter(string filter)
        {
            var model = Model;
            // The base check runs first, and the Gliederung values are checked only if it fails.
            // Each value is matched case-insensitively with the invariant culture, and null values
            // are skipped by the null-conditional call.
            if (base.SatisfiesTextFilter(filter))
                return true;

            if (model.Gliederung1?.Contains(filter, System.StringComparison.InvariantCultureIgnoreCase) == true)
                return true;

            if (model.Gliederung2?.Contains(filter, System.StringComparison.InvariantCultureIgnoreCase) == true)
                return true;

            if (model.Gliederung3?.Contains(filter, System.StringComparison.InvariantCultureIgnoreCase) == true)
                return true;

            if (model.Gliederung4?.Contains(filter, System.StringComparison.InvariantCultureIgnoreCase) == true)
                return true;

            return false;
        }

        /// <summary>
        ///     An GL item only has Gliederungen: at least one must match.
        /// </summary>
        public bool SatisfiesGliederungFilter(ProjectDataGliederungFilterModel[] gliederungs)
        {
            if (gliederungs == null || gliederungs.Length == 0)
                return true;

            // Something must match in each gliederung
            for (var index = 0; index < 4; index++)
            {
                if (!SatisfiesGliederungFilter(gliederungs, index))
                    return false;
            }

            return true;
        }

        private bool SatisfiesGliederungFilter(ProjectDataGliederungFilterModel[] gliederungs, int index)
        {
            // Entries for one level are alternatives: the row's value at that level must equal one
            // of their titles exactly and case-sensitively. Example: filters (0,"A"), (0,"B") and
            // (2,"X") against values A, null, Y, null pass level 0 through "A" and pass levels 1
            // and 3 because they have no entries. Level 2 fails because Y is not X, so the row is
            // rejected.
            var indexFilter = gliederungs.Where(g => g.GliederungIndex == index).ToArray();
            if (indexFilter.Length == 0)
                return true;

            foreach (var gliederung in indexFilter)
            {
                if (Gliederungs[index] == gliederung.Title)
                    return true;
            }

            return false;
        }

        #endregion
    }
}
