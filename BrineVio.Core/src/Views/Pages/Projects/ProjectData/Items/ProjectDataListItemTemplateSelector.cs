/*
 * Picks the row template for the project data list: items of type
 * ProjectDataGliederungListItemViewModel get GliederunItem, and every other item, including null,
 * falls back to DefaultItem.
 */
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Items
{
    public class ProjectDataListItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultItem { get; set; }

        public DataTemplate GliederunItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ProjectDataGliederungListItemViewModel)
            {
                return GliederunItem;
            }

            return DefaultItem;
        }
    }
}
