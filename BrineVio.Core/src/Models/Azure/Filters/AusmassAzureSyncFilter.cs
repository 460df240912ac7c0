/*
 * Adds a project-data id and number to the general filter; given this type, the factory narrows
 * measurement and picture queries to that single project-data entry.
 */
namespace BrineVio.Core.Models.Azure.Filters
{
    public class AusmassAzureSyncFilter : GeneralAzureSyncFilter
    {
        public string ProjectDataNr { get; }

        public string ProjectDataId { get; }

        public AusmassAzureSyncFilter(
            string mySeldenorUser,
            string kdNr,
            string domain,
            string projectDataId,
            string projectDataNr)
            : base(mySeldenorUser, kdNr, domain)
        {
            ProjectDataId = projectDataId;
            ProjectDataNr = projectDataNr;
        }
    }
}
