using Framework.Security;
using Framework.Security.Base;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;

namespace Framework.WebApi.Security
{
    /// <summary>
    /// Issues and checks RSA-signed sign-in tokens and rebuilds the user from their claims; issuing
    /// and checking fall back to the same default issuer and audience, so both sides agree when
    /// configuration is empty.
    /// </summary>
    public static class HttpUtilisateurHelper
    {
        public const string HeaderKeyAuthorization = "Authorization";
        public const string SectionAuthentication = "Authentication";
        /// <summary>
        /// Configuration paths use ':' as the section separator, giving "Authentication:Audience".
        /// </summary>
        public const string SectionAudience = SectionAuthentication + ":Audience";
        public const string SectionIssuer = SectionAuthentication + ":Issuer";
        public const string DefaultIssuer = "http://localhost:2865/api";
        public const string DefaultAudience = "http://localhost:2865/api";

        private const string ClaimName = "name";
        private const string ClaimIdTenant = "IdTenant";
        private const string ClaimGuidTenant = "GuidTenant";

        /// <summary>
        /// Retourne les paramètres de validation du token d'authentification utilisé par JwtSecurityToken.
        /// </summary>        
        public static TokenValidationParameters GetTokenValidationParameters(IConfiguration configuration)
        {
            string issuer = configuration.GetSection(SectionIssuer).Value;
            string audience = configuration.GetSection(SectionAudience).Value;
            // Only the public key is needed to check signatures; the private key stays on the
            // issuing side.
            RSA publicCertificate = CertificatHelper.GetRSAFromPublicKey(configuration);

            // Issuer, audience and signature key are set here; lifetime and other checks are left
            // to the TokenValidationParameters defaults.
            return new TokenValidationParameters
            {                
                ValidIssuer = string.IsNullOrEmpty(issuer) ? DefaultIssuer : issuer,
                ValidAudience = string.IsNullOrEmpty(audience) ? DefaultAudience : audience,
                IssuerSigningKey = new RsaSecurityKey(publicCertificate)
            };
        }

        /// <summary>
        ///  Convertie HttpContext en UtilisateurSecurite
        /// </summary>
        public static Utilisateur GetUtilisateurValvidex(HttpContext contexteHttp)
        {   
            if (contexteHttp == null)
            {
                return null;
            }

            // Always true once the null check above has passed, so the final return null is never
            // reached.
            if (contexteHttp != null)
            {
                string valeurTanant = contexteHttp.User.Claims.GetValueOrNull(ClaimGuidTenant);
                // A missing or malformed tenant claim gives Guid.Empty rather than an exception.
                if (!Guid.TryParse(valeurTanant, out Guid guidTenant))
                {
                    guidTenant = Guid.Empty;
                }

                // Missing claims become empty strings, so callers never see null text fields on
                // the returned user.
                return new Utilisateur
                {
                    Name = contexteHttp.User.Claims.GetValueOrNull(ClaimName) ?? string.Empty,
                    Email = contexteHttp.User.Claims.GetValueOrNull(ClaimTypes.Email) ?? string.Empty,
                    Role = contexteHttp.User.Claims.GetValueOrNull(ClaimTypes.Role) ?? string.Empty,
                    GuidTenant = guidTenant,
                    IdTenant = contexteHttp.User.Claims.GetValueOrNull(ClaimIdTenant) ?? string.Empty
                };
            }

            return null;
        }

        /// <summary>
        /// Retourne le token d'atuhentification basé sur le formalisme JWT.
        /// </summary>        
        public static string CreateAuthentificationToken(IConfiguration configuration, Utilisateur utilisateur, TypeCertificatEnum typeCertificat)
        {
            // Si on peut pas créer utilisateur, le créé pas s'identifier, donc on sort directement
            if (utilisateur == null)
            {
                return null;
            }

            // Constitue la liste des données 'Claims' du token
            Claim[] infosUtilisateur =
            {
                new Claim(ClaimName, utilisateur.Name),
                new Claim(ClaimTypes.Email, utilisateur.Email),
                new Claim(ClaimTypes.Role, utilisateur.Role),
                new Claim(ClaimIdTenant, utilisateur.IdTenant),
                new Claim(ClaimGuidTenant, utilisateur.GuidTenant.ToString("d", System.Globalization.CultureInfo.InvariantCulture))
            };

            // Génère la clé de signature
            // Les versions plus récents de MicroSoft.IdentityModel.Tokens propose des objets qui dispose 
            // des interfaces IDisposable pour nettoyer correctement les clés cryptographiques en mem
            RSA cle;
            // Wrong signs with a different private key, so the token should fail validation
            // against the configured public key; unknown values sign like Correct.
            switch (typeCertificat)
            {
                case TypeCertificatEnum.Correct:
                    cle = CertificatHelper.GetRSAFromPrivateCertificate(configuration);
                    break;
                case TypeCertificatEnum.Wrong:
                    cle = CertificatHelper.GetRSAFromWrongPrivateKey();
                    break;
                default:
                    cle = CertificatHelper.GetRSAFromPrivateCertificate(configuration);
                    break;
            }
            // Constitue les crendential pour signer le token
            // The signature provider is not cached: it would keep this key, disposed below, for the next token.
            SigningCredentials credential = new SigningCredentials(new RsaSecurityKey(cle) { CryptoProviderFactory = new CryptoProviderFactory { CacheSignatureProviders = false } }, SecurityAlgorithms.RsaSha256Signature);

            // Constitue enfin le token Jwt
            string issuer = configuration.GetSection(SectionIssuer).Value;
            // Same fallbacks as GetTokenValidationParameters, so a token built with empty settings
            // still passes its issuer and audience checks.
            string audience = configuration.GetSection(SectionAudience).Value;
            // Expiry is one day after issue; DateTime.Now is local time and is converted to UTC
            // when written into the token.
            JwtSecurityToken token = new JwtSecurityToken(
                issuer: string.IsNullOrEmpty(issuer) ? HttpUtilisateurHelper.DefaultIssuer : issuer,
                audience: string.IsNullOrEmpty(audience) ? HttpUtilisateurHelper.DefaultAudience : audience,
                claims: infosUtilisateur,
                expires: DateTime.Now.AddDays(1),
                signingCredentials: credential
            );

            // On retoure le token compatible compatible RFC jwt (https://tools.ietf.org/html/rfc7519#page-13)
            // Format : Bearer + ' ' + Token
            string resultat = JwtBearerDefaults.AuthenticationScheme + " " + new JwtSecurityTokenHandler().WriteToken(token);
            
            // The key is disposed only after WriteToken, because signing uses it; an exception
            // before this line leaves it undisposed.
            cle.Dispose();

            return resultat;
        }
    }
}
