/*
 * Shows a searchable list of project data items inside an absolute layout and places the search
 * bar, search-results strip, header grid, empty-data label and list by hand. The layout is
 * recomputed when the binding context changes, when the view gets a positive size, when the search
 * bar gains focus and when the view model's TextSearch changes. On phones the header grid is moved
 * into the list's header and bound to the view model; otherwise it stays a direct child. Scroll
 * requests come in from the view model, and selections go out through ItemSelected.
 */
using System;
using System.ComponentModel;
using Seldenor.FormsKit;
using BrineVio.Core.ViewModels.Projects.ProjectData;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using BrineVio.Core.Views.Pages.Projects.ProjectData.Items;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData
{
    public partial class ProjectDataView : AbsoluteLayout
    {
        #region ViewModel

        /// <summary>
        /// The binding context must be a ProjectDataViewModel; any other type makes this cast
        /// throw.
        /// </summary>
        private ProjectDataViewModel ViewModel => (ProjectDataViewModel)BindingContext;

        #endregion

        #region ItemSelected

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        #endregion

        #region Constructor

        public ProjectDataView()
        {
            InitializeComponent();

            listView.On<Android>().SetIsFastScrollEnabled(true);

            if (this.IsPhone())
            {
                Children.Remove(gridHeader);
                // The template builds a fresh instance of the header's type; the removed
                // gridHeader itself is not reused.
                listView.HeaderTemplate = new DataTemplate(gridHeader.GetType());
            }
        }

        #endregion

        #region Event-Handler

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            UpdateSearchResultsViewVisibility();

            ViewModel.ScrollToRequested += Handle_ScrollToRequested;
            ViewModel.PropertyChanged += Handle_ViewModel_PropertyChanged;

            if (this.IsPhone())
                listView.Header = ViewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Width and Height are only usable once both are positive, so earlier size passes are
            // skipped.
            if (width > 0 && height > 0) UpdateSearchResultsViewVisibility();
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Focus leaves the search bar before subscribers react to the selection.
            searchBar.Unfocus();
            ItemSelected?.Invoke(sender, e);
        }

        private void Handle_ScrollToRequested(object sender, ProjectDataListItemViewModelBase e)
        {
            listView.ScrollTo(e, ScrollToPosition.Start, true);
        }

        private void Handle_ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only TextSearch changes the layout, since it alone drives searchSize.
            if (e.PropertyName != nameof(ProjectDataViewModel.TextSearch))
                return;
            UpdateSearchResultsViewVisibility();
        }

        private void Handle_SearchBarFocused(object sender, FocusEventArgs e)
        {
            UpdateSearchResultsViewVisibility();
        }

        #endregion

        #region Methods

        private void UpdateSearchResultsViewVisibility()
        {
            var buttonSize = (double)Resources["buttonSize"];

            // The results strip gets buttonSizeSmall height while search text exists and collapses
            // to zero height otherwise.
            var searchSize = !string.IsNullOrEmpty(ViewModel.TextSearch)
                ? (double)Resources["buttonSizeSmall"]
                : 0;

            var headerHeight = this.OnIdiom(0, (double)Resources["buttonSizeSmall"] + (double)Resources["dividerLineHeight"] + (double)Resources["dividerCellHeight"]);

            // With no flags, every bound below is in absolute units, not proportions of the
            // layout.
            AbsoluteLayout.SetLayoutFlags(gridSearch, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutFlags(gridSearchResults, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutFlags(gridHeader, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutFlags(labelNoData, AbsoluteLayoutFlags.None);

            AbsoluteLayout.SetLayoutBounds(gridSearch, new Rectangle(0, 0, Width, buttonSize));
            AbsoluteLayout.SetLayoutBounds(gridSearchResults, new Rectangle(0, buttonSize, Width, searchSize));
            if (this.IsTablet())
                AbsoluteLayout.SetLayoutBounds(gridHeader, new Rectangle(0, buttonSize + searchSize, Width, headerHeight));
            // The empty-data label and the list share the space below the search areas. Example:
            // buttonSize 44, searchSize 32, headerHeight 0 and Height 600 give y = 76 and height
            // 524.
            AbsoluteLayout.SetLayoutBounds(labelNoData, new Rectangle(0, buttonSize + searchSize + headerHeight, Width, Height - (buttonSize + searchSize + headerHeight)));
            AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(0, buttonSize + searchSize + headerHeight, Width, Height - (buttonSize + searchSize + headerHeight)));
        }

        #endregion
    }
}
