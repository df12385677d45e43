/*
 * Serves HTTP endpoints under anomalies that evaluate anomaly formulas against a declaration. For
 * its millesime, a request takes the first registered evaluator, parametrage provider, value
 * provider and compiled-formula provider whose SaitTraiter accepts it, and stores them in instance
 * fields. It then loads the declaration into the value provider, records the client-supplied
 * values, and compiles and evaluates each requested anomaly. The result is a JSON object that maps
 * each anomaly id to true or false, with evaluation errors and warnings copied into the bundle and
 * a timing summary added as an information entry. Two diagnostic GETs, both fixed to 2019, list
 * the anomalies for a screen or those whose formulas fail to compile.
 */
namespace SELDANIX.anomalies.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Text;
	using Framework.Asp.Controller;
	using Framework.Commun;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Http;
	using Microsoft.AspNetCore.Mvc;
	using Microsoft.Extensions.Logging;
	using Newtonsoft.Json.Linq;
	using ParseurDicoDR;
	using SELDANIX.Anomalies.Contrats;
	using SELDANIX.Anomalies.Modeles;
	using SELDANIX.IHMPAR.DONNEES.Modeles;
	using CSharpx;
	using System.Globalization;

	[Route("anomalies")]
	[AllowAnonymous]
	public class FormuleAnomaliesController : ValvidexController
	{
		/// <summary>
		/// All registered implementations are kept; each request selects one per kind by calling
		/// SaitTraiter with its millesime.
		/// </summary>
		private readonly IEnumerable<IEvaluateur> evaluateursEnregistres;
		private readonly IEnumerable<IFournisseurParametrageAnomalies> fournisseursParametrageAnomaliesEnregistres;
		private readonly IEnumerable<IFournisseurValeurs> fournisseursValeursEnregistres;
		private readonly IEnumerable<IFournisseurFormulesCompileesAnomalies> fournisseursFormulesCompileesAnomaliesEnregistres;
		/// <summary>
		/// These four are set at the start of EvaluerAnomaliesInterne and read only inside it, so
		/// they must be assigned before any evaluation step runs.
		/// </summary>
		private IEvaluateur evaluateur;
		private IFournisseurParametrageAnomalies fournisseurParametrageAnomalies;
		private IFournisseurValeurs fournisseurValeurs;
		private IFournisseurFormulesCompileesAnomalies fournisseurFormulesCompileesAnomalies;
		private readonly ILogger logger;
		
		/// <summary>
		///  permet de renvoyer la liste des anomalies dont le parsing déclenche une exception
		/// à utiliser pour vérifier la non régression syntaxique en analyse d'impact
		/// </summary>
		/// <returns></returns>
		[HttpGet("NonCompilables")]
		public BundleResult<IEnumerable<ParametrageAnomalie>> ObtenirAnomaliesNonCompilables()
		{
			var retour = new List<ParametrageAnomalie>();
			var resultat = new BundleResult<IEnumerable<ParametrageAnomalie>>{Result = retour};
			try
			{
				IEnumerable<ParametrageAnomalie> anomaliesAEvaluer;
				// The year is fixed to 2019 whatever the caller wants; if no provider accepts it,
				// First throws, and the outer catch reports that as an error message.
				fournisseursParametrageAnomaliesEnregistres.First(f => f.SaitTraiter(2019)).ObtenirParametragePourToutesLesAnomalies(out anomaliesAEvaluer);
				var fournisseurFormules = this.fournisseursFormulesCompileesAnomaliesEnregistres.First(f => f.SaitTraiter(2019));
				foreach(var anomalieAEvaluer in anomaliesAEvaluer)
				{
					try
					{
						// The compiled formula is discarded, because only whether compiling throws
						// matters; any exception adds the anomaly to the list and the loop moves
						// on to the next one.
						var formule = fournisseurFormules.ObtenirFormuleCompileePourAnomalie(anomalieAEvaluer.Id);
					}
					catch (Exception)
					{
						retour.Add(anomalieAEvaluer);
					}
				}
			}
			catch (Exception ex)
			{
				// A failure outside the per-anomaly loop still returns whatever was collected so
				// far, together with the message.
				resultat.AjouterErreur(ex.Message);
			}
			
			return resultat;
		}
	
		// Both controllers share the "anomalies" route: IsAlive is served by SurveillanceAnomaliesController only.
		[NonAction]
		public override System.Net.Http.HttpResponseMessage IsAlive() => base.IsAlive();

		[HttpGet("{nomEcran}")]
		public BundleResult<IEnumerable<ParametrageAnomalie>> Get(string nomEcran)
		{
			IEnumerable<ParametrageAnomalie> anomaliesAEvaluer;
			// Unlike NonCompilables, this call is not wrapped in try, so a failure here propagates
			// to the framework.
			fournisseursParametrageAnomaliesEnregistres.First(f => f.SaitTraiter(2019)).ObtenirParametragePourToutesLesAnomalies(out anomaliesAEvaluer);
			var resultat = new BundleResult<IEnumerable<ParametrageAnomalie>>();
			// The warning carries the current time, which gives the caller a liveness signal.
			resultat.AjouterAvertissement(string.Format(CultureInfo.InvariantCulture,"il est {0}, je suis en vie", DateTime.Now.ToLongTimeString()));
			// Keeps only the entries whose EcranSource matches exactly, ordered by CodeMetier
			// descending; Where and OrderByDescending are deferred, so filtering happens when the
			// result is enumerated.
			resultat.Result = anomaliesAEvaluer.Where(p => p.EcranSource == nomEcran).OrderByDescending(k => k.CodeMetier);
			return resultat;
		}

		
		public FormuleAnomaliesController(IEnumerable<IFournisseurParametrageAnomalies> fournisseursParametrageAnomaliesEnregistres,
						IEnumerable<IFournisseurFormulesCompileesAnomalies>	fournisseursFormulesCompileesAnomaliesEnregistres,
						IEnumerable<IFournisseurValeurs> fournisseurValeursEnregistres,
						IEnumerable<IEvaluateur> evaluateursEnregistres,
						ILoggerFactory logger)
		{
			// Every logger this controller creates uses the category name log.
			this.logger = logger.CreateLogger("log");
			this.evaluateursEnregistres = evaluateursEnregistres;
			this.fournisseursParametrageAnomaliesEnregistres = fournisseursParametrageAnomaliesEnregistres;
			this.fournisseursValeursEnregistres = fournisseurValeursEnregistres;
			this.fournisseursFormulesCompileesAnomaliesEnregistres = fournisseursFormulesCompileesAnomaliesEnregistres;
		}

		[HttpPost]
		[Route("{millesime}")]
		public BundleResult<JObject> EvaluerAnomalies([FromBody] AnomalieData anomaliesAEvaluer, int millesime)
		{
			return this.EvaluerAnomaliesInterne(anomaliesAEvaluer, millesime);
		}

		/// <summary>
		/// Same code path as the unversioned route; only the URL differs.
		/// </summary>
		[HttpPost]
		[Route("v2/{millesime}")]
		public BundleResult<JObject> EvaluerAnomaliesV2([FromBody] AnomalieData anomaliesAEvaluer, int millesime)
		{
			return this.EvaluerAnomaliesInterne(anomaliesAEvaluer, millesime);
		}

		private BundleResult<JObject> EvaluerAnomaliesInterne(AnomalieData anomaliesAEvaluer, int millesime)
		{
			// These First calls sit outside the try, so an unsupported millesime throws
			// InvalidOperationException to the framework instead of returning an error bundle.
			this.evaluateur = this.evaluateursEnregistres.First(e => e.SaitTraiter(millesime));
			this.fournisseurParametrageAnomalies = this.fournisseursParametrageAnomaliesEnregistres.First(f => f.SaitTraiter(millesime));
			this.fournisseurValeurs = this.fournisseursValeursEnregistres.First(f => f.SaitTraiter(millesime));
			this.fournisseurFormulesCompileesAnomalies = this.fournisseursFormulesCompileesAnomaliesEnregistres.First(f => f.SaitTraiter(millesime));
			var retour = new BundleResult<JObject>();
			try
			{
				var debut = DateTime.Now;
				// Initialisation from the declaration runs before MemoriserValeur, so the client
				// values are recorded after the loaded data.
				this.fournisseurValeurs.Initialiser(anomaliesAEvaluer.Declaration);
				var postInitFournisseurValeur = DateTime.Now;
				List<ResultatAnomalie> resultats = new List<ResultatAnomalie>();
				// Valeurs may be null; each property is stored under its class name and property
				// name.
				if (anomaliesAEvaluer.Valeurs != null)
				{
					foreach (ValeurFournie v in anomaliesAEvaluer.Valeurs)
					{
						foreach (Propriete p in v.Proprietes)
						{
							this.fournisseurValeurs.MemoriserValeur(v.Classe, p.Nom, p.Valeur);
						}
					}
				}

				var debutCalcul = DateTime.Now;

				// pour monitoring performance (temps de compilation)
				var chrono = new Stopwatch();
				long chronoCompilation = 0;
				
				foreach (var anomalieId in anomaliesAEvaluer.Anomalies)
				{
					// Only fetching the compiled formula is timed per anomaly, and the sum feeds
					// the compilation figure of the summary.
					chrono.Restart();
					var racine = this.fournisseurFormulesCompileesAnomalies.ObtenirFormuleCompileePourAnomalie(anomalieId);
					chrono.Stop();
					chronoCompilation += chrono.ElapsedMilliseconds;
					var tmp = this.evaluateur.Evaluer(racine);
					// A failed evaluation still adds a result entry; only Erreur and Avertissement
					// messages are copied, and other levels are dropped.
					if (!tmp.IsOk)
					{
						tmp.Erreurs.Where(e => e.Gravite == NiveauErreurEnum.Erreur)
							.ForEach(e => { retour.AjouterErreur(e.Message); });
						tmp.Erreurs.Where(e => e.Gravite == NiveauErreurEnum.Avertissement)
							.ForEach(e => { retour.AjouterAvertissement(e.Message); });
					}

					ParametrageAnomalie param;
					// The null-conditional param?.Formule covers a missing parametrage by leaving
					// Formule null.
					this.fournisseurParametrageAnomalies.ObtenirParametragePourAnomalie(anomalieId,out param);

					// Convert.ToBoolean gives false for a null result and throws on a value it
					// cannot convert, which ends the batch in the catch.
					resultats.Add(new ResultatAnomalieAvecInfos { Id = anomalieId, Valeur = System.Convert.ToBoolean(tmp.Result, CultureInfo.InvariantCulture), Formule = param?.Formule});
				}

				// The JSON is built by hand with unquoted keys, which Json.NET accepts: ids 12 and
				// 15 give {12:true,15:false}. An empty Anomalies list gives "{" trimmed and
				// closed, that is {}.
				StringBuilder sb = new StringBuilder();
				sb.Append("{");
				foreach (var a in resultats)
				{
					sb.Append(String.Format(CultureInfo.InvariantCulture, "{0}:{1},", a.Id, a.Valeur ? "true" : "false"));
				}

				var jsonValeurs = sb.ToString().TrimEnd(',');
				jsonValeurs = jsonValeurs + "}";
				retour.Result = JObject.Parse(jsonValeurs);
				var fin = DateTime.Now;
				// The summary's evaluation span runs from debutCalcul to fin, so it includes the
				// compilation time reported separately, and its base-retrieval span covers the
				// value provider's initialisation.
				retour.Erreurs.Add(new Erreur
				{
					Gravite = NiveauErreurEnum.Information,
					Message = string.Format(CultureInfo.InvariantCulture, "debut : {0} - fin : {1} - duree : {2} ms pour {3} formules dont \n\r{4} ms pour la recuperation des donnees en base \n\r {5} ms pour l'evaluation \n\r {6} ms pour la compilation"
					, debut.ToLongTimeString(), fin.ToLongTimeString(), (fin - debut).TotalMilliseconds, anomaliesAEvaluer.Anomalies.Count
					, (postInitFournisseurValeur - debut).TotalMilliseconds, (fin - debutCalcul).TotalMilliseconds, chronoCompilation)
				});
				return retour;
			}
			catch (Exception ex)
			{
				// La pile d'appels reste dans le journal du service, l'appelant n'en reçoit que le message.
				this.logger.LogError(ex, "évaluation des anomalies");
				// Any exception ends the whole batch: results already computed stay in the local
				// list and are never returned.
				retour.AjouterErreur(string.Format(CultureInfo.InvariantCulture,"une exception s'est produite : {0}", ex.Message));
				return retour;
			}

		}
	}
}
