/*
 * Gathers the current user's name, role and tenant values and the current context's dossier,
 * mission, project and client-record ids into a dictionary with VALVIDEX_ keys, which
 * DefaultTelemetryInitializer copies onto telemetry. An entry is added only when its value is
 * present, so a missing user or context simply drops those keys. Ids are converted to strings
 * here, while user values stay objects for the caller to stringify.
 */
using System.Collections.Generic;
using System.Globalization;
using Framework.Session;
using Microsoft.ApplicationInsights;

namespace Valvidex.Framework.Commun.Monitoring
{
    public static class TelemetryClientStateHelper
    {
        public static IDictionary<string, object> GetState(IValvidexSessionAccessor valvidexSessionAccessor)
        {
            if (valvidexSessionAccessor == null)
            {
                // A null accessor gives an empty dictionary, so the initializer adds nothing.
                return new Dictionary<string, object>();
            }

            var telemetryState = new Dictionary<string, object>();

            if (valvidexSessionAccessor.UtilisateurCourant?.Name != null)
            {
                telemetryState.Add("VALVIDEX_UserName", valvidexSessionAccessor.UtilisateurCourant?.Name);
            }

            if (valvidexSessionAccessor.UtilisateurCourant?.Role != null)
            {
                telemetryState.Add("VALVIDEX_UserRole", valvidexSessionAccessor.UtilisateurCourant?.Role);
            }

            if (valvidexSessionAccessor.UtilisateurCourant?.IdTenant != null)
            {
                telemetryState.Add("VALVIDEX_UserIdTenant", valvidexSessionAccessor.UtilisateurCourant?.IdTenant);
            }

            if (valvidexSessionAccessor.UtilisateurCourant?.GuidTenant != null)
            {
                telemetryState.Add("VALVIDEX_UserGuidTenant", valvidexSessionAccessor.UtilisateurCourant?.GuidTenant);

            }
            // An id is reported only when the context holds one.
            if (valvidexSessionAccessor.ContexteCourant?.DossierId != null)
            {
                // GetValueOrDefault cannot fall back to zero after the null check, and the
                // invariant culture keeps 1234 as "1234" on any server locale.
                telemetryState.Add("VALVIDEX_DossierId", valvidexSessionAccessor.ContexteCourant?.DossierId.GetValueOrDefault().ToString(CultureInfo.InvariantCulture));
            }
            if (valvidexSessionAccessor.ContexteCourant?.MissionId != null)
            {
                telemetryState.Add("VALVIDEX_MissionId", valvidexSessionAccessor.ContexteCourant?.MissionId.GetValueOrDefault().ToString(CultureInfo.InvariantCulture));
            }
            if (valvidexSessionAccessor.ContexteCourant?.ProjetId != null)
            {
                telemetryState.Add("VALVIDEX_ProjetId", valvidexSessionAccessor.ContexteCourant?.ProjetId.GetValueOrDefault().ToString(CultureInfo.InvariantCulture));
            }
            if (valvidexSessionAccessor.ContexteCourant?.FicheClientId != null)
            {
                telemetryState.Add("VALVIDEX_FicheClientId", valvidexSessionAccessor.ContexteCourant?.FicheClientId.GetValueOrDefault().ToString(CultureInfo.InvariantCulture));
            }

            return telemetryState;
        }
    }
}
