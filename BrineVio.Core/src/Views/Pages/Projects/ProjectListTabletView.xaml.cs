/*
 * Tablet layout of the project list that exposes its list view and passes the XAML handlers'
 * selection and delete-click events on, unchanged, through its own events, so callers subscribe
 * here rather than to the controls.
 */
using System;
using BrineVio.Core.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace BrineVio.Core.Views.Pages.Projects
{
    public partial class ProjectListTabletView : StackLayout, IProjectListView
    {
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<EventArgs> DeleteItemRequested;

        public Xamarin.Forms.ListView ListView => listView;
        
        public ProjectListTabletView()
        {
            // Must run before the next line, because it creates the listView field that line
            // configures.
            InitializeComponent();
            listView.On<Android>().SetIsFastScrollEnabled(true);
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // With no subscribers, the null-conditional makes this do nothing.
            ItemSelected?.Invoke(sender, e);
        }

        private void Handle_DeleteClicked(object sender, EventArgs e)
        {
            // Passes the row's menu item on as the sender; its CommandParameter is the project.
            DeleteItemRequested?.Invoke(sender, e);
        }
    }
}
