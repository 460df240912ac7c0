/*
 * Supports a form for creating new measurement records, with subclasses supplying the text,
 * quantity and formula entry controls. The protected handlers send completion and focus events to
 * the bound MeasurementDataCreatorViewModel. Pressing create or completing the quantity runs the
 * view model's create command, and focus changes keep its direct-edit flag up to date. In
 * Simplified editor mode, formula edits wait out a 750 ms delay kept in one shared cancellation
 * token source. The formula is then either passed to the view model or completed automatically,
 * depending on the creator mode. Changing the editor mode moves focus to that mode's default
 * field.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;
using System.Linq;

using BrineVio.Core.Models.Projects.MeasurementData;
using BrineVio.Core.ViewModels.Projects.MeasurementData;

using Seldenor.FormsKit;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public abstract class CreatorViewBase : ContentView, ICreatorView
    {
        #region Properties
        /// <summary>
        /// The property is two-way bindable, and each change of value queues a focus move through
        /// Handle_EditorModeChanged.
        /// </summary>
        public static readonly BindableProperty EditorModeProperty =
        BindableProperty.Create(
            propertyName: nameof(EditorMode),
            returnType: typeof(MeasurementDataEditorMode),
            declaringType: typeof(CreatorViewBase),
            defaultValue: MeasurementDataEditorMode.Default,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: Handle_EditorModeChanged
        );

        public MeasurementDataEditorMode EditorMode
        {
            set { SetValue(EditorModeProperty, value); }
            get { return (MeasurementDataEditorMode)GetValue(EditorModeProperty); }
        }
        #endregion Properties

        /// <summary>
        /// Assumes the BindingContext is a MeasurementDataCreatorViewModel; the cast fails for any
        /// other type.
        /// </summary>
        public MeasurementDataCreatorViewModel ViewModel { get => (MeasurementDataCreatorViewModel)BindingContext; }
        /// <summary>
        /// True while any one of the three entries holds focus.
        /// </summary>
        public bool IsEntriesFocused { get => EntryNewText.IsFocused || EntryNewQuantity.IsFocused || EntryNewFormula.IsFocused; }

        #region Methods
        /// <summary>
        /// The quantity entry is unfocused before the command runs, and the command runs only when
        /// CanExecute allows it.
        /// </summary>
        public void TrySave()
        {
            EntryNewQuantity.ForceUnfocus();

            if (ViewModel.CreateNewCommand.CanExecute(null))
                ViewModel.CreateNewCommand.Execute(null);
        }

        public void FocusQuantintyField() 
            => EntryNewQuantity.Focus();

        public void FocusNewTextField() 
            => EntryNewText.Focus();

        public void FocusFormulaField() 
            => EntryNewFormula.Focus();

        /// <summary>
        /// Default mode focuses quantity and Simplified focuses formula; any other mode leaves
        /// focus where it is.
        /// </summary>
        public void FocusDefaultField()
        {
            switch (EditorMode)
            {
                case MeasurementDataEditorMode.Default:
                    FocusQuantintyField();
                    break;
                case MeasurementDataEditorMode.Simplified:
                    FocusFormulaField();
                    break;
            }
        }

        protected abstract ExtendedEntry EntryNewText { get; }
        protected abstract ExtendedEntry EntryNewQuantity { get; }
        protected abstract ExtendedEntry EntryNewFormula { get; }
        #endregion Methods

        #region Private Fields
        /// <summary>
        /// Holds the pending 750 ms delay, so only the last formula change within that window
        /// reaches the wizard.
        /// </summary>
        private CancellationTokenSource _formulaWizardTokenSource;
        #endregion Private Fields

        #region Protected Methods
        #region Handlers
        protected void Handle_CreateNewClicked(object sender, EventArgs e) => TrySave();

        protected void Handle_TextCompleted(object sender, EventArgs e)
        {
            switch (EditorMode)
            {
                case MeasurementDataEditorMode.Default:
                    FocusQuantintyField();
                    break;
                case MeasurementDataEditorMode.Simplified:
                    FocusFormulaField();
                    break;
            }
        }

        protected void Handle_QuantityCompleted(object sender, EventArgs e) => TrySave();

        /// <summary>
        /// Both focus handlers read all three entries rather than the event, so moving from one
        /// entry to another keeps the flag true.
        /// </summary>
        protected void Handle_EntryFocused(object sender, FocusEventArgs e)
            => ViewModel.IsInDirectEditMode = IsEntriesFocused;

        protected void Handle_EntryUnfocused(object sender, FocusEventArgs e)
            => ViewModel.IsInDirectEditMode = IsEntriesFocused;

        protected void Handle_FormulaChanged(object sender, TextChangedEventArgs e)
        {
            if (EditorMode != MeasurementDataEditorMode.Simplified)
                return;

            var entryNewFormula = (Entry)sender;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Cancelling the earlier delay makes its await throw TaskCanceledException, which
                // the catch below swallows.
                if (_formulaWizardTokenSource != null && !_formulaWizardTokenSource.IsCancellationRequested)
                    _formulaWizardTokenSource.Cancel();
                _formulaWizardTokenSource = new CancellationTokenSource();

                try
                {
                    await Task.Delay(750, _formulaWizardTokenSource.Token);
                    // M2 expects one '*' and M3 expects two; any other creator mode uses the plain
                    // entry wizard.
                    switch (ViewModel.Mode)
                    {
                        case MeasurementDataCreatorMode.M2:
                            AddMultiplyMultiplierWizard(1);
                            break;
                        case MeasurementDataCreatorMode.M3:
                            AddMultiplyMultiplierWizard(2);
                            break;
                        case MeasurementDataCreatorMode.Default:
                        default:
                            AddMultiplyEntryWizard();
                            break;
                    }
                }
                catch (TaskCanceledException) { }
            });

            #region Wizard Methods
            // With empty text or AutomaticNewRecord off, the formula is only handed to the view
            // model; otherwise it is completed, which may create the record.
            void AddMultiplyEntryWizard()
            {
                if (string.IsNullOrEmpty(e.NewTextValue) || !ViewModel.AutomaticNewRecord)
                {
                    ViewModel.TrySetNewFormula(entryNewFormula.Text);
                    return;
                }

                Handle_FormulaCompleted(sender, EventArgs.Empty);
            }

            // Example for M2: "3*4" has no trailing '*' and one '*', so it completes. "3" has
            // none, so a '*' is appended and the method returns. The later "3*" ends with '*', so
            // it is passed on as the formula.
            void AddMultiplyMultiplierWizard(int totalNumberOfMultipliers)
            {
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    if (!(e.NewTextValue.EndsWith("*")))
                        if (e.NewTextValue.Count(next => next == '*') == totalNumberOfMultipliers)
                        {
                            Handle_FormulaCompleted(sender, EventArgs.Empty);
                            return;
                        }

                    if (OnlyContainsNumber())
                        return;
                }

                ViewModel.TrySetNewFormula(entryNewFormula.Text);
            }

            // Example: old "3*" and new "3" means the user deleted the '*', so it is not re-added
            // and "3" goes to the view model.
            bool OnlyContainsNumber()
            {
                if (!e.NewTextValue.EndsWith("*"))
                {
                    if (e.OldTextValue == null || !e.OldTextValue.EndsWith("*"))
                    {
                        // This write raises another TextChanged event and starts a new delay
                        // cycle.
                        Device.BeginInvokeOnMainThread(() => entryNewFormula.Text += "*");
                        return true;
                    }
                }
                return false;
            }
            #endregion Wizard Methods
        }

        /// <summary>
        /// Acts only in Simplified mode, and creates only when the view model accepts the formula;
        /// unlike TrySave, it does not check CanExecute.
        /// </summary>
        protected void Handle_FormulaCompleted(object sender, EventArgs e)
        {
            var entryNewFormula = (ExtendedEntry)sender;

            if (EditorMode != MeasurementDataEditorMode.Simplified)
                return;

            if (!ViewModel.TrySetNewFormula(entryNewFormula.Text))
                return;

            entryNewFormula.ForceUnfocus();
            ViewModel.CreateNewCommand.Execute(null);
        }
        #endregion Handlers

        protected static void Handle_EditorModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (CreatorViewBase)bindable;

            // The focus move is queued on the main thread rather than run inside the
            // property-change callback.
            Device.BeginInvokeOnMainThread(() => self.FocusDefaultField());
        }

        #endregion Protected Methods
    }
}
