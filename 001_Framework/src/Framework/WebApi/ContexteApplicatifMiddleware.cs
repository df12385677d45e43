/*
 * Rejects a request with status 403 when the call's application context lacks a valid RSA
 * signature bound to the caller's tenant and login claims. The context read from the HttpContext
 * is serialized to JSON, the GuidTenant and name claims are appended, and the result is hashed
 * with SHA-256. The hash is then checked against the signature with a public key obtained from
 * configuration. The claims come from the User set by authentication, so this middleware must run
 * after UseAuthentication.
 */
using System.Net.Http;
using System.Security.Claims;

using Valvidex.Framework.Commun.Monitoring;
using Framework.Commun.Config;
using Framework.Commun.Monitoring;
using Framework.Security;
using Framework.Session;
using Framework.WebApi.Session;
using Framework.WebApi.Web.Session;
using Microsoft.ApplicationInsights;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using FirebirdSql.Data.FirebirdClient;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Framework.WebApi
{
    /// <summary>
    /// Middleware pour récupérer le contexte applicatif de l'appel
    /// </summary>
    public class ContexteApplicatifMiddleware
    {
        private readonly RequestDelegate next;
        private readonly IConfiguration configuration;

        private readonly IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// Constructeur du middleware
        /// </summary>
        /// <param name="next"></param>
        /// <param name="configuration"></param>
        /// <param name="httpContextAccessor"></param>
        public ContexteApplicatifMiddleware(RequestDelegate next, IConfiguration configuration,
            IHttpContextAccessor httpContextAccessor)
        {
            this.next = next;
            this.configuration = configuration;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Invoquation du middleware -> vérifier la signature du contexte applicatif de l'appel
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task Invoke(HttpContext context)
        {
            var httpcontext = _httpContextAccessor.HttpContext;
            var claimsPrincipal = httpcontext.User;
            var guid = claimsPrincipal.Claims.GetValueOrNull("GuidTenant");
            var login = claimsPrincipal.Claims.GetValueOrNull("name");
            ContexteApplicatif valvidexCallContext = context.ObtenirContexteApplicatif();

            byte[] dataToBeHashed = null;

            if (valvidexCallContext != null)
            {
                // The signed text is the context JSON followed by tenant and login, separated by
                // semicolons, for example {…};g1;bob for tenant g1 and login bob; a null claim
                // leaves its field empty, and the signer must produce byte-identical JSON,
                // including property order.
                dataToBeHashed = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(valvidexCallContext) + ";" + guid + ";" + login);
            }

            byte[] signed = context.ObtenirContexteApplicatifSigned();

            if (dataToBeHashed != null && signed != null)
            {
                using (var cryptoServiceProviderPublic = CertificatHelper.GetRSAFromPublicKey(this.configuration))
                {
                    using (SHA256 sha = SHA256.Create())
                    {
                        // The signature is checked as PKCS#1 v1.5 over the SHA-256 digest; a
                        // failed check sets 403 without writing a body or calling the rest of the
                        // pipeline.
                        var okOrNot = cryptoServiceProviderPublic.VerifyHash(sha.ComputeHash(dataToBeHashed), signed, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                        if (okOrNot)
                        {
                            await next(context).ConfigureAwait(false);
                        }
                        else
                        {
                            context.Response.StatusCode = 403;
                        }
                    }
                }
            }
            else if (dataToBeHashed != null && signed == null)
            {
                // A context that arrives without a signature is refused.
                context.Response.StatusCode = 403;
            }
            else if (dataToBeHashed == null && signed == null)
            {
                // With no context there is nothing to check, so this branch and the final one pass
                // the request on whether or not a signature was sent.
                await next(context).ConfigureAwait(false);
               
            }
            else
            {              
                await next(context).ConfigureAwait(false);
            }
        }
    }
}
