/*
 * Wraps the measurement list in a stack layout and passes its selection on through ItemSelected.
 * On Android it sets a white background and turns on fast scrolling. After the binding context is
 * set, it watches the view model's MeasurementDataList. When an entry with no Model is appended at
 * the end of the list, it moves focus to the default field of the list header.
 */
using System;
using Seldenor.FormsKit;
using BrineVio.Core.Models;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;


namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class MeasurementDataView : StackLayout
    {
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public MeasurementDataView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android)
            {
                BackgroundColor = Color.White;
                listView.On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsFastScrollEnabled(true);
            }
        }
        MeasurementDataViewModel ViewModel => (MeasurementDataViewModel)BindingContext;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            ViewModel.MeasurementDataList.CollectionChanged += (sender, e) =>
            {
                // Only an append at the last index counts, for example adding to a list of 4 gives
                // index 4 with Count 5.
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add &&
                    e.NewStartingIndex == (ViewModel.MeasurementDataList.Count - 1) &&
                    ViewModel.MeasurementDataList[e.NewStartingIndex].Model == null)
                {
                    CreatorView?.FocusDefaultField();
                }
            };
        }

        /// <summary>
        /// Null when the header is not an ICreatorView, and then no focus change happens.
        /// </summary>
        ICreatorView? CreatorView => listView.HeaderElement as ICreatorView;

        /// <summary>
        /// Passes the list's own sender and arguments on unchanged.
        /// </summary>
        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e) =>
            ItemSelected?.Invoke(sender, e);
    }
}
