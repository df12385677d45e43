/*
 * Serves readiness endpoints for the anomaly service. A client sends its anomaly-parametrage
 * version and, in v2, its shared-database connection; on a mismatch the service saves the
 * connection taken from the request headers to connexionReference.json beside the assembly,
 * returns a warning, and kills the first process named Seldanix.anomalies after a short delay.
 * VerifierConcordanceInfoConnexion compares that stored file with the current headers and rewrites
 * it on each call. GenererInformationsConnexion reads the headers or falls back to local defaults.
 * ConfigurationSurveillance, read once in the constructor, decides whether versions must match
 * exactly or the service version only has to be at least the client's.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Framework.Asp.Controller;
using Framework.Commun;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SELDANIX.Anomalies.Contrats;

namespace SELDANIX.anomalies.Controllers
{
	using System.Diagnostics;
	using System.Globalization;
	using SELDANIX.Anomalies;
	using SELDANIX.IHMPAR;

	[Route("anomalies")]
	[AllowAnonymous]
	public class SurveillanceAnomaliesController : ValvidexController
	{
		private readonly IEnumerable<IFournisseurParametrageAnomalies> fournisseursParametrageAnomaliesEnregistres;
		private readonly IEnumerable<IFournisseurFormulesCompileesAnomalies> fournisseursFormulesCompileesAnomaliesEnregistres;
		private readonly IHttpContextAccessor accesseurContexte;
		private readonly ILogger logger;
		/// <summary>
		/// A snapshot taken at construction; later configuration changes are not seen by this
		/// instance.
		/// </summary>
		private readonly ConfigurationSurveillance configurationSurveillance;

		/// <summary>
		/// Win32 call that writes the short form of path into shortPath, limited to shortPathLength
		/// characters.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path,[MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath,int shortPathLength);

		[HttpGet("{millesime}/EstPret")]
		public BundleResult<string> EstPret(int millesime, [FromQuery] string versionClient)
		{
			BundleResult<string> resultat = new BundleResult<string>();
            // On a version match only "OK" is returned; nothing is written and no process is
            // stopped.
            if (this.VerifierConcordanceVersions(millesime, versionClient))
            {
                resultat.Result = "OK";
            }
            else
            {	
                // This replaces resultat, and the Result it carries is overwritten a few steps
                // later, so from this call only the out connection is used.
                resultat = this.GenererInformationsConnexion(out
                    ConnexionCommunReference connexionCommunReference);
                // The connection is non-null only when all three expected headers were present;
                // unlike EstPretv2, Repertoire is saved as received, without DecodeHexa.
                if (connexionCommunReference != null)
                {
	                // sauvegarder la connexion en fichier json
	                System.IO.File.WriteAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),"connexionReference.json"), JsonConvert.SerializeObject(connexionCommunReference));
                }
                
                var parametrageAnomalie =this.fournisseursParametrageAnomaliesEnregistres.First(f => f.SaitTraiter(millesime));
                var versionCourante = parametrageAnomalie.ObtenirVersionParametrageCourante();
                resultat.Result = String.Format("La version des anomalies courante pour le service ({0}) et celle du logiciel ne correspondent pas ({1}. Le service est en cours d'actualisation...)", versionCourante, versionClient);
                resultat.AjouterAvertissement(resultat.Result);
                // Fire-and-forget: the response returns at once, and the kill runs about two
                // seconds later on a continuation (500 ms in v2).
                Task.Delay(2000).ContinueWith(_ => this.AutoDetruire());
            }
			return resultat;
		}

		[HttpGet("v2/{millesime}/EstPret")]
		public BundleResult<string> EstPretv2(int millesime, [FromQuery] string versionClient)
		{
			BundleResult<string> resultat = null;
			
			// le service d'anomalie peut avoir été mis à jour avec un autre parametrage que celui de l'instance courante
			if(!this.VerifierConcordanceInfoConnexion())
			{
				// A connection mismatch short-circuits: the version check is skipped and the
				// process is stopped 500 ms later, even when the versions agree.
				resultat = new BundleResult<string>();
				resultat.Result = String.Format("Le service d'anomalies et le logiciel n'utilisent pas une base identique. Le service est en cours d'actualisation...)");
				resultat.AjouterAvertissement(resultat.Result);
				Task.Delay(500).ContinueWith(_ => this.AutoDetruire());
				return resultat;
			}
			
			if (this.VerifierConcordanceVersions(millesime, versionClient))
			{
				resultat = new BundleResult<string>();
				resultat.Result = "OK";
			}
			else
			{	
				resultat = this.GenererInformationsConnexion(out
					ConnexionCommunReference connexionCommunReference);
				if (connexionCommunReference != null)
				{
					this.logger.LogInformation("repertoire commun recu via header: {0}", connexionCommunReference.Repertoire);
					// This applies the same DecodeHexa step that VerifierConcordanceInfoConnexion
					// uses on the current headers, so saved and compared directories have the same
					// form.
					connexionCommunReference.Repertoire = Base64Conversions.DecodeHexa(connexionCommunReference.Repertoire);
					this.logger.LogInformation("repertoire base commun : {0}", connexionCommunReference.Repertoire);
					// sauvegarder la connexion en fichier json
					System.IO.File.WriteAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),"connexionReference.json"), JsonConvert.SerializeObject(connexionCommunReference));
				}
                
				var parametrageAnomalie =this.fournisseursParametrageAnomaliesEnregistres.First(f => f.SaitTraiter(millesime));
				var versionCourante = parametrageAnomalie.ObtenirVersionParametrageCourante();
				resultat.Result = String.Format("La version des anomalies courante pour le service ({0}) et celle du logiciel ne correspondent pas ({1}. Le service est en cours d'actualisation...)", versionCourante, versionClient);
				resultat.AjouterAvertissement(resultat.Result);
				Task.Delay(500).ContinueWith(_ => this.AutoDetruire());
			}
			return resultat;
		}

		private bool VerifierConcordanceVersions(int millesime, [FromQuery] string versionClient)
		{
			// First throws if no provider accepts the millesime, and nothing here catches it.
			var parametrageAnomalie = this.fournisseursParametrageAnomaliesEnregistres.First(f => f.SaitTraiter(millesime));
			var versionCourante = parametrageAnomalie.ObtenirVersionParametrageCourante();
			
			// Non-strict mode: a null versionClient fails Version.TryParse, and String.Compare
			// ranks any non-null string above null, so a missing client version is accepted.
			// Values with one component or more than four, such as 2019, also fail to parse and
			// fall back to case-insensitive string order.
			if (!this.configurationSurveillance.ComparaisonVersionStricte)
			{
				// Des versions numériques se comparent composante par composante (2019.10.0 suit 2019.9.0).
				return Version.TryParse(versionCourante, out var courante) && Version.TryParse(versionClient, out var client)
					? courante >= client
					: String.Compare(versionCourante, versionClient, ignoreCase: true) >= 0;
			}
			else
			{
				// Exact, case-sensitive equality, so a missing versionClient never matches.
				return versionCourante.Equals(versionClient);
			}
		}

		private bool VerifierConcordanceInfoConnexion()
		{
			// on compare le fichier référence (établi localement a la création du service ou a sa dernière mise a jour)
			// avec la configuration actuelle
			// cela permet de redéployer le service d'anomalies pour un nouveau millesime si les versions anomalies sont identiques
			// entre le logiciel a l'origine du filtre net et le service d'anomalies
			bool retour = true;
			// With no stored file the method returns true, so the first v2 call never fails on the
			// connection check.
			var dossierAssembly = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			ConnexionCommunReference connexionReference = null;
			if (System.IO.File.Exists(Path.Combine(dossierAssembly,"connexionReference.json")))
			{
				// lire la connexion reference stockee pour le service d'anomalies
				connexionReference = JsonConvert.DeserializeObject<ConnexionCommunReference>(System.IO.File.ReadAllText(Path.Combine(dossierAssembly,"connexionReference.json")));
				// The current connection comes from this request's headers; if they are
				// incomplete, connexionCourante is null and the result stays true.
				this.GenererInformationsConnexion(out var connexionCourante);
				if (connexionCourante != null)
				{
					connexionCourante.Repertoire = Base64Conversions.DecodeHexa(connexionCourante.Repertoire);
					// The file is rewritten with the current connection before comparing, so after
					// one mismatch the next call compares against the new values.
					System.IO.File.WriteAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),"connexionReference.json"), JsonConvert.SerializeObject(connexionCourante));
					// All four fields are compared without regard to case; Mono is the first Mono
					// header value, or "0" when that header is absent.
					retour = connexionReference.Serveur.Equals(connexionCourante.Serveur, StringComparison.OrdinalIgnoreCase) &&
					         connexionReference.Repertoire.Equals(connexionCourante.Repertoire, StringComparison.OrdinalIgnoreCase) &&
					         connexionReference.Mono.Equals(connexionCourante.Mono, StringComparison.OrdinalIgnoreCase) &&
					         connexionReference.Port.Equals(connexionCourante.Port, StringComparison.OrdinalIgnoreCase);

				}
			}
			return retour;
		}
		
		private BundleResult<string> GenererInformationsConnexion(out ConnexionCommunReference connexionCommunReference)
		{
			connexionCommunReference = null;
            var resultat = new BundleResult<string>();
			var dossier = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// The call's return value is ignored; the default repertoire is whatever text the call
			// left in this 255-character buffer.
			var lpszShortPath = new StringBuilder(255);
			GetShortPathName(dossier, lpszShortPath, lpszShortPath.Capacity);
			// valeurs fixes lorsque la méthode est appelée par la prog de paramétrage
			string serveur = "localhost";
			string port = "30052";
			string repertoire = lpszShortPath.ToString();
			// All three of IPserveur, Port and RepertoireCommun are required, and Mono is
			// optional. ASP.NET Core header lookups ignore case, so IPserveur and IPServeur name
			// the same header.
			if (this.accesseurContexte.HttpContext.Request.Headers != null &&
				this.accesseurContexte.HttpContext.Request.Headers.ContainsKey("IPserveur") &&
				this.accesseurContexte.HttpContext.Request.Headers.ContainsKey("Port") &&
				this.accesseurContexte.HttpContext.Request.Headers.ContainsKey("RepertoireCommun"))
			{
				serveur = this.accesseurContexte.HttpContext.Request.Headers["IPServeur"].ToString();
				port = this.accesseurContexte.HttpContext.Request.Headers["Port"].ToString();
				// The string[] binds as Format's own argument array, so {0} takes only the first
				// header value: values a and b give a.
				repertoire = string.Format(CultureInfo.InvariantCulture,"{0}",(string[])this.accesseurContexte.HttpContext.Request.Headers["RepertoireCommun"]);
				
				if (!this.accesseurContexte.HttpContext.Request.Headers.TryGetValue("Mono", out var isMono))
				{
					// isMono is a StringValues, and First() later takes its first entry.
					isMono = "0";
				}

				connexionCommunReference = new ConnexionCommunReference
				{
					Serveur = serveur, Port = port, Repertoire = repertoire, Mono = isMono.First()
				};
				
			}
			else
			{
				// When headers are missing, the out value stays null and Result holds a diagnostic
				// text instead.
				if (this.accesseurContexte.HttpContext.Request.Headers == null)
				{
					resultat.Result = "Aucun header recu dans la requete HTTP";
				}
				else
				{
					StringBuilder headers = new StringBuilder();
					headers.AppendFormat("Les headers attendus (IPserveur, Port, RepertoireCommun) ne sont pas tous pésents dans la requete. Liste des headers :");
					headers.AppendLine("");
					foreach (var entry in this.accesseurContexte.HttpContext.Request.Headers)
					{
						// Only the header names are listed, not their values.
						headers.AppendFormat(entry.Key);
						headers.AppendLine("");
					}

					resultat.Result = headers.ToString();
				}
			}
			return resultat;
		}

		private void AutoDetruire()
		{
			// Processes are found by name rather than by current process id; only the first match
			// is killed, and nothing happens when none is found.
			var processes = Process.GetProcessesByName("Seldanix.anomalies");
			if (processes.Any())
			{
				this.logger.LogInformation("auto destruction du service d'anomalies");
				processes.First().Kill();
			}
		}

		public SurveillanceAnomaliesController(IEnumerable<IFournisseurParametrageAnomalies> fournisseursParametrageAnomaliesEnregistres, IEnumerable<IFournisseurFormulesCompileesAnomalies> fournisseursFormulesCompileesAnomalies, IHttpContextAccessor accesseurContexte,
			IFournisseurConfigurationSurveillance fournisseurConfigurationSurveillance, ILoggerFactory logger)
		{
			this.fournisseursParametrageAnomaliesEnregistres = fournisseursParametrageAnomaliesEnregistres;
			this.fournisseursFormulesCompileesAnomaliesEnregistres = fournisseursFormulesCompileesAnomalies;
			this.accesseurContexte = accesseurContexte;
			this.logger = logger.CreateLogger("log");
			// The configuration provider is asked once, when the controller is built.
			this.configurationSurveillance = fournisseurConfigurationSurveillance.ObtenirConfigurationSurveillance();
		}
	}
}
