/*
 * A list-item grid that edits one measurement entry in place. Completing the text moves focus to
 * the quantity or formula entry, depending on EditorMode. Formula edits go to the view model, and
 * focus changes set direct edit mode and scroll the row into view. BindingContext must be the
 * list-item view model, and the grid must sit in a ViewCell inside a ListView.
 */
using System;

using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public partial class MeasurementDataSimpleListItemView : Grid
    {
        /// <summary>
        /// Defaults to Simplified, so completing the text jumps to the formula entry unless the
        /// mode is set to Default.
        /// </summary>
        public static readonly BindableProperty EditorModeProperty = BindableProperty.Create(
            nameof(EditorMode),
            typeof(Models.Projects.MeasurementData.MeasurementDataEditorMode),
            typeof(MeasurementDataSimpleListItemView),
            Models.Projects.MeasurementData.MeasurementDataEditorMode.Simplified);
        public Models.Projects.MeasurementData.MeasurementDataEditorMode EditorMode
        {
            get => (Models.Projects.MeasurementData.MeasurementDataEditorMode)GetValue(EditorModeProperty);
            set => SetValue(EditorModeProperty, value);
        }

        private ViewModels.Projects.MeasurementData.MeasurementDataListItemViewModel ViewModel =>
            (ViewModels.Projects.MeasurementData.MeasurementDataListItemViewModel)BindingContext;
        /// <summary>
        /// True while any of the four editors has focus. The focus handlers copy this into
        /// IsInDirectEditMode.
        /// </summary>
        private bool IsEntriesFocused => entryText.IsFocused || entryQuantity.IsFocused || datePickerDate.IsFocused || entryFormula.IsFocused;

        public MeasurementDataSimpleListItemView()
        {
            InitializeComponent();
        }

        private void Handle_TextCompleted(object sender, EventArgs e)
        {
            switch (EditorMode)
            {
                case Models.Projects.MeasurementData.MeasurementDataEditorMode.Default:
                    entryQuantity.Focus();
                    break;
                case Models.Projects.MeasurementData.MeasurementDataEditorMode.Simplified:
                    entryFormula.Focus();
                    break;
            }
        }

		private void Handle_QuantityCompleted(object sender, EventArgs e)
		{
            entryQuantity.ForceUnfocus();
		}

		private void Handle_FormulaChanged(object sender, TextChangedEventArgs e)
		{
            ViewModel.TrySetFormula(entryFormula.Text);
		}

        /// <summary>
        /// Focus stays in the formula entry while TrySetFormula reports failure, so the user can
        /// correct the input.
        /// </summary>
        private void Handle_FormulaCompleted(object sender, EventArgs e)
        {
            if (ViewModel.TrySetFormula(entryFormula.Text))
            {
                entryFormula.ForceUnfocus();
            }
        }

        private void Handle_EntryFocused(object sender, FocusEventArgs e)
        {
            var viewModel = ViewModel;
            viewModel.IsInDirectEditMode = IsEntriesFocused;

            // Captured before the delay so the later scroll does not depend on Parent at that
            // time. The casts throw if the hosting structure differs.
            var listView = (ListView)((ViewCell)Parent).Parent;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Waits the keyboard animation duration, in seconds, so the scroll runs against
                // the layout with the keyboard shown.
                await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(viewModel.KeyboardAdapter.AnimationDuration));

                listView.ScrollTo(viewModel, ScrollToPosition.MakeVisible, true);
            });
        }

        private void Handle_EntryUnfocused(object sender, FocusEventArgs e)
        {
            ViewModel.IsInDirectEditMode = IsEntriesFocused;
        }
    }
}
