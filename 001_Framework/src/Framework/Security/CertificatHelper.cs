/*
 * Loads RSA keys from X.509 certificate files. Each method starts from a folder under the content
 * directory and a default file name, and lets a certificats configuration section override them.
 * The private-key loader also overrides the password. File names and the password are written into
 * static fields, so overrides stay in effect for later calls in the same process.
 */
using Framework.Commun.Tools;
using Framework.Commun;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;

namespace Framework.Security
{
    public static class CertificatHelper
    {
        public const string SectionCertificat = "certificats";
        public const string PrivateSubSectionCertificat = "private";
        private const string PublicSubSectionSectionCertificat = "public";
        
        public const string AucunCertificatException = "Aucun certificat n'a été trouvé. Impossible de vérifier la signature.";
        
        public static RSA GetRSAFromPrivateCertificate(IConfiguration configuration)
        { 
            IDictionary<string, Certificat> certificatConfig = new Dictionary<string, Certificat>(); 
            // Default folder, used when configuration has no private entry.
            string currentDirectory = Path.Combine(ValvidexUtilesTool.ContentDirectory(typeof(CertificatHelper)), "WebApi\\Web");
            if (configuration.GetChildren().Any(item => item.Key == SectionCertificat)) { 
                configuration.GetSection(SectionCertificat).Bind(certificatConfig);
                // With a private entry, its Path, File and Password all replace the defaults.
                if (certificatConfig.Any(k => k.Key == PrivateSubSectionCertificat)) { currentDirectory = certificatConfig[PrivateSubSectionCertificat].Path; defaultFileNamePrivateCertificat = certificatConfig[PrivateSubSectionCertificat].File; defaultPasswordPrivateCertificat = certificatConfig[PrivateSubSectionCertificat].Password; }
            }    
            // Loading throws if the file is missing or the password does not open it; only the
            // private key is returned.
            return new X509Certificate2(Path.Combine(currentDirectory, defaultFileNamePrivateCertificat), defaultPasswordPrivateCertificat).GetRSAPrivateKey();
        }
        public static RSA GetRSAFromWrongPrivateKey()
        { 
            RSA rsa = null;
            try
            {
                // Reads a fixed file from the process's current directory, not the content
                // directory, with a fixed password.
                rsa = new X509Certificate2(Path.Combine(Directory.GetCurrentDirectory(), "WrongCertificatValvidex.p12"), "mauvais").GetRSAPrivateKey();
            }
            catch (Exception e)
            {
                // The original exception type and stack are lost; only its message is kept.
                throw new Exception(e.Message);
            }

            return rsa;
        }

        public static RSA GetRSAFromPublicKey(IConfiguration configuration) {
            string directoryCertificats = Path.Combine(ValvidexUtilesTool.ContentDirectory(typeof(CertificatHelper)), "WebApi\\Web");
            if (configuration.GetChildren().Any(item => item.Key == SectionCertificat)) { 
                IDictionary<string, Certificat> certificatConfig = new Dictionary<string, Certificat>(); 
                configuration.GetSection(SectionCertificat).Bind(certificatConfig);
                // Once the section exists, a public entry with a non-empty Path is required,
                // otherwise ValvidexException is thrown; without the section, the defaults are
                // used.
                if (certificatConfig.Any(k => k.Key == PublicSubSectionSectionCertificat) && !String.IsNullOrEmpty(certificatConfig[PublicSubSectionSectionCertificat].Path)) 
                    { directoryCertificats = certificatConfig[PublicSubSectionSectionCertificat].Path; defaultFileNamePublicCertificat = certificatConfig[PublicSubSectionSectionCertificat].File; }
                else 
                    throw new ValvidexException(AucunCertificatException);
            }   
            // Only the public key is returned; no password is needed.
            return new X509Certificate2(Path.Combine(directoryCertificats, defaultFileNamePublicCertificat)).GetRSAPublicKey();
        
        }

        /// <summary>
        /// Defaults, which configuration overwrites as the methods run.
        /// </summary>
        private static string defaultFileNamePrivateCertificat = "privateCertificate.pfx";
        private static string defaultFileNamePublicCertificat = "publicCertificate.cer";
        private static string defaultPasswordPrivateCertificat = "<private-certificate-password>";
    }
}
