/*
 * In-memory, process-wide directory of services, reached through the single Instance. Entries are
 * keyed by name, compared case-insensitively, together with transport. Registering again for the
 * same name and transport replaces the earlier entry. InitialiseServices feeds it from the
 * Annuaire configuration section. Every read and change takes a lock on the entry list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Commun.Web.Communication.Outil;
using Microsoft.Extensions.Configuration;

namespace Framework.WebApi.Web.Communication.Annuaire
{
    /// <summary>
    /// Annuaire des services du processus, en mémoire. Un service a au plus une entrée par transport ;
    /// les noms sont comparés sans tenir compte de la casse.
    /// </summary>
    public class CacheAnnuaireService : IAnnuaireServices
    {
        /// <summary>
        /// Section de configuration lue par InitialiseServices : liste de { NomService, Uri, TypeTransport }.
        /// </summary>
        public const string SectionAnnuaire = "Annuaire";

        /// <summary>
        /// Only instance, since the constructor is private.
        /// </summary>
        public static CacheAnnuaireService Instance { get; } = new CacheAnnuaireService();

        /// <summary>
        /// Guarded by locking on itself in every method that reads or changes it.
        /// </summary>
        private readonly List<EntreeService> entrees = new List<EntreeService>();

        private CacheAnnuaireService()
        {
        }

        /// <summary>
        /// Inscrit (ou remplace) les services déclarés dans la section Annuaire de la configuration.
        /// </summary>
        public void InitialiseServices(IConfiguration configuration)
        {
            // Each child registers with VALVIDEX origin, REST technology and no specific tool.
            // TypeTransport defaults to Tcp when absent, and a relative Uri such as "Dossiers"
            // stays relative.
            foreach (var service in configuration.GetSection(SectionAnnuaire).GetChildren())
            {
                InscrireService(service["NomService"],
                                new Uri(service["Uri"], UriKind.RelativeOrAbsolute),
                                OrigineServiceEnum.VALVIDEX,
                                service.GetValue("TypeTransport", TypeTransportEnum.Tcp),
                                TechnologieServiceEnum.REST,
                                null);
            }
        }

        public void InscrireService(string nomService, Uri uri, OrigineServiceEnum origine, TypeTransportEnum typeTransport, TechnologieServiceEnum technologie, IHttpApiOutil httpApiOutilSpecifique)
        {
            lock (entrees)
            {
                // Removal and addition happen under the same lock. Registering "dossiers"/Tcp
                // replaces "Dossiers"/Tcp, and the name is stored as last given.
                entrees.RemoveAll(e => EstLeService(e, nomService) && e.TypeTransport == typeTransport);
                entrees.Add(new EntreeService
                {
                    NomService = nomService,
                    URI = uri,
                    Origine = origine,
                    TypeTransport = typeTransport,
                    Technologie = technologie,
                    HttpApiOutilSpecifique = httpApiOutilSpecifique
                });
            }
        }

        public void DesinscrireService(string nomService, Uri uri, TypeTransportEnum typeTransport)
        {
            lock (entrees)
            {
                // The URI must match too; an entry with a different URI is left in place.
                entrees.RemoveAll(e => EstLeService(e, nomService) && e.TypeTransport == typeTransport && e.URI == uri);
            }
        }

        public bool Contains(string nomService, TypeTransportEnum typeTransport) => Obtient(nomService, typeTransport) != null;

        public EntreeService Obtient(string nomService)
        {
            lock (entrees)
            {
                // Entries come back in list order. A replaced entry moves to the end, so the
                // oldest surviving registration is returned first.
                return entrees.FirstOrDefault(e => EstLeService(e, nomService));
            }
        }

        public EntreeService Obtient(string nomService, TypeTransportEnum typeTransport)
        {
            lock (entrees)
            {
                return entrees.FirstOrDefault(e => EstLeService(e, nomService) && e.TypeTransport == typeTransport);
            }
        }

        /// <summary>
        /// Two null names count as equal.
        /// </summary>
        private static bool EstLeService(EntreeService entree, string nomService) => string.Equals(entree.NomService, nomService, StringComparison.OrdinalIgnoreCase);
    }
}
