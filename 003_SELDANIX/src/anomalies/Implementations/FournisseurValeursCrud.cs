/*
 * Caches RacineCrud values for one millesime, keyed by trimmed "declaration.reference" ignoring
 * case. Initialiser loads the roots for a string criterion from the store chosen at construction
 * and records the criterion only on success, so a failed load is retried later. ObtenirRacineCrud
 * loads by declaration on a miss, then answers from the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpx;
using Framework.Commun;
using ParseurDicoDR;
using SELDANIX.Anomalies.Contrats;
using SELDANIX.Anomalies.Modeles;

namespace SELDANIX.Anomalies.Implementations
{
	public class FournisseurValeursCrud : IFournisseurValeursCrud
	{

		public FournisseurValeursCrud(int millesime, IEnumerable<IDataStoreCrud> dataStoreCrud)
		{
			millesimeTraite = millesime;
			// First throws InvalidOperationException if no store accepts the millesime.
			this.dataStoreCrud = dataStoreCrud.First(d => d.SaitTraiter(millesimeTraite));
		}

		private int millesimeTraite;
		private IDataStoreCrud dataStoreCrud;
		private Dictionary<string, RacineCrud> dicoRacinesCrud = new Dictionary<string, RacineCrud>(StringComparer.InvariantCultureIgnoreCase);
		private HashSet<string> criteresCharges = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

		public void Initialiser<T>(T critere)
		{
			if (!(critere is string critereString))
			{
				throw new ArgumentException("le critere d'initalisation doit être de type string");
			}
			// Loads once per criterion: a criterion already loaded is not read again.
			if (!criteresCharges.Contains(critereString))
			{
				var valeursCrud = dataStoreCrud.ObtenirListeRacineCrud(critereString);
				if (valeursCrud.IsOk)
				{
					criteresCharges.Add(critereString);
					valeursCrud.Result.ForEach(r => MemoriserValeur(r));
				}
			}
		}

		/// <summary>
		/// Entries without a declaration or reference are skipped; a later value for a key replaces
		/// the earlier one. Example: " DR1 " and "A1 " give key "DR1.A1".
		/// </summary>
		public void MemoriserValeur(RacineCrud racineCrud)
		{
			if (racineCrud.Declaration != null && racineCrud.Reference != null)
			{
				var c = racineCrud.Declaration.Trim() + "." + racineCrud.Reference.Trim();
				if (!dicoRacinesCrud.ContainsKey(c))
				{
					dicoRacinesCrud.Add(c, racineCrud);
				}
				else
				{
					dicoRacinesCrud[c] = racineCrud;
				}
			}
		}

		public BundleResult<RacineCrud> ObtenirRacineCrud(string declaration, string reference)
		{
			// Both arguments must be non-null, since Trim is called on them.
			var cle = declaration.Trim() + "." + reference.Trim();
			if (!dicoRacinesCrud.ContainsKey(cle))
			{
				// Passes the declaration as the criterion; this has no effect once that declaration
				// has been loaded.
				Initialiser<string>(declaration);
			}

			if (dicoRacinesCrud.TryGetValue(cle, out var r))
			{
				return new BundleResult<RacineCrud> { Result = r };
			}
			// Not found is signalled by a bundle with no Result set.
			return new BundleResult<RacineCrud>();
		}

		public bool SaitTraiter(int millesime)
		{
			return millesimeTraite == millesime;
		}
	}
}
