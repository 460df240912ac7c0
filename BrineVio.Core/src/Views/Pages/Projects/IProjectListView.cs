/*
 * Exposes a Xamarin.Forms ListView and an item-selected event.
 */
using System;

using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects
{
    public interface IProjectListView
    {
        event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        ListView ListView { get; }
    }
}
