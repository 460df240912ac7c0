/*
 * Wraps one project record as a row in the project list, exposing its order number, description,
 * street, zip and place for binding. The row's position, set by the list, picks an alternating
 * background, and a case-insensitive substring test over those five fields decides whether the row
 * passes the list's text filter.
 */
using System;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using Xamarin.Forms;

namespace BrineVio.Core.ViewModels.Projects
{
    public class ProjectListItemViewModel : ViewModelBase, IFilterable
    {
        private readonly ProjectTableModel _model;
        public int _rowIndex;

        public ProjectListItemViewModel(ILocaleAdapter localeAdapter, ProjectTableModel model) : base(localeAdapter)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
        }

        public ProjectTableModel Model => _model;

        public string OrderNo => _model.AuftrNr;
        public string Description => _model.PrjDescr;
        public string Street => _model.PrjStr;
        public string Zip => _model.PrjPlz;
        public string Place => _model.PrjOrt;

        /// <summary>
        /// Even positions (0, 2, 4 …) take the shared resource colour and odd ones the default, so
        /// the first visible row is shaded.
        /// </summary>
        public Color BackgroundColor =>
            RowIndex % 2 != 0 ? 
                Color.Default : 
                (Color) Application.Current.Resources["colorMenuHeaderTransparentLight"];

        public int RowIndex
        {
            get => _rowIndex;
            set
            {
                SetProperty(ref _rowIndex, value);
                // BackgroundColor is computed from RowIndex and has no setter, so its change must
                // be raised here for the bound row to repaint.
                RaisePropertyChanged(nameof(BackgroundColor));
            }
        }

        /// <summary>
        /// A null or empty filter passes every row; otherwise one field containing the text is
        /// enough, and null fields are skipped. For example, filter "12" matches a row whose Zip is
        /// "12345" even if no other field contains it.
        /// </summary>
        public bool SatisfiesTextFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter)) return true;
            if (OrderNo != null && OrderNo.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (Description != null && Description.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (Street != null && Street.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (Zip != null && Zip.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (Place != null && Place.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;
            return false;
        }
    }
}
