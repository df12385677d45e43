using Framework.Commun;
using Framework.Commun.Web.Communication.Outil;
using Framework.WebApi.Web.Communication.Annuaire;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Framework.WebApi.Web.Communication.Outil
{
    /// <summary>
    /// Classe pour les communication en passant par l'Ann devant
    /// </summary>
    public class HttpValvidexApiOutil : IHttpApiOutil
    {
        private readonly bool _withTestServer;

        #region Construction
        /// <summary>
        /// Constructeur avec Annuaire
        /// </summary>
        /// <param name="annuaire"></param>
        /// <param name="httpTcpApiOutil"></param>
        /// <param name="httpMemoireApiOutil"></param>
        public HttpValvidexApiOutil(IAnnuaireServices annuaire, HttpTcpApiOutil httpTcpApiOutil, HttpMemoireApiOutil httpMemoireApiOutil) : this(annuaire, new IHttpApiOutil[] { httpTcpApiOutil, httpMemoireApiOutil })
        {
        }

        /// <summary>
        /// Constructeur avec Annuaire
        /// </summary>
        /// <param name="annuaire"></param>
        /// <param name="httpApiOutil">httpApiUnix, httpApiMemoire </param>
        /// <param name="withTestServer">spécifier si un client créé avec un testServer</param>
        public HttpValvidexApiOutil(IAnnuaireServices annuaire, IEnumerable<IHttpApiOutil> httpApiOutil, bool withTestServer = false)
        {
            _withTestServer = withTestServer;
            Annuaire = annuaire ?? throw new Exception("L'annuaire peut pas être null");
            if (!httpApiOutil.Any()) { throw new Exception("Il faut au moins passer un http service"); }
            // Null entries are grouped together under one key, so passing two null tools is
            // rejected as a duplicate even though nulls are dropped below.
            if (httpApiOutil.GroupBy(h => h?.TypeTransport).Where(g => g.Count() > 1).Any())
            { throw new Exception("Il faut passer au maximum un service de chaque type"); }
            // Nulls are dropped only after the duplicate check, so ToDictionary cannot meet a
            // repeated TypeTransport key here.
            HttpApiOutils = httpApiOutil.Where(h => h != null).ToDictionary(h => h.TypeTransport, h => h);
            // Must run after HttpApiOutils is filled, since the transport choice depends on how
            // many tools remain.
            DetermineTypeTransport();
        }

        #endregion Construction

        #region Propriétés
        /// <summary>
        /// Accesseur vers l'objet Annuaire
        /// </summary>
        private IAnnuaireServices Annuaire { get; set; }
        /// <summary>
        /// Liste de tous les HttpApiOutil utilisable
        /// </summary>
        private Dictionary<TypeTransportEnum, IHttpApiOutil> HttpApiOutils { get; set; }
        /// <summary>
        /// Type de transport à utiliser global
        /// </summary>
        public TypeTransportEnum TypeTransport { get; set; }
        /// <summary>
        /// Type de transport à utiliser si possible
        /// </summary>
        internal TypeTransportEnum PreferedTypeTransport { get; set; }
        #endregion Propriétés

        #region Méthodes publics
        /// <inheritdoc />
        /// <summary>
        /// Requete HTTP de type GET avec paramètres
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="nomService">Service sur lequel executer la requete</param>
        /// <param name="pRoute"></param>
        /// <param name="pParams"></param>
        /// <param name="pHeaders"></param>
        /// <returns></returns>
        public async Task<BundleResult<T>> Get<T>(string nomService, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders)
        {
            // The entry's URI serves as the base address; the route, parameters and headers are
            // passed through unchanged to the chosen tool.
            return await ExecuteRequete<T>(nomService, (httpApi, entreeService) => httpApi.Get<T>(entreeService.URI.ToString(), pRoute, pParams, pHeaders)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        /// <summary>
        /// Request HTTP de type GET sans paramètres
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="nomService">Service sur lequel executer la requete</param>
        /// <param name="pRoute"></param>
        /// <param name="pHeaders"></param>
        /// <returns></returns>
        public async Task<BundleResult<T>> Get<T>(string nomService, string pRoute, params HttpHeader[] pHeaders)
        {
            return await ExecuteRequete<T>(nomService, (httpApi, entreeService) => httpApi.Get<T>(entreeService.URI.ToString(), pRoute, pHeaders)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        /// <summary>
        /// Méthode POST sans retour
        /// </summary>
        /// <typeparam name="T">Type envoyé</typeparam>
        /// <param name="nomService">Service sur lequel executer la requete</param>
        /// <param name="pRoute"></param>
        /// <param name="pBody"></param>
        /// <param name="pHeaders"></param>
        /// <returns></returns>
        public async Task<BundleResult<T>> Post<T>(string nomService, string pRoute, T pBody, params HttpHeader[] pHeaders)
        {
            // The result type equals the body type here, so the response is read back as the same
            // type that was sent.
            return await ExecuteRequete<T>(nomService, (httpApi, entreeService) => httpApi.Post<T>(entreeService.URI.ToString(), pRoute, pBody, pHeaders)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        /// <summary>
        /// Méthode POST avec retour
        /// </summary>
        /// <typeparam name="TIn">Type envoyé</typeparam>
        /// <typeparam name="TOut">Type attendu</typeparam>
        /// <param name="nomService">Service sur lequel executer la requete</param>
        /// <param name="pRoute"></param>
        /// <param name="pBody"></param>
        /// <param name="pHeaders"></param>
        /// <returns></returns>
        public async Task<BundleResult<TOut>> Post<TIn, TOut>(string nomService, string pRoute, TIn pBody, params HttpHeader[] pHeaders)
        {
            return await ExecuteRequete<TOut>(nomService, (httpApi, entreeService) => httpApi.Post<TIn, TOut>(entreeService.URI.ToString(), pRoute, pBody, pHeaders)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        /// <summary>
        /// Méthode PUT sans retour
        /// </summary>
        /// <typeparam name="T">Type envoyé</typeparam>
        /// <param name="nomService">Service sur lequel executer la requete</param>
        /// <param name="pRoute"></param>
        /// <param name="pBody"></param>
        /// <param name="pHeaders"></param>
        /// <returns></returns>
        public async Task<BundleResult<T>> Put<T>(string nomService, string pRoute, T pBody, params HttpHeader[] pHeaders)
        {
            return await ExecuteRequete<T>(nomService, (httpApi, entreeService) => httpApi.Put<T>(entreeService.URI.ToString(), pRoute, pBody, pHeaders)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        /// <summary>
        /// Méthode PUT avec retour
        /// </summary>
        /// <typeparam name="TIn">Type envoyé</typeparam>
        /// <typeparam name="TOut">Type attendu</typeparam>
        /// <param name="nomService">Service sur lequel executer la requete</param>
        /// <param name="pRoute"></param>
        /// <param name="pBody"></param>
        /// <param name="pHeaders"></param>
        /// <returns></returns>
        public async Task<BundleResult<TOut>> Put<TIn, TOut>(string nomService, string pRoute, TIn pBody, params HttpHeader[] pHeaders)
        {
            return await ExecuteRequete<TOut>(nomService, (httpApi, entreeService) => httpApi.Put<TIn, TOut>(entreeService.URI.ToString(), pRoute, pBody, pHeaders)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        /// <summary>
        /// Méthode DELETE avec paramètres
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="nomService">Service sur lequel executer la requete</param>
        /// <param name="pRoute"></param>
        /// <param name="pParams"></param>
        /// <param name="pHeaders"></param>
        /// <returns></returns>
        public async Task<BundleResult<T>> Delete<T>(string nomService, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders)
        {
            return await ExecuteRequete<T>(nomService, (httpApi, entreeService) => httpApi.Delete<T>(entreeService.URI.ToString(), pRoute, pParams, pHeaders)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        /// <summary>
        /// Méthode DELETE sans paramètres
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="nomService">Service sur lequel executer la requete</param>
        /// <param name="pRoute"></param>
        /// <param name="pHeaders"></param>
        /// <returns></returns>
        public async Task<BundleResult<T>> Delete<T>(string nomService, string pRoute, params HttpHeader[] pHeaders)
        {
            return await ExecuteRequete<T>(nomService, (httpApi, entreeService) => httpApi.Delete<T>(entreeService.URI.ToString(), pRoute, pHeaders)).ConfigureAwait(false);
        }

        #endregion Méthodes publics

        #region Méthodes privées
        /// <summary>
        /// Determination du type de transport pour l'objet
        /// </summary>
        private void DetermineTypeTransport()
        {
            if (!HttpApiOutils.Any() && !_withTestServer)
                throw new Exception("Il faut pas que les deux instances du HTTP soient null");
            // With exactly one tool and no test server, every request uses that tool's transport
            // and the directory lookup is filtered by it.
            if (HttpApiOutils.Count() == 1 && !_withTestServer)
            { TypeTransport = HttpApiOutils.First().Value.TypeTransport; return; }
            // With no tool but a test server, lookups are restricted to TestServer entries, whose
            // entries must carry their own tool to be served.
            if (!HttpApiOutils.Any() && _withTestServer)
            { TypeTransport = TypeTransportEnum.TestServer; return; }
            if (Annuaire == null) { throw new Exception("Je peux pas continuer sans l'annuaire"); }
            // NotSet means no global transport; each request takes whatever entry the directory
            // returns, optionally favouring PreferedTypeTransport. This is the case with several
            // tools, or with tools plus a test server.
            TypeTransport = TypeTransportEnum.NotSet;
        }

        private EntreeService ObtientEntreeService(string nomService)
        {
            switch (TypeTransport)
            {
                case TypeTransportEnum.NotSet:
                    {
                        // When the preference is left at its default value, the directory picks
                        // the entry with no transport filter.
                        if (PreferedTypeTransport == default)
                            return Annuaire.Obtient(nomService);
                        // A missing entry for the preferred transport falls back to any entry for
                        // the service instead of failing.
                        return Annuaire.Obtient(nomService, PreferedTypeTransport) ?? Annuaire.Obtient(nomService);
                    }
                case TypeTransportEnum.Tcp:
                case TypeTransportEnum.Memoire:
                case TypeTransportEnum.Unix:
                case TypeTransportEnum.TestServer:
                    {
                        // A fixed transport is strict: if the service has no entry of that type,
                        // null is returned and the request fails rather than falling back.
                        return Annuaire.Obtient(nomService, TypeTransport);
                    }
                default:
                    break;
            }

            // Any other transport value yields no entry, which ExecuteRequete turns into an
            // exception.
            return null;
        }

        /// <summary>
        /// Permet d'executer la requet vers le service souhaité
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="nomService"></param>
        /// <param name="actionHttp"></param>
        /// <returns></returns>
        private async Task<BundleResult<T>> ExecuteRequete<T>(string nomService, Func<IHttpApiOutil, EntreeService, Task<BundleResult<T>>> actionHttp)
        {
            // An unknown service is an exception, not an error result; the message carries the
            // transport that was used for the lookup.
            var entreeService = ObtientEntreeService(nomService) ?? throw new ValvidexException($"Aucune entrée de service ne correspond au nom : {nomService} pour le transport {TypeTransport:g}");

            BundleResult<T> bundleResult;
            // A tool attached to the directory entry takes priority over the tools given to the
            // constructor, which is how TestServer entries get served.
            IHttpApiOutil httpApi = entreeService.HttpApiOutilSpecifique;
            // The dictionary is looked up by the entry's own transport, not by the global
            // TypeTransport, so under NotSet each entry is routed to its matching tool.
            if (httpApi != null
                || HttpApiOutils.TryGetValue(entreeService.TypeTransport, out httpApi))
            {
                bundleResult = await actionHttp(httpApi, entreeService).ConfigureAwait(false);
            }
            else
            {
                // A known service whose transport has no tool yields a 500 result with a default
                // payload, without calling anything and without throwing.
                bundleResult = new BundleResult<T>
                {
                    Result = default
                    ,
                    HttpStatus = HttpStatusCode.InternalServerError
                };
            }

            return bundleResult;
        }

        #endregion Méthodes privées
    }
}
