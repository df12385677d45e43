using System;
using Framework.Commun.Web.Communication.Outil;

namespace Framework.WebApi.Web.Communication.Annuaire
{
    /// <summary>
    /// Une entrée de l'annuaire des services.
    /// </summary>
    public class EntreeService
    {
        public string NomService { get; set; }

        public Uri URI { get; set; }

        public OrigineServiceEnum Origine { get; set; }

        public TypeTransportEnum TypeTransport { get; set; }

        public TechnologieServiceEnum Technologie { get; set; }

        /// <summary>
        /// Outil qui sert cette entrée à la place de ceux de l'appelant (serveur de test), ou null.
        /// </summary>
        public IHttpApiOutil HttpApiOutilSpecifique { get; set; }
    }
}
