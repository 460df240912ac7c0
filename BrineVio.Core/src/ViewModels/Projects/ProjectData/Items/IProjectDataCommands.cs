/*
 * Groups two commands for project data: edit on tap and add new.
 */
using System.Windows.Input;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Items
{
    public interface IProjectDataCommands
    {
        ICommand EditTapCommand { get; }

        ICommand AddNewCommand { get; }
    }
}
