/*
 * TCP implementation of the HTTP tool. Each Get, Post, Put and Delete call resolves its route
 * against a base address, takes a named client from IHttpClientFactory and goes through the base
 * ExecuterRequete. That method adds headers, body and telemetry and maps the reply into a
 * BundleResult. The overloads that take query parameters build the query string with
 * ConstruireRoute before the route is resolved.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Framework.Session;
using Framework.WebApi.Web.Communication.Annuaire;
using Microsoft.Extensions.Configuration;


namespace Framework.Commun.Web.Communication.Outil
{
    /// <summary>
    /// OUtil HTTP pour la construiction de requette via un HttpClient en TCP 
    /// </summary>
    public class HttpTcpApiOutil : HttpApiOutilBase, IHttpApiOutil
    {
        /// <summary>
        /// Supplies a new client for each request.
        /// </summary>
        private IHttpClientFactory httpClientFactory;

        public HttpTcpApiOutil(IHttpClientFactory httpClientFactory, IConfiguration config, IHttpContextAccessor httpContextAccessor, IValvidexSessionAccessor valvidexSessionAccessor)
            : base(config, httpContextAccessor, valvidexSessionAccessor)
        {
            this.httpClientFactory = httpClientFactory;
        }

        private HttpClient ObtenirHttpClient()
        {
            // Returns the client registered under the name "ClientWithRetry", with whatever
            // handlers that name is configured with.
            return httpClientFactory.CreateClient("ClientWithRetry");
        }

        #region HttpApiOutilBase

        public override TypeTransportEnum TypeTransport => TypeTransportEnum.Tcp;

        private async Task<BundleResult<TOut>> ExecuterRequete<TIn, TOut>(string adresseBase, string pRoute, HttpMethod pHttpMethod, TIn pBody, params HttpHeader[] pHeaders)
        {
            // Disposing a client made by the factory is allowed; the factory pools and reuses the
            // underlying handlers.
            using (HttpClient client = ObtenirHttpClient())
            {
                Uri baseAddress = new Uri(adresseBase);
                var requete = new StringBuilder(new Uri(baseAddress, pRoute).ToString());
                
                return await ExecuterRequete<TIn, TOut>(client, requete.ToString(), pHttpMethod, pBody, pHeaders).ConfigureAwait(false);
            }
        }
        #endregion

        #region IHttpApiOutil

        public async Task<BundleResult<T>> Get<T>(string adresseBase, string pRoute , Tuple<string, string>[] pParams, params HttpHeader[] pHeaders)
        {
            // Query parameters are appended to the route before it is combined with the base
            // address; no body is sent.
            return await ExecuterRequete<Object, T>(adresseBase, ConstruireRoute(pRoute, pParams), HttpMethod.Get, null, pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Get<T>(string adresseBase, string pRoute, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<Object, T>(adresseBase, pRoute, HttpMethod.Get, null, pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Post<T>(string adresseBase, string pRoute, T pBody, params HttpHeader[] pHeaders)
        {
            // Uses the same type in and out. A null header array becomes an empty one, because
            // CreateHeaders calls Where on the array directly.
            return await Post<T, T>(adresseBase, pRoute, pBody, pHeaders ?? new HttpHeader[] { }).ConfigureAwait(false);
        }

        public async Task<BundleResult<TOut>> Post<TIn, TOut>(string adresseBase, string pRoute, TIn pBody, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<TIn, TOut>(adresseBase, pRoute, HttpMethod.Post, pBody, pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Put<T>(string adresseBase, string pRoute, T pBody, params HttpHeader[] pHeaders)
        {
            // Same type and header defaulting as Post<T>.
            return await Put<T, T>(adresseBase, pRoute, pBody, pHeaders ?? new HttpHeader[] { }).ConfigureAwait(false);
        }

        public async Task<BundleResult<TOut>> Put<TIn, TOut>(string adresseBase, string pRoute, TIn pBody, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<TIn, TOut>(adresseBase, pRoute, HttpMethod.Put, pBody, pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Delete<T>(string adresseBase, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders)
        {
            // Builds the query string, then delegates to the plain Delete overload.
            return await Delete<T>(adresseBase, ConstruireRoute(pRoute, pParams), pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Delete<T>(string adresseBase, string pRoute, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<Object, T>(adresseBase, pRoute, HttpMethod.Delete, null, pHeaders).ConfigureAwait(false);
        }
        #endregion

        /// <summary>
        /// Takes the text after a "BundleResultException:" marker up to the last closing brace the
        /// pattern reaches, and deserializes it as a ValvidexException.
        /// </summary>
        private static ValvidexException BundleResultExceptionMapper(string reponse)
        {
            var reg = new Regex("BundleResultException:([\x00-\xFF,\":$.\\(){} -]+})");
            var match = reg.Match(reponse);
            // Match never returns null. When nothing matches, the group value is empty, and
            // deserializing an empty string yields null.
            return match == null ? null : JsonConvert.DeserializeObject<ValvidexException>(match.Groups[1].Value);
        }

        /// <summary>
        /// Values are URL-encoded. Example: ("a","1"),("b","x y") gives "route?a=1&amp;b=x%20y".
        /// The code assumes pRoute has no query string yet.
        /// </summary>
        internal static string ConstruireRoute(string pRoute, params Tuple<string, string>[] pParams)
        {
            // Makes the first parameter use "?" and every later one "&".
            bool premier = true;

            StringBuilder sb = new StringBuilder(pRoute);
            if (pParams != null)
            {
                foreach (var item in pParams)
                {
                    sb.Append(premier ? "?" : "&");
                    // Only values are escaped and names are appended as given; a null value gives
                    // an empty one, for example ("a", null) gives "a=".
                    sb.Append(item.Item1 + "=" + Uri.EscapeDataString(item.Item2 ?? string.Empty));
                    premier = false;
                }
            }
            return sb.ToString();
        }
    }
}
