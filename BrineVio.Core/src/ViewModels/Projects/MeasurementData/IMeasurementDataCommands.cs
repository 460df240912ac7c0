/*
 * Groups six commands for measurement data: delete, formula edit, change notification, Azure sync,
 * mark-as-synced and speech recording.
 */
using System.Windows.Input;

namespace BrineVio.Core.ViewModels.Projects.MeasurementData
{
    public interface IMeasurementDataCommands
    {
        ICommand DeleteCommand { get; }

        ICommand EditFormulaCommand { get; }

        ICommand ItemChangedNotifierCommand { get; }

        ICommand AzureSyncCommand { get; }

        ICommand MarkAsSyncedCommand { get; }

        ICommand RecordSpeechCommand { get; }
    }
}
