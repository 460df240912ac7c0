/*
 * Shows measurement content above a bottom tab bar and swaps the single displayed child whenever
 * the selected tab changes. With HasInDataModel, tab 0 shows the data view and tab 1 the pictures
 * view; otherwise the only tab shows pictures. The layout is built once, on the first binding
 * context change. Later changes only re-point the shown child's BindingContext, and newly created
 * children read the current view model. Handlers of DataItemSelected are attached to each data
 * view created and detached when it is removed, and size changes apply horizontal safe-area
 * padding in landscape.
 */
using System;
using Acr.UserDialogs;
using MvvmCross.Forms.Views;
using Seldenor.FormsKit;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public partial class MeasurementView : StackLayout
    {
        /// <summary>
        /// Holds exactly one child, the displayed one; stays null until InitContent, which is what
        /// marks the content as built.
        /// </summary>
        private AbsoluteLayout _absoluteLayoutContainer;
        private TabsView _tabsView;

        private View _displayedChild;
        /// <summary>
        /// Last size handled, so padding is recomputed only on a real size change.
        /// </summary>
        private Size? _oldSize;

        /// <summary>
        /// A BindingContext of another type throws InvalidCastException here; a null BindingContext
        /// yields null.
        /// </summary>
        MeasurementViewModel ViewModel => (MeasurementViewModel)BindingContext;

        /// <summary>
        /// Handlers are attached directly to each MeasurementDataView's ItemSelected rather than
        /// being raised by this class.
        /// </summary>
        public event EventHandler<SelectedItemChangedEventArgs> DataItemSelected;

        public MeasurementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects BindingContext to be a MeasurementViewModel, because the ViewModel cast and
        /// InitContent read it directly. The content is built once; a later change hands the new
        /// view models to the shown child.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (_absoluteLayoutContainer == null)
                InitContent();
            else
                UpdateViewModel();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (_absoluteLayoutContainer != null && width > 0 && height > 0)
            {
                // For example, a first allocation of 375x667 is handled, a repeated 375x667 is
                // skipped, and a rotation to 667x375 is handled again.
                if (_oldSize == null || Math.Abs(width - _oldSize.Value.Width) > double.Epsilon || Math.Abs(height - _oldSize.Value.Height) > double.Epsilon)
                {
                    _oldSize = new Size(width, height);

                    // When no insets are reported, the existing padding is kept.
                    if (ViewModel.DeviceInfoAdapter.SafeAreaInsets is var safeAreaInsets && safeAreaInsets.HasValue)
                    {
                        if (ViewModel.DeviceInfoAdapter.Orientation == Models.Device.DeviceOrientation.Landscape)
                        {
                            // Only left and right insets apply in landscape; insets of Left 44 and
                            // Right 44 give padding (44, 0, 44, 0).
                            _absoluteLayoutContainer.Padding = new Thickness(safeAreaInsets.Value.Left, 0, safeAreaInsets.Value.Right, 0);
                        }
                        else
                        {
                            _absoluteLayoutContainer.Padding = new Thickness(0, 0, 0, 0);
                        }
                    }
                }
            }
        }

        void InitContent()
        {
            _absoluteLayoutContainer = new AbsoluteLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
            };

            _tabsView = new TabsView()
            {
                VerticalOptions = LayoutOptions.End,
                TabUnselectedColor = (Color)Application.Current.Resources["colorTabFontUnselected"],
                TabSelectedColor = (Color)Application.Current.Resources["colorTabFontSelected"],
                TabBackgroundColor = (Color)Application.Current.Resources["colorTabBackground"],
            };
            // The selected tab follows SelectedTabIndex on the inherited binding context, so the
            // starting tab comes from the view model.
            _tabsView.SetBinding(TabsView.SelectedItemProperty, "SelectedTabIndex");
            _tabsView.SelectedItemChanged += Handle_SelectedItemChanged;
            _tabsView.Effects.Add(new Effects.ShadowEffect { Color = Color.Gray });

            // The tab order here defines the index mapping that SelectChild relies on.
            if (!ViewModel.HasInDataModel)
            {
                _tabsView.Children = new System.Collections.Generic.List<TabsViewOption>()
                {
                    new TabsViewOption { Icon = (FileImageSource)"ic_action_add_photo.png", Text = ViewModel.Resources["MeasurementDataPageTabPictures"] },
                };
            }
            else
            {
                _tabsView.Children = new System.Collections.Generic.List<TabsViewOption>()
                {
                    new TabsViewOption { Icon = (FileImageSource)"ic_action_tablet_list.png", Text = ViewModel.Resources["MeasurementDataPageTabData"] },
                    new TabsViewOption { Icon = (FileImageSource)"ic_action_add_photo.png", Text = ViewModel.Resources["MeasurementDataPageTabPictures"] },
                };
            }

            // The container is added before the tabs so it stacks above them, and the tab view
            // inherits BindingContext for its binding.
            Children.Add(_absoluteLayoutContainer);
            Children.Add(_tabsView);

            // Runs after the children are added, so the bound SelectedItem is already in place
            // when the first child is chosen.
            SelectChild(_tabsView.SelectedItem);
        }

        void Handle_SelectedItemChanged(object sender, int args)
        {
            SelectChild(args);
        }

        void SelectChild(int index)
        {
            RemoveDisplayedChild();

            View displayedChild;
            // With HasInDataModel, index 0 gives data and index 1 gives pictures; without it, any
            // index gives pictures.
            displayedChild = ViewModel.HasInDataModel ? (index == 0 ? CreateDataView() : CreatePicturesView()) : CreatePicturesView();

            // Proportional bounds of (0, 0, 1, 1) make the child fill the whole container.
            AbsoluteLayout.SetLayoutFlags(displayedChild, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(displayedChild, new Rectangle(0, 0, 1, 1));
            _absoluteLayoutContainer.Children.Add(_displayedChild = displayedChild);
        }

        void RemoveDisplayedChild()
        {
            if (_displayedChild == null)
            {
                return;
            }

            if (_displayedChild is MeasurementDataView measurementDataView)
            {
                // Removes the handler attached in CreateDataView so a discarded data view stops
                // forwarding selections.
                measurementDataView.ItemSelected -= DataItemSelected;
            }

            _absoluteLayoutContainer.Children.Remove(_displayedChild);
        }

        void UpdateViewModel()
        {
            if (_displayedChild is MeasurementDataView measurementDataView)
            {
                // The null-conditional hands the child a null context when there is no view model.
                measurementDataView.BindingContext = ViewModel?.MeasurementDataViewModel;
            }
            else if (_displayedChild is MeasurementPicturesFlexView measurementPicturesFlexView)
            {
                measurementPicturesFlexView.BindingContext = ViewModel?.MeasurementPicturesViewModel;
            }
            else if (_displayedChild is MeasurementPicturesGridCollectionView measurementPicturesGridCollectionView)
            {
                measurementPicturesGridCollectionView.BindingContext = ViewModel?.MeasurementPicturesViewModel;
            }
        }

        View CreateDataView()
        {
            var view = new MeasurementDataView()
            {
                BindingContext = ViewModel?.MeasurementDataViewModel,
            };
            // Undone in RemoveDisplayedChild when the tab changes.
            view.ItemSelected += DataItemSelected;

            return view;
        }

        View CreatePicturesView()
        {
            View view;

            // iOS gets the flex view and Android the grid collection view; any other platform
            // throws, so the pictures tab exists only on these two.
            if (Device.RuntimePlatform == Device.iOS)
            {
                view = new MeasurementPicturesFlexView
                {
                    BindingContext = ViewModel?.MeasurementPicturesViewModel,
                };
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                view = new MeasurementPicturesGridCollectionView
                {
                    BindingContext = ViewModel?.MeasurementPicturesViewModel,
                };
            }
            else
            {
                throw new System.PlatformNotSupportedException();
            }

            var dropEffect = new Effects.MultitaskingDropEffect();
            // Dropped files go to the pictures view model of the current ViewModel at drop time.
            dropEffect.Drop += (sender, e) =>
            {
                ViewModel.MeasurementPicturesViewModel.DropImageFile(e);
            };
            dropEffect.Working += (sender, e) =>
            {
                // True while the drop is being processed shows the loading dialog, and false hides
                // it.
                if (e)
                {
                    ViewModel.Dialogs.ShowLoading();
                }
                else
                {
                    ViewModel.Dialogs.HideLoading();
                }
            };
            view.Effects.Add(dropEffect);

            return view;
        }

    }
}
