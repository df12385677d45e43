using System;
using Framework.Commun.Web.Communication.Outil;

namespace Framework.WebApi.Web.Communication.Annuaire
{
    /// <summary>
    /// Annuaire des services : nom de service vers adresse et transport.
    /// </summary>
    public interface IAnnuaireServices
    {
        /// <summary>
        /// Première entrée du service, quel que soit son transport ; null si le service est inconnu.
        /// </summary>
        EntreeService Obtient(string nomService);

        /// <summary>
        /// Entrée du service pour ce transport ; null s'il n'y en a pas.
        /// </summary>
        EntreeService Obtient(string nomService, TypeTransportEnum typeTransport);

        void InscrireService(string nomService, Uri uri, OrigineServiceEnum origine, TypeTransportEnum typeTransport, TechnologieServiceEnum technologie, IHttpApiOutil httpApiOutilSpecifique);
    }
}
