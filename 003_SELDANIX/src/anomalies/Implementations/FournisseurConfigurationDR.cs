/*
 * Builds the two Firebird connection strings used by the anomaly service by filling #…#
 * placeholders in configured templates. ObtenirChaineConnnexionDossier fills the per-folder string
 * from request headers (host, port, folder directory, server type). ObtenirChaineConnnexionCommun
 * takes the shared base's server, port, server type and directory from connexionReference.json
 * beside the assembly, or from configuration when that file is absent. Both go through
 * SubstituerValeurs for account, host and port. Every header-supplied value passes
 * VerifierValeurConnexion before it lands in a string.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using SELDANIX.Anomalies.Contrats;
using SELDANIX.IHMPAR;
using System.Linq;
using Microsoft.Extensions.Primitives;
using System.Reflection;
using System.IO;
using Newtonsoft.Json;

namespace SELDANIX.Anomalies.Implementations
{
    public class FournisseurConfigurationDR : IFournisseurConfiguration
    {
        protected IHttpContextAccessor accesseurContexte;
        protected IConfiguration configuration;

        /// <summary>
        /// Win32 call that writes the short (8.3) form of path into shortPath, within
        /// shortPathLength characters; ObtenirChaineConnnexionCommun uses it for a local
        /// shared-base directory.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(
        [MarshalAs(UnmanagedType.LPTStr)] string path,
        [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath,
        int shortPathLength);

        public FournisseurConfigurationDR(IConfiguration configuration, IHttpContextAccessor accesseurContexte)
        {
            this.accesseurContexte = accesseurContexte;
            this.configuration = configuration;
        }


        protected string SubstituerValeurs(string entree, IHeaderDictionary headers, string ipPServeur, string port)
        {
            string chaineRetour;

            string ipServeur = headers != null && headers.ContainsKey("IPserveur") ? headers["IPServeur"].ToString() : string.IsNullOrEmpty(ipPServeur) ? "127.0.0.1" : ipPServeur;
            string portServeur = headers != null && headers.ContainsKey("Port") ? headers["Port"].ToString() : string.IsNullOrEmpty(port) ? "30052" : port;
            // The check runs after the fallback chain, so a header value, an argument and a
            // default all meet the same rule.
            ipServeur = VerifierValeurConnexion(ipServeur, "IPServeur");
            portServeur = VerifierValeurConnexion(portServeur, "Port");

            // Le compte de connexion aux bases vient de la configuration (utilisateurFirebird, motDePasseFirebird).
            chaineRetour = entree.Replace("#USERNAME#", configuration["utilisateurFirebird"], StringComparison.InvariantCulture);
            chaineRetour = chaineRetour.Replace("#PASSWORD#", configuration["motDePasseFirebird"], StringComparison.InvariantCulture);
            chaineRetour = chaineRetour.Replace("#HOST#", ipServeur, StringComparison.InvariantCulture);
            chaineRetour = chaineRetour.Replace("#PORT#", portServeur, StringComparison.InvariantCulture);
            return chaineRetour;
        }

        /// <summary>
        /// Rejects any value containing ';', the separator between key=value pairs of a connection
        /// string, so a substituted value cannot add or override keys; null and every other value
        /// is returned unchanged.
        /// </summary>
        private static string VerifierValeurConnexion(string valeur, string nom)
        {
            if (valeur != null && valeur.IndexOf(';') >= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la valeur de {0} contient un caractère non autorisé dans une chaîne de connexion", nom));
            }
            return valeur;
        }

        public string ObtenirChaineConnnexionDossier()
        {
            string chaineRetour = configuration.GetConnectionString("FirebirdDossier");
            chaineRetour = SubstituerValeurs(chaineRetour, accesseurContexte.HttpContext.Request.Headers, null, null);
            // The string[] conversion of the header becomes the params array of string.Format, so
            // {0} takes its first value and any further values of the header are ignored.
            string repertoireDossier = string.Format(CultureInfo.InvariantCulture, "{0}", (string[])accesseurContexte.HttpContext.Request.Headers["RepertoireDossier"]);
            // Requests whose path contains anomalies/v<digits>/, e.g. /anomalies/v2/controle, send
            // the directory encoded and it is decoded here; other paths send it as plain text.
            if (EstRepertoireDossierEncodeBase64(accesseurContexte.HttpContext.Request.Path))
            {

                repertoireDossier = SELDANIX.IHMPAR.Base64Conversions.DecodeHexa(repertoireDossier);
            }

            // Without a Mono header the server type is "0"; with several values only the first is
            // used.
            if (!accesseurContexte.HttpContext.Request.Headers.TryGetValue("Mono", out StringValues isMono))
            {
                isMono = "0";
            };

            // The directory is inserted after SubstituerValeurs has run, so placeholder-like text
            // inside it is not expanded again, and it is checked after decoding, where a ';'
            // becomes visible.
            chaineRetour = chaineRetour.Replace("#REPERTOIREDOSSIER#", VerifierValeurConnexion(repertoireDossier, "RepertoireDossier"), StringComparison.InvariantCulture);
            // The client library is given relative to the working directory here, whereas the
            // shared-base string uses an absolute path in the assembly folder.
            chaineRetour = chaineRetour.Replace("#DLLCLIENT#", ".\\FBEMBED.DLL", StringComparison.InvariantCulture);
            chaineRetour = chaineRetour.Replace("#SERVERTYPE#", VerifierValeurConnexion(isMono.First(), "Mono"), StringComparison.InvariantCulture);

            return chaineRetour;
        }

        private bool EstRepertoireDossierEncodeBase64(string httpPath)
        {
            return Regex.IsMatch(httpPath, "anomalies/v[0-9]+/");
        }

        public string ObtenirChaineConnnexionCommun()
        {
            string chaineRetour, serveurCommun, portCommun;

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // A present settings file wins for server, port, server type and directory; without
            // it, serveurCommunReference and portCommunReference from configuration are used with
            // server type "1" and the assembly folder as directory.
            ConnexionCommunReference connexionCommun = null;
            if (File.Exists(Path.Combine(path, "connexionReference.json")))
            {
                connexionCommun = JsonConvert.DeserializeObject<ConnexionCommunReference>(File.ReadAllText(Path.Combine(path, "connexionReference.json")));
            }
            serveurCommun = connexionCommun == null ? (string)configuration.GetValue(typeof(string), "serveurCommunReference") : connexionCommun.Serveur;
            portCommun = connexionCommun == null ? (string)configuration.GetValue(typeof(string), "portCommunReference") : connexionCommun.Port;

            chaineRetour = configuration.GetConnectionString("FirebirdCommun");
            chaineRetour = chaineRetour.Replace("#SERVERTYPE#", connexionCommun != null ? connexionCommun.Mono : "1");
            chaineRetour = SubstituerValeurs(chaineRetour, null, serveurCommun, portCommun);

            var namefile = "COMMUN.FDB";
            var tmprepertoire = connexionCommun != null ? connexionCommun.Repertoire : path;

            var longPath = new StringBuilder(255);
            if (connexionCommun == null || connexionCommun.Mono.Equals("1", StringComparison.InvariantCulture) || connexionCommun.Serveur.Equals("localhost", StringComparison.OrdinalIgnoreCase) || connexionCommun.Serveur.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase))
            {
                GetShortPathName(tmprepertoire, longPath, longPath.Capacity);
            }
            else
            {
                longPath = new StringBuilder(tmprepertoire.TrimEnd('\\'));
            }


            chaineRetour = chaineRetour.Replace("#BASEREFERENCE#", longPath.ToString() + @"\" + namefile, StringComparison.InvariantCulture);
            chaineRetour = chaineRetour.Replace("#DLLCLIENT#", path + "\\FBEMBED.DLL", StringComparison.InvariantCulture);
            return chaineRetour;
        }

        /// <summary>
        /// Compares the requested version with the version field ignoring case; a null argument
        /// gives false.
        /// </summary>
        public bool SaitTraiter(string versionMicroService)
        {
            return this.version.Equals(versionMicroService, StringComparison.OrdinalIgnoreCase);
        }

        protected string version = string.Empty;
    }
}
