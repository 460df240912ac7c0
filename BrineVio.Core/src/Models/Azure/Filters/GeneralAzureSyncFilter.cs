/*
 * Holds the MySeldenorUser, KdNr and Domain values that every query built by the filter factory
 * matches on.
 */
namespace BrineVio.Core.Models.Azure.Filters
{
    public class GeneralAzureSyncFilter : IAzureSyncFilterable
    {
        public string MySeldenorUser { get; }

        public string KdNr { get; }

        public string Domain { get; }

        public GeneralAzureSyncFilter(
            string mySeldenorUser,
            string kdNr,
            string domain)
        {
            MySeldenorUser = mySeldenorUser;
            KdNr = kdNr;
            Domain = domain;
        }
    }
}
