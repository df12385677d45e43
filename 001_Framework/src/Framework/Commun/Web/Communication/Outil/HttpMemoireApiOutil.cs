/*
 * Calls services hosted in the same process through Kestrel's in-memory transport instead of a
 * socket. Each public verb builds its route and goes through the private ExecuterRequete. That
 * method makes an absolute URI from the service name and hands a short-lived HttpClient to the
 * base class overload. The client's GestionnaireMemoire turns the request into HTTP/1.1 text and
 * sends it on a fresh connection from the shared TransportMemoire. It then parses the raw reply
 * back into an HttpResponseMessage, reassembling a chunked body when there is one.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Framework.Asp.Kestrel.Transport;
using Framework.Session;
using Framework.WebApi.Web.Communication.Annuaire;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Framework.Commun.Web.Communication.Outil
{
    /// <summary>
    /// Appelle un service servi dans le même processus par le transport mémoire de Kestrel : la requête
    /// HTTP/1.1 est écrite en texte sur une InMemoryConnection et la réponse relue de la même façon.
    /// L'adresse de base est le nom du service (l'URI relative de l'annuaire).
    /// </summary>
    public class HttpMemoireApiOutil : HttpApiOutilBase, IHttpApiOutil
    {
        /// <summary>
        /// Shared by every call; each request opens and disposes its own connection from it.
        /// </summary>
        private readonly TransportMemoire transport;

        public HttpMemoireApiOutil(TransportMemoire transport, IConfiguration config, IHttpContextAccessor httpContextAccessor, IValvidexSessionAccessor valvidexSessionAccessor)
            : base(config, httpContextAccessor, valvidexSessionAccessor)
        {
            this.transport = transport ?? throw new ArgumentNullException(nameof(transport));
        }

        public override TypeTransportEnum TypeTransport => TypeTransportEnum.Memoire;

        private async Task<BundleResult<TOut>> ExecuterRequete<TIn, TOut>(string adresseBase, string pRoute, HttpMethod pHttpMethod, TIn pBody, params HttpHeader[] pHeaders)
        {
            // A new client and handler per call. Disposing the client also disposes the handler it
            // was built with.
            using (var client = new HttpClient(new GestionnaireMemoire(transport)))
            {
                var requete = new Uri(new Uri("http://" + adresseBase.Trim('/') + "/"), pRoute);
                // The base class overload takes the client and the absolute URI.
                return await ExecuterRequete<TIn, TOut>(client, requete.ToString(), pHttpMethod, pBody, pHeaders).ConfigureAwait(false);
            }
        }

        public async Task<BundleResult<T>> Get<T>(string adresseBase, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders)
        {
            // Query parameters are added to the route by the TCP tool's ConstruireRoute, so both
            // transports build routes the same way.
            return await ExecuterRequete<object, T>(adresseBase, HttpTcpApiOutil.ConstruireRoute(pRoute, pParams), HttpMethod.Get, null, pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Get<T>(string adresseBase, string pRoute, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<object, T>(adresseBase, pRoute, HttpMethod.Get, null, pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Post<T>(string adresseBase, string pRoute, T pBody, params HttpHeader[] pHeaders)
        {
            // The single-type Post and Put replace a null header array with an empty one before
            // delegating.
            return await ExecuterRequete<T, T>(adresseBase, pRoute, HttpMethod.Post, pBody, pHeaders ?? new HttpHeader[] { }).ConfigureAwait(false);
        }

        public async Task<BundleResult<TOut>> Post<TIn, TOut>(string adresseBase, string pRoute, TIn pBody, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<TIn, TOut>(adresseBase, pRoute, HttpMethod.Post, pBody, pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Put<T>(string adresseBase, string pRoute, T pBody, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<T, T>(adresseBase, pRoute, HttpMethod.Put, pBody, pHeaders ?? new HttpHeader[] { }).ConfigureAwait(false);
        }

        public async Task<BundleResult<TOut>> Put<TIn, TOut>(string adresseBase, string pRoute, TIn pBody, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<TIn, TOut>(adresseBase, pRoute, HttpMethod.Put, pBody, pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Delete<T>(string adresseBase, string pRoute, Tuple<string, string>[] pParams, params HttpHeader[] pHeaders)
        {
            // Builds the route with its parameters, then goes through the route-only Delete.
            return await Delete<T>(adresseBase, HttpTcpApiOutil.ConstruireRoute(pRoute, pParams), pHeaders).ConfigureAwait(false);
        }

        public async Task<BundleResult<T>> Delete<T>(string adresseBase, string pRoute, params HttpHeader[] pHeaders)
        {
            return await ExecuterRequete<object, T>(adresseBase, pRoute, HttpMethod.Delete, null, pHeaders).ConfigureAwait(false);
        }

        /// <summary>
        /// Ecrit la requête en HTTP/1.1 sur une nouvelle connexion mémoire (Connection: close) et relit la réponse.
        /// </summary>
        private sealed class GestionnaireMemoire : HttpMessageHandler
        {
            private readonly TransportMemoire transport;

            public GestionnaireMemoire(TransportMemoire transport)
            {
                this.transport = transport;
            }

            /// <summary>
            /// Writes the request as HTTP/1.1 text, sends it, and waits for the full reply. The
            /// reply ends when the server closes the connection.
            /// </summary>
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // With no content the body is empty and Content-Length is 0; otherwise the body is
                // read as text and escaped to ASCII.
                string corps = request.Content == null ? string.Empty : EnAscii(await request.Content.ReadAsStringAsync().ConfigureAwait(false));
                var texte = new StringBuilder();
                // The request line carries only the path and query; the service name goes into the
                // Host header.
                texte.Append(request.Method.Method).Append(' ').Append(request.RequestUri.PathAndQuery).Append(" HTTP/1.1\r\n");
                texte.Append("Host: ").Append(request.RequestUri.Authority).Append("\r\n");
                // Request headers and content headers are copied, with multiple values joined by
                // ", ". The content's own Content-Length is skipped because it is recomputed from
                // the escaped body below.
                foreach (var entete in request.Headers.Concat(request.Content?.Headers.Where(h => h.Key != "Content-Length") ?? Enumerable.Empty<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<string>>>()))
                {
                    texte.Append(entete.Key).Append(": ").Append(string.Join(", ", entete.Value)).Append("\r\n");
                }
                texte.Append("Content-Length: ").Append(corps.Length.ToString(CultureInfo.InvariantCulture)).Append("\r\n");
                // Connection: close makes the server close the connection after its response,
                // which is what ends the read.
                texte.Append("Connection: close\r\n\r\n").Append(corps);

                using (var connexion = transport.CreerNouvelleConnexion())
                {
                    // La connexion lit la réponse jusqu'à sa fermeture par le serveur (Connection: close).
                    var reponse = await connexion.EnvoyerRequete(texte.ToString()).ConfigureAwait(false);
                    return Lire(reponse, request);
                }
            }

            /// <summary>
            /// La connexion écrit en ASCII : les autres caractères du JSON sont échappés en \uXXXX.
            /// </summary>
            private static string EnAscii(string texte)
            {
                var resultat = new StringBuilder(texte.Length);
                foreach (char c in texte)
                {
                    if (c < 128) resultat.Append(c);
                    else resultat.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                }
                return resultat.ToString();
            }

            private static HttpResponseMessage Lire(string reponse, HttpRequestMessage request)
            {
                // The headers end at the first blank line; a reply without one is rejected.
                int fin = reponse.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (fin < 0)
                {
                    throw new HttpRequestException("Réponse HTTP incomplète sur le transport mémoire");
                }
                var lignes = reponse.Substring(0, fin).Split("\r\n");
                string corps = reponse.Substring(fin + 4);
                // The status code is the second token of the status line: "HTTP/1.1 404 Not Found"
                // gives 404.
                var message = new HttpResponseMessage((HttpStatusCode)int.Parse(lignes[0].Split(' ')[1], CultureInfo.InvariantCulture)) { RequestMessage = request };
                bool morcele = false;
                var entetesContenu = new System.Collections.Generic.List<(string, string)>();
                foreach (var ligne in lignes.Skip(1))
                {
                    // Each header is split at its first colon, and the name and value are trimmed.
                    int separateur = ligne.IndexOf(':');
                    string nom = ligne.Substring(0, separateur).Trim();
                    string valeur = ligne.Substring(separateur + 1).Trim();
                    // Transfer-Encoding is consumed here, not stored. Headers the response
                    // rejects, such as Content-Type, are kept for the content.
                    if (nom.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)) morcele = valeur.Equals("chunked", StringComparison.OrdinalIgnoreCase);
                    else if (!message.Headers.TryAddWithoutValidation(nom, valeur)) entetesContenu.Add((nom, valeur));
                }
                // StringContent adds its own Content-Type. Clearing the content headers leaves
                // only the server's ones, minus Content-Length, which follows from the new
                // content.
                message.Content = new StringContent(morcele ? Recoller(corps) : corps);
                message.Content.Headers.Clear();
                foreach (var (nom, valeur) in entetesContenu.Where(e => e.Item1 != "Content-Length"))
                {
                    message.Content.Headers.TryAddWithoutValidation(nom, valeur);
                }
                return message;
            }

            /// <summary>
            /// Corps en Transfer-Encoding: chunked : taille hexadécimale (en octets), CRLF, morceau, CRLF.
            /// </summary>
            private static string Recoller(string corps)
            {
                // Chunk sizes count bytes, so the body is walked as UTF-8 bytes. For
                // "5\r\nhello\r\n0\r\n\r\n": finLigne is 1 and the size is 5, so bytes 3 to 7 are
                // copied. The position then moves to 1+2+5+2 = 10, where the "0" chunk stops the
                // loop.
                var octets = Encoding.UTF8.GetBytes(corps);
                var resultat = new System.IO.MemoryStream();
                int position = 0;
                while (true)
                {
                    int finLigne = IndexOfCrlf(octets, position);
                    // Any chunk extension after ';' is dropped before the hex size is parsed.
                    int taille = int.Parse(Encoding.ASCII.GetString(octets, position, finLigne - position).Split(';')[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (taille == 0) break;
                    resultat.Write(octets, finLigne + 2, taille);
                    position = finLigne + 2 + taille + 2;
                }
                return Encoding.UTF8.GetString(resultat.ToArray());
            }

            private static int IndexOfCrlf(byte[] octets, int depuis)
            {
                // Finds the next CRLF from depuis; running out of bytes before one is found means
                // the chunk framing is malformed.
                for (int i = depuis; i + 1 < octets.Length; i++)
                {
                    if (octets[i] == '\r' && octets[i + 1] == '\n') return i;
                }
                throw new HttpRequestException("Réponse HTTP morcelée mal formée sur le transport mémoire");
            }
        }
    }
}
