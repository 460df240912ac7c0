/*
 * Moves focus to the default field the first time the quantity entry becomes enabled, and hands
 * the XAML-defined entries to the base view.
 */
using Seldenor.FormsKit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public partial class MeasurementDataSimpleCreatorView : CreatorViewBase
    {
        public MeasurementDataSimpleCreatorView()
        {
            InitializeComponent();

            _entryGotFocusAlready = false;
            entryNewQuantity.PropertyChanged += (sender, e) =>
            {
                if (!_entryGotFocusAlready && e.PropertyName == InputView.IsEnabledProperty.PropertyName)
                    if (entryNewQuantity.IsEnabled)
                    {
                        // Set before focusing so that later enable toggles never move focus again.
                        _entryGotFocusAlready = true;
                        // Queued on the main thread so focusing runs after the current
                        // property-change notification finishes.
                        Device.BeginInvokeOnMainThread(() => { FocusDefaultField(); });
                    }
            };
        }

        /// <summary>
        /// These overrides give the base class access to the named XAML entries.
        /// </summary>
        protected override ExtendedEntry EntryNewText => entryNewText;
        protected override ExtendedEntry EntryNewQuantity => entryNewQuantity;
        protected override ExtendedEntry EntryNewFormula => entryNewFormula;

        private bool _entryGotFocusAlready;
    }
}
