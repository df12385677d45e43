/*
 * Base for HTTP client tools that send a request and turn the reply into a BundleResult.
 * ExecuterRequete builds headers with CreateHeaders: caller headers first, then the forwarded
 * incoming CorrelationId, then context and authorization headers from the session. It attaches a
 * body for POST and PUT, sends through the given HttpClient and maps the reply with ReponseMapper.
 * Each call runs inside an Application Insights request operation and is also recorded as a
 * dependency typed by the subclass's transport. Telemetry is off unless configuration supplies
 * both an instrumentation key and a true Active flag.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization.Json;
using System.IO;
using Framework.WebApi.Web.Communication.Annuaire;
using Microsoft.Extensions.Configuration;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Framework.Commun.Web.Communication.Outil
{
    /// <summary>
    /// Base pour créer un outil HTTP
    /// </summary>
    public abstract class HttpApiOutilBase
    {
        /// <summary>
        /// HttpContextAccessor
        /// </summary>
        protected IHttpContextAccessor HttpContextAccessor { get; }

        /// <summary>
        /// ExecuterRequete uses this client for the operation and for the dependency record. It
        /// sends through the TelemetryConfiguration built in the constructor.
        /// </summary>
        protected TelemetryClient TelemetryCliente { get; set; }
        /// <summary>
        /// Type de transport
        /// </summary>
        public abstract TypeTransportEnum TypeTransport { get; }

        /// <summary>
        /// Used to sign the context header and to create the authorization token.
        /// </summary>
        private readonly IConfiguration configuration;

        private readonly Framework.Session.IValvidexSessionAccessor valvidexSessionAccessor;

        /// <summary>
        /// Constructeur de HttpApi outil
        /// </summary>
        /// <param name="configuration">Conifugration</param>
        /// <param name="httpContextAccessor">InjectorHttpContext</param>
        /// <param name="valvidexSessionAccessor"></param>
        public HttpApiOutilBase(IConfiguration configuration, IHttpContextAccessor httpContextAccessor, Framework.Session.IValvidexSessionAccessor valvidexSessionAccessor)
        {
            var instrumentationKey = configuration.GetSection("ApplicationInsights:InstrumentationKey").Value;

            // A missing or unparsable Active value counts as false, so telemetry stays disabled.
            if (!bool.TryParse(configuration.GetSection("ApplicationInsights:Active").Value, out var isAiActive))
            {
                isAiActive = false;
            }

            TelemetryConfiguration aiConf;
            if (!string.IsNullOrEmpty(instrumentationKey))
            {
                aiConf = new TelemetryConfiguration(instrumentationKey) { DisableTelemetry = !isAiActive};
            }
            else
            {
                // Without a key, telemetry is disabled whatever the Active flag says.
                aiConf = new TelemetryConfiguration { DisableTelemetry = true };
            }
            // The configuration lives as long as the client that sends through it.
            TelemetryCliente = new TelemetryClient(aiConf);
            this.configuration = configuration;
            HttpContextAccessor = httpContextAccessor;
            this.valvidexSessionAccessor = valvidexSessionAccessor;
        }

        /// <summary>
        /// Incoming request headers forwarded on outgoing calls; each read builds a new list.
        /// </summary>
        private static List<string> HeadersAReprendre
        {
            get
            {
                return new List<string>
                {
                    "CorrelationId"
                };
            }
        }

        /// <summary>
        /// Keeps the first header for a key. A key already present (exact, case-sensitive match) or
        /// a null value leaves the list unchanged.
        /// </summary>
        private static void AddHeaderIfNotExist(List<HttpHeader> headers, string cle, string value)
        {
            if (!headers.Any(h => h.Cle == cle)
                && value != null)
            {
                headers.Add(new HttpHeader()
                {
                    Cle = cle,
                    Valeur = value
                });
            }
        }

        protected static void CopyHeaders(HttpRequestHeaders requestHeaders, List<HttpHeader> headersToCopy)
        {
            foreach (HttpHeader header in headersToCopy)
            {
                // Add appends to any header of the same name already on the request instead of
                // replacing it.
                requestHeaders.Add(header.Cle, header.Valeur);
            }
        }

        /// <summary>
        /// Caller headers win over generated ones, because the later steps skip keys already
        /// present. The array must not be null, since Where is called on it directly.
        /// </summary>
        protected List<HttpHeader> CreateHeaders(HttpHeader[] additionalHeaders)
        {
            var headers = new List<HttpHeader>(additionalHeaders.Where(h => h != null).ToList());
            if (HttpContextAccessor != null &&
                HttpContextAccessor.HttpContext != null)
            {
                // An incoming CorrelationId is forwarded only when the caller did not pass one.
                // Example: incoming CorrelationId "abc" and no caller header gives a single
                // CorrelationId "abc" header.
                foreach (string key in HttpContextAccessor.HttpContext.Request.Headers.Keys.Where(key => HeadersAReprendre.Except(additionalHeaders?.Where(h => h != null).Select(h=>h.Cle)).Contains(key)))
                {
                    // The conversion yields one string even when the incoming header has several
                    // values.
                    string value = HttpContextAccessor.HttpContext.Request.Headers[key];
                    headers.Add(new HttpHeader() { Cle = key, Valeur = value });
                }
            }

            // valvidexSessionAccessor is required; a null accessor throws on this line.
            if (valvidexSessionAccessor.ContexteCourant != null)
            {
                // The context header and its signature are added only when a current context
                // exists. The signature is computed from the configuration, the context and the
                // current user.
                AddHeaderIfNotExist(headers, Framework.WebApi.Session.HttpContexteApplicatifHelper.HeaderContexteApplicatif, Framework.WebApi.Session.HttpContexteApplicatifHelper.CreateHeaderContexteApplicatif(valvidexSessionAccessor.ContexteCourant));
                AddHeaderIfNotExist(headers, Framework.WebApi.Session.HttpContexteApplicatifHelper.HeaderContexteApplicatifSignature, Framework.WebApi.Session.HttpContexteApplicatifHelper.CreateHeaderContexteApplicatifSigned(configuration, valvidexSessionAccessor.ContexteCourant, valvidexSessionAccessor.UtilisateurCourant));
            }
            if (valvidexSessionAccessor.UtilisateurCourant != null)
            {
                // Adds an authorization token for the current user unless the caller already
                // supplied that header.
                AddHeaderIfNotExist(headers, Framework.WebApi.Security.HttpUtilisateurHelper.HeaderKeyAuthorization, Framework.WebApi.Security.HttpUtilisateurHelper.CreateAuthentificationToken(configuration, valvidexSessionAccessor.UtilisateurCourant, Framework.Security.TypeCertificatEnum.Correct));
            }

            return headers;
        }

        /// <summary>
        /// Only POST and PUT get a body; for GET and DELETE the body argument is ignored.
        /// </summary>
        private void RemplirBody<T>(HttpRequestMessage requestMessage, T body)
        {
            if (requestMessage.Method == HttpMethod.Post || requestMessage.Method == HttpMethod.Put)
            {
                // Ready-made HttpContent is attached as is and keeps its own content type.
                if (body is HttpContent content)
                {
                    requestMessage.Content = content;
                }
                else if (body is JObject)
                {
                    // A JObject is sent as its JSON text.
                    requestMessage.Content = new System.Net.Http.StringContent(body.ToString(), Encoding.UTF8, "application/json");
                }
                else
                {
                    // Any other body is serialized with DataContractJsonSerializer for the
                    // declared type T, not with Newtonsoft, and sent as UTF-8 JSON.
                    var serializer = new DataContractJsonSerializer(typeof(T));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        serializer.WriteObject(ms, body);
                        // Rewinds after writing; otherwise the reader would start at the end and
                        // the body would be empty.
                        ms.Position = 0;
                        using (StreamReader sr = new StreamReader(ms))
                        {
                            requestMessage.Content = new System.Net.Http.StringContent(sr.ReadToEnd(), Encoding.UTF8, "application/json");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executer une requete HTTP
        /// </summary>
        protected internal async Task<BundleResult<TOut>> ExecuterRequete<TIn, TOut>(HttpClient pClient, string pRequete, HttpMethod pHttpMethod, TIn pBody, params HttpHeader[] pHeaders)
        {
            // The operation is named after the HTTP method, for example "GET".
            using(IOperationHolder<RequestTelemetry> operation = TelemetryCliente.StartOperation<RequestTelemetry>(pHttpMethod.ToString()))
            {
                try
                {
                    using (var requestMessage = new HttpRequestMessage(pHttpMethod, pRequete))
                    {
                        // Headers are built and copied before the body is set.
                        CopyHeaders(requestMessage.Headers, CreateHeaders(pHeaders));
                        RemplirBody(requestMessage, pBody);
                        var operationHttp = pClient.SendAsync(requestMessage);
                        HttpResponseMessage reponse = await operationHttp.ConfigureAwait(false);
                        return ReponseMapper<TOut>(reponse);
                    }
                }
                finally
                {
                    // Runs on success and on failure, so every call, including one that throws,
                    // stops the operation and is tracked as a dependency with its measured
                    // duration.
                    TelemetryCliente.StopOperation(operation);
                    TelemetryCliente.Track(new DependencyTelemetry
                    {
                        Name = pHttpMethod.Method,
                        Type = "[Transport " + TypeTransport.ToString() + "]",
                        Data = pRequete,
                        Duration = operation.Telemetry.Duration
                    });
                }
            }
        }

        internal static bool IsHttpCodeOk(System.Net.HttpStatusCode httpCode)
        {
            // Only 200 to 206 count as success. For example, 204 is deserialized, while 301 or 404
            // is not.
            return ((int)httpCode >= 200 && (int)httpCode <= 206);
        }

        /// <summary>
        /// Reads the single CorrelationId response header. A missing header and a header with
        /// several values both end as a "malformed response" ValvidexException; for a missing
        /// header, the "not found" exception is the inner one.
        /// </summary>
        private static string HttpCorrelationIdMapper(HttpResponseMessage reponse)
        {
            try
            {
                if (reponse.Headers.TryGetValues("CorrelationId", out IEnumerable<string> headerCorrelationIds))
                {
                    return headerCorrelationIds.Single();
                }
                throw new ValvidexException("CorrelationId non trouvé dans la réponse");
            }
            catch (Exception ex)
            {
                throw new ValvidexException("Reponse HTTP mal formée", ex);
            }
        }

        private BundleResult<T> ReponseMapper<T>(HttpResponseMessage reponse)
        {
            // The body is read synchronously first, so both the success path and the 500 path can
            // use it.
            string reponseString = reponse.Content != null ? reponse.Content.ReadAsStringAsync().Result : string.Empty;
            BundleResult<T> mappedResponse = null;

            // Every response, including error responses, must carry CorrelationId; without it this
            // throws before the status code is checked.
            var correlationId = HttpCorrelationIdMapper(reponse);

            if (IsHttpCodeOk(reponse.StatusCode))
            {
                // On success the body must be a serialized BundleResult. Newtonsoft fills the
                // get-only Erreurs list in place, and Status and IsOk are computed from it
                // afterwards. An empty body deserializes to null.
                mappedResponse = JsonConvert.DeserializeObject<BundleResult<T>>(reponseString);
            }
            else
            {
                // Other codes are not deserialized, and only a 500 keeps the body text, as an
                // error. Example: a 404 leaves Erreurs empty, so Status is Ok but IsOk is false
                // because of HttpStatus.
                mappedResponse = new BundleResult<T>();

                if (reponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    mappedResponse.AjouterErreur(reponseString);
                }
            }

            // Both values come from the HTTP response and overwrite any the JSON body carried. A
            // 201 reply is therefore deserialized, but IsOk stays false because IsOk requires
            // exactly OK.
            mappedResponse.CorrelationId = correlationId;
            mappedResponse.HttpStatus = reponse.StatusCode;

            return mappedResponse;
        }
    }
}
