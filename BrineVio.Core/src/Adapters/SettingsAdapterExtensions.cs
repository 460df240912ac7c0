/*
 * Builds Azure sync filters from the stored user id, SeldenorAdrNr and domain: a general filter
 * from settings alone, or one also scoped to a project data id and number.
 */
using BrineVio.Core.Models.Azure.Filters;

namespace BrineVio.Core.Adapters
{
    public static class SettingsAdapterExtensions
    {
        public static IAzureSyncFilterable GetAzureSyncFilter(this ISettingsAdapter settings)
        {
            return new GeneralAzureSyncFilter(settings.UserId, settings.SeldenorAdrNr, settings.SeldenorDomain);
        }

        public static IAzureSyncFilterable GetAzureSyncFilter(this ISettingsAdapter settings, string projectDataId, string projectDataNr)
        {
            return new AusmassAzureSyncFilter(mySeldenorUser: settings.UserId, kdNr: settings.SeldenorAdrNr, domain: settings.SeldenorDomain, projectDataId: projectDataId, projectDataNr: projectDataNr);
        }
    }
}
