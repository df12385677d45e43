using System;
using System.Text;
using Framework.Session;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Framework.WebApi.Session
{
    /// <summary>
    /// Le contexte applicatif d'un appel voyage dans l'en-tête Valvidex_Contexte (son JSON en base 64),
    /// sa signature RSA dans l'en-tête Valvidex_Contexte_Signature (base 64).
    /// </summary>
    public static class HttpContexteApplicatifHelper
    {
        public const string HeaderContexteApplicatif = "Valvidex_Contexte";
        public const string HeaderContexteApplicatifSignature = "Valvidex_Contexte_Signature";

        /// <summary>
        /// Valeur de l'en-tête Valvidex_Contexte pour ce contexte.
        /// </summary>
        public static string CreateHeaderContexteApplicatif(ContexteApplicatif contexteApplicatif)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(contexteApplicatif)));
        }

        /// <summary>
        /// Contexte applicatif de la requête, ou null sans en-tête Valvidex_Contexte.
        /// </summary>
        public static ContexteApplicatif ObtenirContexteApplicatif(this HttpContext contexteHttp)
        {
            string entete = contexteHttp?.Request.Headers[HeaderContexteApplicatif];
            return string.IsNullOrEmpty(entete) ? null : JsonConvert.DeserializeObject<ContexteApplicatif>(Encoding.UTF8.GetString(Convert.FromBase64String(entete)));
        }

        /// <summary>
        /// Signature du contexte applicatif de la requête, ou null sans en-tête de signature.
        /// </summary>
        public static byte[] ObtenirContexteApplicatifSigned(this HttpContext contexteHttp)
        {
            string entete = contexteHttp?.Request.Headers[HeaderContexteApplicatifSignature];
            return string.IsNullOrEmpty(entete) ? null : Convert.FromBase64String(entete);
        }
    }
}
