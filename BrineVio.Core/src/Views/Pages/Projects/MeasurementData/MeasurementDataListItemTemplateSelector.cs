/*
 * Picks a list row's template from the item view model's IsEditable flag, returning one of two
 * externally assigned templates.
 */
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public class MeasurementDataListItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EditableDataTemplate { get; set; }

        public DataTemplate ReadOnlyDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is MeasurementDataListItemViewModel measurementDataListItemViewModel)
            {
                // An item with IsEditable true gets EditableDataTemplate; an unset template
                // property yields null.
                return measurementDataListItemViewModel.IsEditable ? EditableDataTemplate : ReadOnlyDataTemplate;
            }
            // Null items and items of any other type get no template.
            return null;
        }
    }
}
