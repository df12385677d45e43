using System;
using System.Security.Cryptography;
using System.Text;
using Framework.Security;
using Framework.Security.Base;
using Framework.Session;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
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
        /// Valeur de l'en-tête Valvidex_Contexte_Signature : la signature RSA (SHA-256, PKCS#1), par le
        /// certificat privé de la configuration, du JSON du contexte suivi du tenant et du nom de
        /// l'utilisateur du token envoyé avec lui, tels que ContexteApplicatifMiddleware les vérifie.
        /// </summary>
        public static string CreateHeaderContexteApplicatifSigned(IConfiguration configuration, ContexteApplicatif contexteApplicatif, Utilisateur utilisateur)
        {
            string guid = utilisateur?.GuidTenant.ToString("d", System.Globalization.CultureInfo.InvariantCulture);
            var donnees = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(contexteApplicatif) + ";" + guid + ";" + utilisateur?.Name);
            using (var cle = CertificatHelper.GetRSAFromPrivateCertificate(configuration))
            {
                return Convert.ToBase64String(cle.SignData(donnees, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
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
