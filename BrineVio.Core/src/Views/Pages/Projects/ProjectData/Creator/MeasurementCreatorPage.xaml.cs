/*
 * A bottom popup form with four Gliederung text entries, each bound by index to the view model's
 * lists, a selector beside each entry that runs SelectGeliderungCommand, and a toolbar with Close
 * and Save. InitializeComponent builds the whole view tree in code and hands the cancel overlay,
 * the scroll view and the toolbar to the base class through the View overrides. Pressing return
 * moves focus down the entries and saves from the last one. On iOS a keyboard event forces a
 * relayout, and LayoutChildren recomputes the form padding and the safe-area margins.
 */
using System;

using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

using Seldenor.FormsKit;

using BrineVio.Core.Adapters;
using BrineVio.Core.ViewModels.Projects.ProjectData.Creator;
using BrineVio.Core.Views.Effects;
using BrineVio.Core.Views.ValueConverters;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Creator
{
    [XamlFilePath( "Views/Pages/Projects/ProjectData/Creator/MeasurementCreatorPage.xaml" )]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurementCreatorPage : MvxBottomPopupPageBase<MeasurementCreatorViewModel>
    {
        // Built by InitializeComponent below; the page has no XAML.
        private BoxView boxViewCancellable;
        /// <summary>
        /// These are kept as fields so the Completed handlers can move focus between entries, and
        /// so the constructor can restyle the buttons and toolbar for Android after they are built.
        /// </summary>
        private ScrollView scrollViewForm;
        private Grid gridForm;
        private ExtendedEntry entryGliederung1;
        private ExtendedEntry entryGliederung2;
        private ExtendedEntry entryGliederung3;
        private ExtendedEntry entryGliederung4;
        private AbsoluteLayout toolbar;
        private Label title;
        private Button buttonCancel;
        private Button buttonSave;

        /// <summary>
        /// This is read through the view model, so the iOS phone branch of LayoutChildren needs the
        /// view model to be bound before layout runs.
        /// </summary>
        protected override IDeviceInfoAdapter DeviceInfoAdapter => ViewModel.DeviceInfoAdapter;

        /// <summary>
        /// These three overrides hand the base popup the views that InitializeComponent built: the
        /// hidden tap-to-close overlay, the scrolling form and the toolbar.
        /// </summary>
        protected override View ViewCancellable => boxViewCancellable;

        protected override View MainView => scrollViewForm;

        protected override View ToolbarView => toolbar;

        private bool IsBrokenAndroidKeyboardLayout => this.IsAndroid() && this.IsTablet();

        public MeasurementCreatorPage()
        {
            InitializeComponent();

			// On Android the toolbar buttons use the Micro named size, and the toolbar gets an
			// elevation of 4.
			if (Device.RuntimePlatform == Device.Android)
			{
				buttonCancel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
				buttonSave.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));

				Xamarin.Forms.PlatformConfiguration.AndroidSpecific.VisualElement.SetElevation(toolbar.On<Android>(), 4f);
			}

			// This runs after InitializeComponent, and only Android tablets turn off the base
			// class keyboard offset.
			if (IsBrokenAndroidKeyboardLayout)
			{
				HasKeyboardOffset = false;
			}
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only iOS subscribes, and it reads ViewModel.KeyboardAdapter here, so the view model
            // must already be set when the page appears.
            if (this.IsiOS())
            {
				ViewModel.KeyboardAdapter.Appearing += KeyboardAdapter_Appearing;
            }
        }

		protected override void OnDisappearing()
		{
            base.OnDisappearing();

			// Same iOS check as OnAppearing, so each subscription is paired with this removal.
			if (this.IsiOS())
			{
				ViewModel.KeyboardAdapter.Appearing -= KeyboardAdapter_Appearing;
			}
		}

        /// <summary>
        /// The page size does not change when the keyboard shows, so forceLayout true makes
        /// LayoutChildren redo the padding anyway; the bool argument is not used.
        /// </summary>
        void KeyboardAdapter_Appearing(object sender, bool e)
        {
			LayoutChildren(Width, Height, true);
        }

        /// <summary>
        /// Return on each of the first three entries moves focus to the next one; the fourth, whose
        /// return key is Done, saves instead.
        /// </summary>
        void Handle_Gliederung1_Completed(object sender, EventArgs e)
        {
			entryGliederung2.Focus();
        }

		void Handle_Gliederung2_Completed(object sender, System.EventArgs e)
		{
			entryGliederung3.Focus();
		}

		void Handle_Gliederung3_Completed(object sender, System.EventArgs e)
		{
			entryGliederung4.Focus();
		}

		void Handle_Gliederung4_Completed(object sender, System.EventArgs e)
        {
            // This runs the same SaveCommand that the Save button is bound to, with a null
            // parameter.
            ViewModel.SaveCommand.Execute(null);
        }

        /// <summary>
        /// Share of the height the popup takes. A shown keyboard (height above 0) raises it, e.g.
        /// 0.6 instead of 0.4 at height 800 or more.
        /// </summary>
        protected override double GetLayoutProportionalHeight(double height) => ViewModel.KeyboardAdapter.Height > 0
            ? height >= 800 ? 0.6 : 0.8
            : height >= 800 ? 0.4 : height >= 600 ? 0.6 : 0.7;

		protected override bool LayoutChildren(double width, double height, bool forceLayout)
        {
			// forceLayout lets the keyboard handler relayout even when ShouldLayout returns false.
			bool shouldLayout = ShouldLayout(width, height) || forceLayout;

			if(shouldLayout) 
			{
				float x = 0;
                // Only an iPhone reads the safe-area insets; elsewhere x stays 0 and the margins
                // are not touched here.
                if (this.IsPhone() && this.IsiOS()) {
					var safeAreaInsets = DeviceInfoAdapter.SafeAreaInsets.Value;
					x = safeAreaInsets.Left + safeAreaInsets.Right;

					// Only in landscape do the side insets become a right margin. Portrait clears
					// it so an earlier landscape margin does not stay.
					if (width > height) {
						toolbar.Margin =  new Thickness(0, 0, x, 0);

                        scrollViewForm.Margin = new Thickness(0, 0, x, 0);
					} else {
						toolbar.Margin = new Thickness();

						scrollViewForm.Margin = new Thickness();
					}
				}
				// Horizontal padding is 12 plus half the width beyond 200, less the safe-area sum,
				// never below 12. Width 600 with x 0 gives 112; width 380 gives 12.
				gridForm.Padding = new Thickness(12.0 + System.Math.Max(0.0, width / 2.0 - 200.0 - x), 12.0);
			}

            // The base layout runs on every call, whether or not the padding was recomputed.
            return base.LayoutChildren(width, height, forceLayout);
        }

        /// <summary>
        /// This builds, in order, the page converter resource, the root with the hidden cancel
        /// overlay, the scroll view holding the 2-column, 8-row form grid, and then the toolbar
        /// with the bound title and buttons. The toolbar is added to root last, so it is drawn
        /// above the form.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue( Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true );
            CloseWhenBackgroundIsClicked = false;
            HasSystemPadding = false;
            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
                DurationIn = 125,
                DurationOut = 125,
                EasingIn = Easing.CubicOut,
                EasingOut = Easing.CubicIn,
                HasBackgroundAnimation = true
            };

            var enabledToColor = new BooleanTemplatedConverter<Color>
            {
                True = (Color)GetStaticResource( "colorBackground" ),
                False = (Color)GetStaticResource( "colorMenuHeader" )
            };
            Resources.Add( "enabledToColor", enabledToColor );

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            boxViewCancellable = new BoxView { IsVisible = false };
            var tapCancel = new TapGestureRecognizer();
            tapCancel.SetBinding( TapGestureRecognizer.CommandProperty, "CloseCommand" );
            boxViewCancellable.GestureRecognizers.Add( tapCancel );
            root.Children.Add( boxViewCancellable );

            scrollViewForm = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                BackgroundColor = (Color)GetStaticResource( "colorBackgroundLighter" )
            };

            gridForm = new Grid();
            gridForm.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
            gridForm.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( (double)GetStaticResource( "sizeButtonIcon" ) ) } );
            for ( int row = 0; row < 8; row++ )
                gridForm.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            entryGliederung1 = CreateGliederungEntry( 0, ExtendedEntry.ReturnKeyTypes.Next );
            entryGliederung1.Completed += Handle_Gliederung1_Completed;
            AddGliederungRow( 0, entryGliederung1 );

            entryGliederung2 = CreateGliederungEntry( 1, ExtendedEntry.ReturnKeyTypes.Next );
            entryGliederung2.Completed += Handle_Gliederung2_Completed;
            AddGliederungRow( 1, entryGliederung2 );

            entryGliederung3 = CreateGliederungEntry( 2, ExtendedEntry.ReturnKeyTypes.Next );
            entryGliederung3.Completed += Handle_Gliederung3_Completed;
            AddGliederungRow( 2, entryGliederung3 );

            entryGliederung4 = CreateGliederungEntry( 3, ExtendedEntry.ReturnKeyTypes.Done );
            entryGliederung4.Completed += Handle_Gliederung4_Completed;
            AddGliederungRow( 3, entryGliederung4 );

            scrollViewForm.Content = gridForm;
            root.Children.Add( scrollViewForm );

            toolbar = new AbsoluteLayout
            {
                IsVisible = false,
                Padding = new Thickness( 0 ),
                BackgroundColor = (Color)GetStaticResource( "colorBackground" )
            };
            toolbar.Effects.Add( new ShadowEffect { Color = Color.Gray } );

            title = new Label
            {
                Margin = new Thickness( 88, 0 ),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)GetStaticResource( "colorBackgroundFont" )
            };
            AbsoluteLayout.SetLayoutFlags( title, AbsoluteLayoutFlags.All );
            AbsoluteLayout.SetLayoutBounds( title, new Rectangle( 0.1, 0.5, 1, 1 ) );
            title.SetBinding( Label.TextProperty, "Title" );
            toolbar.Children.Add( title );

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness( 12, 0 ),
                Spacing = 12
            };
            AbsoluteLayout.SetLayoutFlags( buttonsLayout, AbsoluteLayoutFlags.All );
            AbsoluteLayout.SetLayoutBounds( buttonsLayout, new Rectangle( 0, 0, 1, 1 ) );

            buttonCancel = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)GetStaticResource( "StyleButtonToolbar" )
            };
            buttonCancel.SetBinding( Button.TextProperty, "Resources[MeasurementCreatorPageButtonClose]" );
            buttonCancel.SetBinding( Button.CommandProperty, "CloseCommand" );
            buttonCancel.Effects.Add( new TransparentSelectableEffect() );
            buttonsLayout.Children.Add( buttonCancel );

            buttonSave = new Button
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)GetStaticResource( "StyleButtonToolbar" )
            };
            buttonSave.SetBinding( Button.TextProperty, "Resources[MeasurementCreatorPageButtonSave]" );
            buttonSave.SetBinding( VisualElement.IsVisibleProperty, new Binding( "IsBusy", converter: (IValueConverter)GetStaticResource( "not" ) ) );
            buttonSave.SetBinding( Button.CommandProperty, "SaveCommand" );
            buttonSave.Effects.Add( new TransparentSelectableEffect() );
            buttonsLayout.Children.Add( buttonSave );

            toolbar.Children.Add( buttonsLayout );
            root.Children.Add( toolbar );

            Content = root;
        }

        /// <summary>
        /// The Next return key on entries 0 to 2 and Done on entry 3 match the Completed handlers;
        /// each entry has an underline and a clear button.
        /// </summary>
        private ExtendedEntry CreateGliederungEntry( int index, ExtendedEntry.ReturnKeyTypes returnKeyType )
        {
            var entry = new ExtendedEntry { Keyboard = Keyboard.Text };
            entry.SetBinding( Entry.TextProperty, $"Gliederungs[{index}]" );
            entry.SetBinding( Entry.PlaceholderProperty, $"GliederungPlaceholders[{index}]" );
            entry.SetValue( ExtendedEntry.ReturnKeyTypeProperty, returnKeyType );
            entry.SetValue( ExtendedEntry.HasUnderlineProperty, true );
            entry.SetValue( ExtendedEntry.ButtonProperty, ExtendedEntry.ExtendedEntryButton.Clear );
            entry.TintColor = (Color)GetStaticResource( "colorBackground" );
            return entry;
        }

        /// <summary>
        /// Each level takes two grid rows, the label above and the entry with its selector below.
        /// Level index 2 uses rows 4 and 5, so four levels fill the 8 rows.
        /// </summary>
        private void AddGliederungRow( int index, ExtendedEntry entry )
        {
            var label = new Label { FontSize = Device.GetNamedSize( NamedSize.Small, typeof( Label ) ) };
            // The resource keys count from 1, so index 0 reads
            // MeasurementCreatorPageLabelGliederung1.
            label.SetBinding( Label.TextProperty, $"Resources[MeasurementCreatorPageLabelGliederung{index + 1}]" );
            gridForm.Children.Add( label, 0, index * 2 );

            gridForm.Children.Add( entry, 0, index * 2 + 1 );

            var selector = new ExtendedLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "\uF13A",
                FontFamily = (OnPlatform<string>)GetStaticResource( "fontAwesome5" ),
                FontSize = 14
            };
            // "enabledToColor" is a page resource, so it must be added before the rows are built.
            // The same flag drives both color and IsEnabled.
            selector.SetBinding( Label.TextColorProperty, new Binding( $"IsGliederungSelectable[{index}]", converter: (IValueConverter)GetStaticResource( "enabledToColor" ) ) );
            selector.SetBinding( ExtendedLabel.TapCommandProperty, "SelectGeliderungCommand" );
            // The command receives the level as a string, "0" to "3", not as an int.
            selector.SetValue( ExtendedLabel.TapCommandParameterProperty, index.ToString() );
            selector.SetBinding( VisualElement.IsEnabledProperty, $"IsGliederungSelectable[{index}]" );
            selector.SetValue( SelectableEffect.ColorProperty, (Color)GetStaticResource( "colorRipple" ) );
            selector.SetValue( SelectableEffect.IsClickableProperty, true );
            selector.Effects.Add( new TransparentSelectableEffect() );
            // Column 1 is as wide as the sizeButtonIcon resource, so the selector sits in the
            // entry's row, to its right.
            gridForm.Children.Add( selector, 1, index * 2 + 1 );
        }

        /// <summary>
        /// Page resources take precedence over application resources. A key missing from both makes
        /// the application dictionary indexer throw.
        /// </summary>
        private object GetStaticResource( string key )
        {
            object value;
            if ( Resources != null && Resources.TryGetValue( key, out value ) )
                return value;
            return Application.Current.Resources[key];
        }
    }
}
