/*
 * Enumerates three measurement data creator modes with explicit values 0 to 2.
 */
namespace BrineVio.Core.Models.Projects.MeasurementData
{
    public enum MeasurementDataCreatorMode
    {
        Default = 0,

        M2 = 1,

        M3 = 2,
    }
}
