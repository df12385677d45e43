using Framework.Commun;
using Framework.Commun.Web.Communication.Outil;
using Framework.Session;
using Framework.WebApi.Web.Communication.Annuaire;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Framework.TestsApi
{
	/// <summary>
	/// On n'utilise pas les framework http Tcp ou UDP
	/// car on passe par la memoire du poste via HttpClient
	/// </summary>
	public class HttpTIApiOutil : HttpApiOutilBase, IHttpApiOutil, IDisposable
	{
		/// <summary>Instance du client Http Pour intérroger le server</summary>
		private HttpClient _client;

		/// <summary>Type de transport</summary>
		public override TypeTransportEnum TypeTransport { get { return TypeTransportEnum.TestServer; } }

		#region IDisposable Support
		private bool disposedValue = false; // Pour détecter les appels redondants
		#endregion

		/// <summary>Constructeur</summary>
		/// <param name="config"></param>
		/// <param name="httpContextAccessor"></param>
		/// <param name="valvidexSessionAccessor"></param>
		public HttpTIApiOutil(IConfiguration config, IHttpContextAccessor httpContextAccessor, IValvidexSessionAccessor valvidexSessionAccessor)
			: base(config, httpContextAccessor, valvidexSessionAccessor)
		{
		}

		/// <summary>Se branche sur le serveur Http</summary>
		/// <param name="value"></param>
		public void LeTestServer(TestServer value)
		{
			// A null server is ignored, so any client created earlier stays in use; a new one
			// replaces and releases the earlier client.
			if (value != null)
			{
				_client?.Dispose();
				_client = value.CreateClient();
			}
		}

		/// <summary>Execute une requete et renvoi une exception à l'utiliseur si il y'en a une coté serveur</summary>
		/// <typeparam name="TIn">Type d'entrée</typeparam>
		/// <typeparam name="TOut">Type de retour</typeparam>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pHttpMethod">Méthode à appliquer</param>
		/// <param name="pBody">Contenu du body</param>	
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns>Retour demandé</returns>
		private async Task<BundleResult<TOut>> ExecuterRequete<TIn, TOut>(string pRoute, HttpMethod pHttpMethod, TIn pBody, params HttpHeader[] pHeaders)
		{
			// A null route is rejected here, before the shared base request logic is reached.
			if (pRoute == null)
				throw new ArgumentNullException(nameof(pRoute));

			// Every request goes through the in-memory client, passed as it stands. LeTestServer
			// must have supplied a server before the first request.
			return await ExecuterRequete<TIn, TOut>(_client, pRoute, pHttpMethod, pBody, pHeaders).ConfigureAwait(false);
		}

		/// <typeparam name="T">Type de retour</typeparam>
		/// <param name="adresseBase">Adresse du serveur http</param>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pParams">Paramettres de la Route</param>
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns></returns>
		public async Task<BundleResult<T>> Delete<T>(string adresseBase, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders)
		{
			// Route parameters are merged into the route by the helper from HttpTcpApiOutil, so
			// this transport builds routes the same way as that one.
			return await ExecuterRequete<object, T>(HttpTcpApiOutil.ConstruireRoute(pRoute, pParams), HttpMethod.Delete, null, pHeaders).ConfigureAwait(false);
		}

		/// <typeparam name="T">Type de retour</typeparam>
		/// <param name="adresseBase">Adresse du serveur http</param>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns></returns>
		public async Task<BundleResult<T>> Delete<T>(string adresseBase, string pRoute, params HttpHeader[] pHeaders)
		{
			return await ExecuterRequete<object, T>(pRoute, HttpMethod.Delete, null, pHeaders).ConfigureAwait(false);
		}

		/// <typeparam name="T">Type de retour</typeparam>
		/// <param name="adresseBase">Adresse du serveur http</param>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pParams">Paramettres de la Route</param>
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns></returns>
		public async Task<BundleResult<T>> Get<T>(string adresseBase, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders)
		{
			return await ExecuterRequete<object, T>(HttpTcpApiOutil.ConstruireRoute(pRoute, pParams), HttpMethod.Get, null, pHeaders).ConfigureAwait(false);
		}

		/// <typeparam name="T">Type de retour</typeparam>
		/// <param name="adresseBase">Adresse du serveur http</param>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns></returns>
		public async Task<BundleResult<T>> Get<T>(string adresseBase, string pRoute, params HttpHeader[] pHeaders)
		{
			return await ExecuterRequete<object, T>(pRoute, HttpMethod.Get, null, pHeaders).ConfigureAwait(false);
		}

		/// <typeparam name="T">Type de retour</typeparam>
		/// <param name="adresseBase">Adresse du serveur http</param>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pBody">Paramettre envoyé dans le body</param>
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns></returns>
		public async Task<BundleResult<T>> Post<T>(string adresseBase, string pRoute, T pBody, params HttpHeader[] pHeaders)
		{
			// With a single type argument, the body and the result share the type T. Use the
			// two-type overload when the response differs.
			return await ExecuterRequete<T, T>(pRoute, HttpMethod.Post, pBody, pHeaders).ConfigureAwait(false);
		}

		/// <typeparam name="TIn">Type d'entrée</typeparam>
		/// <typeparam name="TOut">Type de retour</typeparam>
		/// <param name="adresseBase">Adresse du serveur http</param>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pBody">Paramettre envoyé dans le body</param>
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns></returns>
		public async Task<BundleResult<TOut>> Post<TIn, TOut>(string adresseBase, string pRoute, TIn pBody, params HttpHeader[] pHeaders)
		{
			return await ExecuterRequete<TIn, TOut>(pRoute, HttpMethod.Post, pBody, pHeaders).ConfigureAwait(false);
		}

		/// <typeparam name="T">Type de retour</typeparam>
		/// <param name="adresseBase">Adresse du serveur http</param>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pBody">Paramettre envoyé dans le body</param>
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns></returns>
		public async Task<BundleResult<T>> Put<T>(string adresseBase, string pRoute, T pBody, params HttpHeader[] pHeaders)
		{
			// As with Post<T>, the response is read back as the body's own type.
			return await ExecuterRequete<T, T>(pRoute, HttpMethod.Put, pBody, pHeaders).ConfigureAwait(false);
		}

		/// <typeparam name="TIn">Type d'entrée</typeparam>
		/// <typeparam name="TOut">Type de retour</typeparam>
		/// <param name="adresseBase">Adresse du serveur http</param>
		/// <param name="pRoute">Route à appeler</param>
		/// <param name="pBody">Paramettre envoyé dans le body</param>
		/// <param name="pHeaders">Headers supplementaires</param>
		/// <returns></returns>
		public async Task<BundleResult<TOut>> Put<TIn, TOut>(string adresseBase, string pRoute, TIn pBody, params HttpHeader[] pHeaders)
		{
			return await ExecuterRequete<TIn, TOut>(pRoute, HttpMethod.Put, pBody, pHeaders).ConfigureAwait(false);
		}

		/// <summary>Récuperation éventuelle d'exception</summary>
		/// <param name="reponse"></param>
		/// <returns></returns>
		private static ValvidexException BundleResultExceptionMapper(string reponse)
		{
			// Takes the JSON that follows the "BundleResultException:" marker in the response
			// text. The class covers every char up to \xff, so the greedy capture runs to the last
			// '}' reachable. For "BundleResultException:{"a":{"b":1}} x" it captures
			// {"a":{"b":1}}. Any character above \xff ends the match there.
			var BundleResultExceptionLastIndex = Regex.Match(reponse, @"BundleResultException:([\x00-\xff,\"":\$\.\(\)\{\} -]+})");
			if (BundleResultExceptionLastIndex == null)
				return null;

			// The captured text is parsed as a ValvidexException, so its JSON must match that
			// type's shape.
			return JsonConvert.DeserializeObject<ValvidexException>(BundleResultExceptionLastIndex.Groups[1].Value);
		}


		
		// Ce code est ajouté pour implémenter correctement le modèle supprimable.
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// The client is null when no server was ever supplied, hence the
					// null-conditional call.
					_client?.Dispose();
				}

				// The flag is set even when disposing is false, so any later call does nothing.
				disposedValue = true;
			}
		}

		/// <summary>Liberer les objets</summary>
		public void Dispose()
		{
			// Ne pas changer ce code. Placez le code de nettoyage dans Dispose(bool disposing) ci-dessus.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
