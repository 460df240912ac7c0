using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace BrineVio.Core.Views.Pages.Projects
{
    public partial class ProjectListPhoneView : StackLayout
    {
        /// <summary>
        /// Occurs when a project in the list is selected.
        /// </summary>
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        /// <summary>
        /// Occurs when the deletion of an item is requested.
        /// </summary>
        public event EventHandler<EventArgs> DeleteItemRequested;

        /// <summary>
        /// The list view showing the projects.
        /// </summary>
        public Xamarin.Forms.ListView ListView => listView;
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ProjectListPhoneView"/> class.
        /// </summary>
        public ProjectListPhoneView()
        {

            InitializeComponent();

            // Must follow InitializeComponent, which assigns listView from the XAML. The setting
            // only applies on Android.
            listView.On<Android>().SetIsFastScrollEnabled(true);
        }

        /// <summary>
        /// Raises the item selected event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // The sender passed on is the list view, not this control. SelectedItem is null when
            // the selection is cleared, so handlers must check it.
            ItemSelected?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises the delete item requested event.
        /// </summary>
        void Handle_DeleteClicked(object sender, EventArgs e)
        {
            // The sender passed on is the row's menu item, whose CommandParameter is the project.
            DeleteItemRequested?.Invoke(sender, e);
        }

    }
}
