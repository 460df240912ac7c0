/*
 * Declares the user, KdNr and domain values that scope an Azure sync filter.
 */
namespace BrineVio.Core.Models.Azure.Filters
{
    public interface IAzureSyncFilterable
    {
        string MySeldenorUser { get; }

        string KdNr { get; }

        string Domain { get; }
    }
}
