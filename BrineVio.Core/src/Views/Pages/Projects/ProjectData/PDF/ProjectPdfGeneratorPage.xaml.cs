/*
 * Builds, all in code, a centred popup for choosing PDF export options, bound to
 * ProjectPdfGeneratorViewModel. A toolbar holds a bound title and the Cancel and Generate buttons.
 * Below it, a grid holds two check rows and a from/till pair of date pickers, each picker with a
 * clear icon. IsBusy hides the options grid and shows an activity indicator in the same area.
 * IsPeriodPickerEnabled governs the pickers and their clear icons. Shared styles, colours and
 * sizes are read from Application.Current.Resources, so those keys must exist before the page is
 * constructed.
 */
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using BrineVio.Core.ViewModels.Projects.ProjectData.PDF;
using BrineVio.Core.Views.Effects;
using BrineVio.Core.Views.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.PDF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectPdfGeneratorPage : MvxPopupPage<ProjectPdfGeneratorViewModel>
    {
        // Built by InitializeComponent below; the page has no XAML.
        private Frame frameContent;
        private AbsoluteLayout layoutToolbar;
        private Label title;
        private Button buttonBack;
        private Button buttonSave;

        public ProjectPdfGeneratorPage()
        {
            // The bindings created here use string paths, so they resolve against whatever binding
            // context the page later receives.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the popup in code; enabledToColor must be in Resources before the clear icons
        /// that use it are created.
        /// </summary>
        private void InitializeComponent()
        {
            var enabledToColor = new BooleanTemplatedConverter<Color>
            {
                True = GetStaticResource<Color>("colorBackground"),
                False = GetStaticResource<Color>("colorMenuHeader")
            };
            Resources.Add("enabledToColor", enabledToColor);

            CloseWhenBackgroundIsClicked = false;
            HasSystemPadding = true;
            Animation = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8,
                DurationIn = 125,
                DurationOut = 125,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true
            };

            frameContent = new Frame
            {
                WidthRequest = 400,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HasShadow = true,
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0)
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                frameContent.CornerRadius = 8;
                frameContent.OutlineColor = GetStaticResource<Color>("colorMenuHeaderDarker");
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                frameContent.CornerRadius = 0;
            }

            var layoutContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Spacing = 0,
                BackgroundColor = Color.Transparent,
                Resources = new ResourceDictionary
                {
                    { "humanizeDecimal", new DecimalToStringConverter() }
                }
            };

            // Toolbar with title and buttons
            layoutToolbar = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                BackgroundColor = GetStaticResource<Color>("colorBackground")
            };

            title = new Label
            {
                Margin = new Thickness(88, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = GetStaticResource<Color>("colorBackgroundFont")
            };
            title.SetBinding(Label.TextProperty, "Title");
            layoutToolbar.Children.Add(title, new Rectangle(0.1, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            var layoutButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 12
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                layoutButtons.Padding = new Thickness(12, 0);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                layoutButtons.Padding = new Thickness(0);
            }

            buttonBack = CreateToolbarButton("Resources[ProjectPdfGeneratorPageButtonCancel]", "CancelCommand", LayoutOptions.StartAndExpand);
            layoutButtons.Children.Add(buttonBack);

            buttonSave = CreateToolbarButton("Resources[ProjectPdfGeneratorPageButtonOk]", "GenerateCommand", LayoutOptions.EndAndExpand);
            buttonSave.FontAttributes = FontAttributes.Bold;
            layoutButtons.Children.Add(buttonSave);

            layoutToolbar.Children.Add(layoutButtons, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            layoutContent.Children.Add(layoutToolbar);

            // Options
            var layoutBody = new AbsoluteLayout
            {
                BackgroundColor = GetStaticResource<Color>("colorBackgroundLight")
            };

            var gridOptions = new Grid
            {
                Padding = new Thickness(12, 6, 12, 12)
            };
            gridOptions.SetBinding(VisualElement.IsVisibleProperty, CreateNotBusyBinding());
            gridOptions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(GetStaticResource<double>("sizeCheckBox")) });
            gridOptions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            gridOptions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridOptions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(GetStaticResource<double>("sizeButtonIcon")) });
            gridOptions.RowDefinitions.Add(new RowDefinition { Height = new GridLength(GetStaticResource<double>("sizeCheckBox")) });
            gridOptions.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridOptions.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridOptions.RowDefinitions.Add(new RowDefinition { Height = new GridLength(GetStaticResource<double>("sizeCheckBox")) });

            gridOptions.Children.Add(CreateCheckBox("DetailsRequested"), 0, 0);
            gridOptions.Children.Add(CreateCheckLabel("Resources[ProjectPdfGeneratorPageLabelDisplayDetails]", "CheckDisplayDetailsCommand"), 2, 4, 0, 1);

            gridOptions.Children.Add(CreateDatePicker("DateTimeFrom", "Resources[ProjectPdfGeneratorPageDatePickerFrom]"), 2, 1);
            gridOptions.Children.Add(CreateClearLabel("CleanFromCommand", enabledToColor), 3, 1);

            gridOptions.Children.Add(CreateDatePicker("DateTimeTill", "Resources[ProjectPdfGeneratorPageDatePickerTill]"), 2, 2);
            gridOptions.Children.Add(CreateClearLabel("CleanTillCommand", enabledToColor), 3, 2);

            gridOptions.Children.Add(CreateCheckBox("ImagesRequested"), 0, 3);
            gridOptions.Children.Add(CreateCheckLabel("Resources[ProjectPdfGeneratorPageLabelShowImages]", "CheckShowImagesCommand"), 2, 4, 3, 4);

            layoutBody.Children.Add(gridOptions, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            var activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = GetStaticResource<Color>("colorBackground"),
                IsRunning = true
            };
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            layoutBody.Children.Add(activityIndicator, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            layoutContent.Children.Add(layoutBody);

            frameContent.Content = layoutContent;
            Content = frameContent;
        }

        private static T GetStaticResource<T>(string key)
        {
            // The ResourceDictionary indexer throws for a missing key, so every key read in this
            // page must be defined at application level.
            var value = Application.Current.Resources[key];
            // OnPlatform<T> converts implicitly to the current platform's value; any other value
            // is cast directly and throws if the key holds another type.
            return value is OnPlatform<T> onPlatform ? onPlatform : (T)value;
        }

        private static Binding CreateNotBusyBinding()
        {
            // Builds a new Binding on each call, so each control gets its own instance, all
            // reading IsBusy through the "not" converter.
            return new Binding("IsBusy", converter: GetStaticResource<IValueConverter>("not"));
        }

        private static Button CreateToolbarButton(string textPath, string commandPath, LayoutOptions horizontalOptions)
        {
            var button = new Button
            {
                HorizontalOptions = horizontalOptions,
                VerticalOptions = LayoutOptions.Center,
                Style = GetStaticResource<Style>("StyleButtonToolbar")
            };
            // Paths like "Resources[Key]" use indexer syntax to read a localized string from the
            // binding context.
            button.SetBinding(Button.TextProperty, textPath);
            // While IsBusy is true, neither Cancel nor Generate can be pressed.
            button.SetBinding(VisualElement.IsEnabledProperty, CreateNotBusyBinding());
            button.SetBinding(Button.CommandProperty, commandPath);
            // The effect comes from the project's Effects namespace and is shared with the
            // tappable labels below.
            button.Effects.Add(new TransparentSelectableEffect());
            return button;
        }

        private static Seldenor.CheckBox.Core.CheckBox CreateCheckBox(string isToggledPath)
        {
            var checkBox = new Seldenor.CheckBox.Core.CheckBox
            {
                Style = GetStaticResource<Style>("StyleCheckBox")
            };
            // The tick only mirrors the bound flag; the label next to it changes the flag by
            // running a view-model command.
            checkBox.SetBinding(Seldenor.CheckBox.Core.CheckBox.IsToggledProperty, isToggledPath);
            // Like the toolbar buttons, the check box is locked while busy, each through its own
            // binding instance.
            checkBox.SetBinding(VisualElement.IsEnabledProperty, CreateNotBusyBinding());
            return checkBox;
        }

        private static Label CreateCheckLabel(string textPath, string commandPath)
        {
            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center
            };
            label.SetBinding(Label.TextProperty, textPath);
            // This sets a fixed ripple colour; whether the ripple is active is bound separately on
            // the next line.
            label.SetValue(SelectableEffect.ColorProperty, GetStaticResource<Color>("colorRipple"));
            // The ripple is clickable only while not busy, but the tap recognizer below is
            // attached either way.
            label.SetBinding(SelectableEffect.IsClickableProperty, CreateNotBusyBinding());
            label.Effects.Add(new TransparentSelectableEffect());

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping runs the bound command, for example CheckDisplayDetailsCommand on the
            // details row, rather than toggling the check box directly.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tapGestureRecognizer);
            return label;
        }

        private static NullableDatePicker CreateDatePicker(string datePath, string titlePath)
        {
            var datePicker = new NullableDatePicker();
            datePicker.SetValue(ExtendedDatePicker.HorizontalTextAlignmentProperty, TextAlignment.Start);
            // The bound date is read as a nullable value, so the picker can show no date at all.
            datePicker.SetBinding(NullableDatePicker.NullableDateProperty, datePath);
            // The title path uses the same Resources[Key] indexer form as the toolbar buttons,
            // giving each picker its localized caption.
            datePicker.SetBinding(NullableDatePicker.NullableTitleProperty, titlePath);
            datePicker.SetValue(ExtendedDatePicker.HasUnderlineProperty, true);
            datePicker.SetValue(NullableDatePicker.AutoInputCurrentDateProperty, true);
            // Pickers follow IsPeriodPickerEnabled, not IsBusy; the whole grid is hidden while
            // busy anyway.
            datePicker.SetBinding(VisualElement.IsEnabledProperty, "IsPeriodPickerEnabled");
            return datePicker;
        }

        private static Label CreateClearLabel(string commandPath, IValueConverter enabledToColor)
        {
            // The icon is a single glyph drawn with the font named by the fontAwesome5 resource.
            var label = new Label
            {
                Text = "\uF00D",
                FontFamily = GetStaticResource<string>("fontAwesome5"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The clear icon's colour and clickability track the pickers' enabled state, so the
            // icon is colorMenuHeader when the pickers are disabled and colorBackground when they
            // are enabled.
            label.SetBinding(Label.TextColorProperty, new Binding("IsPeriodPickerEnabled", converter: enabledToColor));
            label.SetValue(SelectableEffect.ColorProperty, GetStaticResource<Color>("colorRipple"));
            // The tap target is enabled and disabled together with the pickers, matching the
            // colour binding above.
            label.SetBinding(SelectableEffect.IsClickableProperty, "IsPeriodPickerEnabled");
            label.Effects.Add(new TransparentSelectableEffect());

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Each row clears its own date: CleanFromCommand for the from picker, CleanTillCommand
            // for the till picker.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tapGestureRecognizer);
            return label;
        }
    }
}
