using System.Collections.Generic;
using System.Linq;
using Framework.Commun;
using ParseurDicoDR;

namespace SELDANIX.Anomalies.Implementations
{
	/// <summary>
	/// Caches every value list of a declaration year by name, loading the whole set from the store
	/// when a name is missing.
	/// </summary>
	public class FournisseurParametrageListe : IFournisseurParametrageListe
	{
		/// <summary>
		/// Valide que le fournisseur est able à traiter le paramètre
		/// </summary>
		/// <param name="millesime">millesime traité pour la déclaration</param>
		/// <returns>true si le fournisseur est able de traiter le millesime en question</returns>
		public bool SaitTraiter(int millesime)
		{
			return millesime == millesimeTraite;
		}

		private Dictionary<string, ParametrageListe> dictionnaireParametrageListe = new Dictionary<string, ParametrageListe>();
		private IDataStoreParametrageListes dataStoreParametrageListe;
		private int millesimeTraite;

		public FournisseurParametrageListe(int millesime, IEnumerable<IDataStoreParametrageListes> dataStoreParametrageListe)
		{
			millesimeTraite = millesime;
			// The store is chosen once here; First throws if none handles this year.
			this.dataStoreParametrageListe = dataStoreParametrageListe.First(d => d.SaitTraiter(millesime));
		}

		/// <summary>
		/// retourne le paramétrage consolide pour une liste
		/// </summary>
		/// <param name="nomListe">nom de la liste</param>
		/// <returns>paramétrage</returns>
		public ParametrageListe ObtenirParametrageListe(string nomListe)
		{
			// An unknown name reloads the full set each time, and TryAdd keeps the first entry
			// stored under a name.
			if (!dictionnaireParametrageListe.ContainsKey(nomListe))
			{
				var result = dataStoreParametrageListe.ObtenirTousLesParametrageListe();
				foreach (var p in result.Result)
				{
					dictionnaireParametrageListe.TryAdd(p.Nom, p);
				}
			}
			// Throws KeyNotFoundException when the name is still absent after the reload.
			return dictionnaireParametrageListe[nomListe];
		}
	}
}
