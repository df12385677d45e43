/*
 * Contract of the transport-specific API callers. Each verb takes a base address or service name,
 * a route and optional headers, and returns the call's outcome as a BundleResult.
 */
using System;
using System.Threading.Tasks;
using Framework.WebApi.Web.Communication.Annuaire;

namespace Framework.Commun.Web.Communication.Outil
{
    /// <summary>
    /// Appel d'une API JSON sur un transport ; le premier paramètre est l'adresse de base (ou le nom du service).
    /// </summary>
    public interface IHttpApiOutil
    {
        /// <summary>
        /// Transport that this implementation serves.
        /// </summary>
        TypeTransportEnum TypeTransport { get; }

        /// <summary>
        /// Overloads with pParams take query parameters as name/value pairs, which are added to the
        /// route.
        /// </summary>
        Task<BundleResult<T>> Get<T>(string adresseBase, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders);

        Task<BundleResult<T>> Get<T>(string adresseBase, string pRoute, params HttpHeader[] pHeaders);

        /// <summary>
        /// The single-type Post and Put use T for both body and result; the two-type overloads keep
        /// them separate.
        /// </summary>
        Task<BundleResult<T>> Post<T>(string adresseBase, string pRoute, T pBody, params HttpHeader[] pHeaders);

        Task<BundleResult<TOut>> Post<TIn, TOut>(string adresseBase, string pRoute, TIn pBody, params HttpHeader[] pHeaders);

        Task<BundleResult<T>> Put<T>(string adresseBase, string pRoute, T pBody, params HttpHeader[] pHeaders);

        Task<BundleResult<TOut>> Put<TIn, TOut>(string adresseBase, string pRoute, TIn pBody, params HttpHeader[] pHeaders);

        Task<BundleResult<T>> Delete<T>(string adresseBase, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders);

        Task<BundleResult<T>> Delete<T>(string adresseBase, string pRoute, params HttpHeader[] pHeaders);
    }
}
