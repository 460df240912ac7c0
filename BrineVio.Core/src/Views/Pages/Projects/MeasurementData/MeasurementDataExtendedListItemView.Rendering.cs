namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    using System;
    using System.Threading.Tasks;
    using BrineVio.Core.Models.Projects.MeasurementData;
    using BrineVio.Core.ViewModels.Projects.MeasurementData;
    using Xamarin.Forms;

    public partial class MeasurementDataExtendedListItemView : Grid
    {
        public MeasurementDataEditorMode EditorMode
        {
            get { return (MeasurementDataEditorMode)GetValue(EditorModeProperty); }
            set { SetValue(EditorModeProperty, value); }
        }

        MeasurementDataListItemViewModel ViewModel => (MeasurementDataListItemViewModel)BindingContext;

        /// <summary>
        /// Direct edit mode stays true while any one of these four fields has focus.
        /// </summary>
        bool IsEntriesFocused => entryText.IsFocused || entryQuantity.IsFocused || datePickerDate.IsFocused || entryFormula.IsFocused;

        public MeasurementDataExtendedListItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// In any other editor mode, completing the text moves focus nowhere.
        /// </summary>
        void Handle_TextCompleted(object sender, EventArgs e)
        {
            // Maneja el evento cuando se termina de escribir en la entrada de texto
            switch (EditorMode)
            {
                case MeasurementDataEditorMode.Default:
                    // Establece el foco en la entrada de cantidad
                    entryQuantity.Focus();
                    break;
                case MeasurementDataEditorMode.Simplified:
                    // Establece el foco en la entrada de fórmula
                    entryFormula.Focus();
                    break;
            }
        }

        void Handle_QuantityCompleted(object sender, EventArgs e)
        {
            // Maneja el evento cuando se termina de escribir en la entrada de cantidad
            // Fuerza la salida del campo de entrada de cantidad
            entryQuantity.ForceUnfocus();
        }

        /// <summary>
        /// The result is ignored here because partial input while typing may not parse yet.
        /// </summary>
        void Handle_FormulaChanged(object sender, TextChangedEventArgs e)
        {
            // Maneja el evento cuando se cambia el texto en la entrada de fórmula
            // Intenta establecer la fórmula en el modelo de vista asociado
            ViewModel.TrySetFormula(entryFormula.Text);
        }

        /// <summary>
        /// An invalid formula keeps focus so it can be corrected.
        /// </summary>
        void Handle_FormulaCompleted(object sender, EventArgs e)
        {
            // Maneja el evento cuando se termina de escribir en la entrada de fórmula
            if (ViewModel.TrySetFormula(entryFormula.Text))
            {
                // Si se pudo establecer la fórmula correctamente, fuerza la salida del campo de entrada de fórmula
                entryFormula.ForceUnfocus();
            }
        }

        /// <summary>
        /// The view model is captured here so the delayed scroll targets the row that took focus,
        /// even if BindingContext changes before it runs. This assumes the row sits in a ViewCell
        /// inside a ListView; any other parent throws InvalidCastException. The scroll waits
        /// AnimationDuration seconds (0.25 gives 250 ms) so it runs after the keyboard has resized
        /// the list.
        /// </summary>
        void Handle_EntryFocused(object sender, FocusEventArgs e)
        {
            // Maneja el evento cuando una entrada recibe el foco
            MeasurementDataListItemViewModel viewModel = ViewModel;
            viewModel.IsInDirectEditMode = IsEntriesFocused;

            // Obtiene la referencia a la ListView contenedora
            ListView listView = (ListView)((ViewCell)Parent).Parent;
            // Programa una acción para ejecutar en el hilo principal
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Espera un tiempo basado en la duración de la animación del adaptador de teclado
                await Task.Delay(TimeSpan.FromSeconds(viewModel.KeyboardAdapter.AnimationDuration));
                // Desplaza la ListView hasta este elemento
                listView.ScrollTo(viewModel, ScrollToPosition.MakeVisible, true);
            });
        }

        void Handle_EntryUnfocused(object sender, FocusEventArgs e)
        {
            // Maneja el evento cuando una entrada pierde el foco
            // Actualiza el estado de edición directa del modelo de vista
            ViewModel.IsInDirectEditMode = IsEntriesFocused;
        }
    }
}
