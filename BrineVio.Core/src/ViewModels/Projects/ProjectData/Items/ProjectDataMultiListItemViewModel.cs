/*
 * Merges several table models into one list row. The first main model supplies Model, Hpos, Upos,
 * ME and the numbers. All main models contribute text to MainText, joined with spaces, and
 * additional models are joined without a separator into AdditionalText. IncludePreliminaryRemarks
 * decides whether models flagged as preliminary remarks contribute text, and setting it rebuilds
 * both texts. The HPos and UPos filter checks test only the first model's raw values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using BrineVio.Core.Adapters;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Items
{
    public class ProjectDataMultiListItemViewModel : ProjectDataListItemViewModelBase
    {
        #region Constants

        private const uint UPosOrderOfMagnitude = 1;

        #endregion

        #region Fields

        private readonly IEnumerable<ProjectDataTableModel> _mainModels;
        private readonly IEnumerable<ProjectDataTableModel> _additionalModels;

        private bool _includePreliminaryRemarks;

        #endregion

        #region Properties

        /// <summary>
        /// The stored sequence is enumerated again on every read. The constructor has already
        /// checked that it holds at least one element.
        /// </summary>
        public override ProjectDataTableModel Model => _mainModels.First();

        public bool IncludePreliminaryRemarks
        {
            get => _includePreliminaryRemarks;
            set
            {
                // Written without SetProperty, so only the MainText and AdditionalText setters
                // raise notifications.
                _includePreliminaryRemarks = value;

                // With main texts "A" (a preliminary remark) and "B", the result is "A B" when
                // included and "B" when excluded. If every model is excluded, the result is an
                // empty string.
                MainText = string.Join(" ", _includePreliminaryRemarks
                                            ? _mainModels.Select(item => item.Text)
                                            : _mainModels.Where(item => !item.IsPreliminaryRemark())
                                                         .Select(item => item.Text));

                // Null additional models give null, which the base PDF row treats as having no
                // extra text. Otherwise "ab" and "cd" join to "abcd", and an empty result still
                // counts as text there.
                AdditionalText = _additionalModels == null
                                     ? null
                                     : string.Join("", _includePreliminaryRemarks
                                                       ? _additionalModels.Select(item => item.Text)
                                                       : _additionalModels.Where(item => !item.IsPreliminaryRemark())
                                                                          .Select(item => item.Text));
            }
        }

        #endregion

        #region Constructors

        public ProjectDataMultiListItemViewModel(ILocaleAdapter localeAdapter,
                                                 IProjectDataCommands parentCommands,
                                                 int sectionNumber,
                                                 IEnumerable<ProjectDataTableModel> mainModels,
                                                 IEnumerable<ProjectDataTableModel> additionalModels,
                                                 bool showPreliminaryRemarks,
                                                 bool hasImages) : base(localeAdapter, parentCommands, sectionNumber)
        {
            if (mainModels == null)
                throw new ArgumentNullException(nameof(mainModels));

            // Needed because Model and the rest of this constructor call First().
            if (!mainModels.Any())
                throw new ArgumentException("The models list must contain one element at least");
            

            _mainModels = mainModels;
            _additionalModels = additionalModels;

            IncludePreliminaryRemarks = showPreliminaryRemarks;
            HasImages = hasImages;


            var firstMainModel = _mainModels.First();

            // The row counts as a preliminary remark only when every main model is one.
            IsPreliminaryRemark = !_mainModels.Any(item => !item.IsPreliminaryRemark());

            // When IsZeroHPos is true, Hpos shows an empty string rather than the raw value.
            Hpos = firstMainModel.IsZeroHPos() ? string.Empty : firstMainModel.HPos;
            Upos = firstMainModel.UPos;

            ME = firstMainModel.EinH;

            // A row is editable only when the first model has a non-empty EinH. In that case a
            // null Soll, Ist or Diff becomes 0. Otherwise all three stay null, and their string
            // forms are empty.
            IsEditable = !string.IsNullOrEmpty(firstMainModel.EinH);

            Soll = IsEditable ? firstMainModel.Soll ?? 0 : (decimal?) null;
            Ist = IsEditable ? firstMainModel.Ist ?? 0 : (decimal?) null;
            Diff = IsEditable ? firstMainModel.Diff ?? 0 : (decimal?) null;
        }

        #endregion

        #region Methods

        public override MeasurementViewModel.InData MeasurementData
        {
            get
            {
                // Non-editable rows offer no measurement input.
                if (!IsEditable)
                    return null;

                return new MeasurementViewModel.InData(Model);
            }
        }

        /// <summary>
        /// A null HPos never passes the filter. UPos is checked the same way below.
        /// </summary>
        public bool SatisfiesHPosFilter(int[] allowedHPosValues) => Model.HPos != null && Model.HPos.IsInAllowedRange(allowedHPosValues);

        public bool SatisfiesUPosFilter(int[] allowedUPosGroups) => Model.UPos != null && Model.UPos.IsInAllowedRange(allowedUPosGroups);

        #endregion
    }
}
