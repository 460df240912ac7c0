/*
 * Popup page for the speech-to-text view model that rebuilds an error label whenever the model's
 * Error property changes. It also resizes a square content frame from the window width each time
 * the page is given a size.
 */
using Rg.Plugins.Popup.Pages;
using BrineVio.Core.ViewModels.Speech;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Speech
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeechToTextPage : MvxPopupPage<SpeechToTextViewModel>
    {
        public SpeechToTextPage()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Subscribed here instead of in the constructor because the view model is only
            // assigned once it is set.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored.
            if (e.PropertyName == nameof(ViewModel.Error))
            {
                // Builds three spans: a large icon glyph from the fontAwesome5 resource font, a
                // line break, then the Error text, each coloured from application resources.
                FormattedString formattedString = new FormattedString();
                formattedString.Spans.Add(new Span
                {
                    FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
                    FontSize = 56,
                    ForegroundColor = (Color)Application.Current.Resources["colorError"],
                    Text = "\uf057",
                });
                formattedString.Spans.Add(new Span
                {
                    Text = Environment.NewLine,
                });
                formattedString.Spans.Add(new Span
                {
                    Text = this.ViewModel.Error,
                    ForegroundColor = (Color)Application.Current.Resources["colorBackgroundFont"],
                });
                this.labelError.FormattedText = formattedString;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Non-positive sizes, which layout can report before real measurement, leave the frame
            // unchanged.
            if (width > 0 && height > 0)
            {
                // The frame stays square: width 600 gives 300, while width 400 gives 400 × 0.6 =
                // 240.
                if (width > 450)
                {
                    this.frameContent.WidthRequest = this.frameContent.HeightRequest = 300;
                }
                else
                {
                    this.frameContent.WidthRequest = this.frameContent.HeightRequest = width * 0.6;
                }
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
