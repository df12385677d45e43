using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CSharpx;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ParseurDicoDR;
using SELDANIX.Anomalies.Contrats;
using SELDANIX.Anomalies.Modeles;

namespace SELDANIX.Anomalies.Implementations
{
	/// <summary>
	/// Serves the anomaly definitions of a single declaration year, loaded lazily into a cache
	/// keyed by anomaly id.
	/// </summary>
	public class FournisseurParametrageAnomalies : IFournisseurParametrageAnomalies
	{
		private readonly IServiceProvider fournisseurServices;

		private readonly Dictionary<int, ParametrageAnomalie> dicoParametrageAnomalies = new Dictionary<int, ParametrageAnomalie>();
		private readonly int millesimeTraite;
		private string versionParametrage;

		#region constructeurs

		public FournisseurParametrageAnomalies(int millesime, IEnumerable<IDataStoreParametrageAnomalies> dataStoreParametrageAnomalies, IServiceProvider serviceProvider)
		{
			fournisseurServices = serviceProvider;
			millesimeTraite = millesime;
		}

		#endregion

		/// <summary>
		/// Valide que le fournisseur est able à traiter le paramètre
		/// </summary>
		/// <param name="millesime">millesime traité pour la déclaration</param>
		/// <returns>true si le fournisseur est able de traiter le millesime en question</returns>
		public bool SaitTraiter(int millesime)
		{
			return millesime == millesimeTraite;
		}

		public void Initialiser()
		{
			// The out value is discarded; the call is made only to fill the cache.
			ObtenirParametragePourToutesLesAnomalies(out var result);
			versionParametrage = ObtenirVersionParametrage();
		}

		private void ValoriserCacheParametrage()
		{
			// An empty cache triggers a load, so a store that returns no definitions or a failed
			// result is queried again on every lookup.
			if (dicoParametrageAnomalies.Count == 0)
			{
				// First throws if no registered data store handles this year.
				var bundleParametrage = fournisseurServices.GetServices<IDataStoreParametrageAnomalies>().First(f => f.SaitTraiter(millesimeTraite)).ObtenirListeParametrage();
				if (bundleParametrage.IsOk)
				{
					bundleParametrage.Result.ForEach(p =>
					{
						// Add throws on a duplicate id, which stops the fill partway.
						dicoParametrageAnomalies.Add(p.Id, p);
					});
				}
				versionParametrage = ObtenirVersionParametrage();
			}
		}


		/// <summary>
		/// retourne le paramétrage correspondant à une anomalie
		/// </summary>
		/// <param name="anomalieId">id de l'anomalie</param>
		/// <param name="parametrage">définition de l'anomalie</param>
		public bool ObtenirParametragePourAnomalie(int anomalieId, out ParametrageAnomalie parametrage)
		{
			ValoriserCacheParametrage();
			return dicoParametrageAnomalies.TryGetValue(anomalieId, out parametrage);
		}

		/// <summary>
		/// retourne toutes les anomalies
		/// </summary>
		/// <param name="parametrage">liste des anomalies</param>
		/// <returns>vrai si la liste est obtenue</returns>
		public bool ObtenirParametragePourToutesLesAnomalies(out IEnumerable<ParametrageAnomalie> parametrage)
		{
			ValoriserCacheParametrage();
			// Returns the live dictionary values, so a later Reinitialiser or reload changes what
			// the caller enumerates.
			parametrage = dicoParametrageAnomalies.Values;
			// Always true, because Values is never null, even when the cache is empty.
			return parametrage != null;
		}

		/// <summary>
		/// Retourne la version du paramétrage courant
		/// </summary>
		public string ObtenirVersionParametrageCourante() {
			if (string.IsNullOrEmpty(this.versionParametrage)) {
				this.versionParametrage = ObtenirVersionParametrage();
			}
			return this.versionParametrage;
		}

		public string ObtenirVersionParametrage()
		{
			var result = fournisseurServices.GetServices<IDataStoreParametrageAnomalies>().First(f => f.SaitTraiter(millesimeTraite)).ObtenirVersionBDDParametrage();
			// Takes the token after "VERSION=", made of word characters and dots; for
			// "VERSION=3.2.1" it yields "3.2.1".
			var regex = Regex.Match(result.Result, "VERSION=([\\w\\.]+)");
			if (regex.Groups.Count > 1)
			{
				return regex.Groups[1].Value;
			}
			// An empty string means no version marker was found; ObtenirVersionParametrageCourante
			// then queries the store again on the next call.
			return "";
		}

		public void ViderCache() { }

		/// <summary>
		/// reinitialise le paramétrage
		/// </summary>
		public void Reinitialiser()
		{
			// Only the definitions are cleared; the version is kept until the next fill overwrites
			// it.
			dicoParametrageAnomalies.Clear();
		}
	}
}
