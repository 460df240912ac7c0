/*
 * Enumerates editor modes; SettingsAdapter stores the chosen mode as its int value.
 */
namespace BrineVio.Core.Models.Projects.MeasurementData
{
    public enum MeasurementDataEditorMode
    {
        Default = 0,

        Simplified = 1
    }
}
