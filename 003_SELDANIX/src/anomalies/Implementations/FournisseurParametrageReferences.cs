/*
 * Loads every reference setting for one millesime from the matching data store at construction,
 * adds kind flags to each one's type, and indexes them by declaration, then by a ("null", name)
 * key. EstReferenceSaisie, EstReferenceRecursive and EstReferenceLien each read one entry through
 * ObtenirParametragePourReference and throw ArgumentException when it is missing.
 * ObtenirReferencesLiees walks the listeDependances set instead of the index. Reinitialiser
 * empties the index and reloads it from the store.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Framework.Commun;
using Newtonsoft.Json;
using ParseurDicoDR;
using SELDANIX.Anomalies.Contrats;
using SELDANIX.Anomalies.Modeles;

namespace SELDANIX.Anomalies.Implementations
{
	public class FournisseurParametrageReferences : IFournisseurParametrageReferences
	{

		/// <summary>
		/// Valide que le fournisseur est able à traiter le paramètre
		/// </summary>
		/// <param name="millesime">millesime traité pour la déclaration</param>
		/// <returns>true si le fournisseur est able de traiter le millesime en question</returns>
		public bool SaitTraiter(int millesime)
		{
			return millesimeTraite == millesime;
		}

		/// <summary>
		/// First throws InvalidOperationException when no store accepts the millesime. Field
		/// initialisers run before this body, so dicoReferences exists when Initialiser fills it,
		/// and it is already filled when handed to BidouillesOutil.
		/// </summary>
		public FournisseurParametrageReferences(int millesime, IEnumerable<IDataStoreParametrage> dataStoreParametrage, IExtracteur extracteurDependances)
		{
			millesimeTraite = millesime;
			this.dataStoreParametrage = dataStoreParametrage.First(f => f.SaitTraiter(millesime));
			this.extracteurDependances = extracteurDependances;
			Initialiser();
			BidouillesOutil.ObtenirDonneesMappees(dicoReferences);
		}

		/// <summary>
		/// Maps the stored reference type onto TypeReferenceEnum flags; any value not listed maps
		/// to NonDefini.
		/// </summary>
		private static TypeReferenceEnum Convertir(TypeReferenceReelEnum valeur)
		{
			switch (valeur)
			{
				case TypeReferenceReelEnum.Calcule:
					return TypeReferenceEnum.Different | TypeReferenceEnum.NonDemarrage | TypeReferenceEnum.ReferenceLiaisonHorsTableau;
				case TypeReferenceReelEnum.DependantCalculEtEcran:
				case TypeReferenceReelEnum.DependantCalcule:
					return TypeReferenceEnum.ReferenceLiaisonHorsTableau;
				case TypeReferenceReelEnum.DependantCalcules:
					return TypeReferenceEnum.Nominative;
				case TypeReferenceReelEnum.DependantEcran:
					return TypeReferenceEnum.ReferenceLiaisonHorsTableau;
				case TypeReferenceReelEnum.DependantEcranEtDeclaration:
				case TypeReferenceReelEnum.DependanteDeclaration:
				case TypeReferenceReelEnum.DependantNonCalcule:
					return TypeReferenceEnum.NonDemarrage | TypeReferenceEnum.ReferenceLiaisonHorsTableau;
				case TypeReferenceReelEnum.EnErreur:
					return TypeReferenceEnum.Deprecie;
				case TypeReferenceReelEnum.NonApplicable:
					return TypeReferenceEnum.NonDefini;
				case TypeReferenceReelEnum.NonValue:
				case (TypeReferenceReelEnum)10:
				case (TypeReferenceReelEnum)12:
				case (TypeReferenceReelEnum)13:
				case (TypeReferenceReelEnum)15:
					return TypeReferenceEnum.Tableau;
				case TypeReferenceReelEnum.NonValueEcran:
					return (TypeReferenceEnum)12;
				case TypeReferenceReelEnum.ReferenceLien:
					return TypeReferenceEnum.ReferenceLiaisonHorsTableau;
				case TypeReferenceReelEnum.ReferenceLienGenere:
					return TypeReferenceEnum.Tableau | TypeReferenceEnum.TypeSaisie;
			}
			return TypeReferenceEnum.NonDefini;
		}


		private ParseurDicoDR.IDataStoreParametrage dataStoreParametrage;
		private readonly int millesimeTraite;
		private IExtracteur extracteurDependances;
		/// <summary>
		/// Outer keys ignore case under the current culture, so "dr1" and "DR1" share one entry;
		/// each inner dictionary is keyed by the pair ("null", reference name).
		/// </summary>
		private Dictionary<string, Dictionary<Tuple<string, string>, ParametrageReferenceComplet>> dicoReferences = new Dictionary<string, Dictionary<Tuple<string, string>, ParametrageReferenceComplet>>(StringComparer.Create(CultureInfo.CurrentCulture, true));

		/// <summary>
		/// Uses the same fixed "null" first item as the loading code; the inner comparer ignores
		/// case, so "a1" finds an entry stored as "A1". Returns false with parametrage null when
		/// either level is missing.
		/// </summary>
		public bool ObtenirParametragePourReference(string declaration, string reference, out ParametrageReferenceComplet parametrage)
		{
			parametrage = null;
			if (dicoReferences.ContainsKey(declaration))
			{
				if (dicoReferences[declaration].TryGetValue(new Tuple<string, string>("null", reference), out parametrage))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns true whenever the declaration is known, even if no name matches; the Where is
		/// lazy, so filtering happens only when the caller enumerates the result.
		/// </summary>
		public bool ObtenirParametrageReferencePourDeclaration(string declaration, string reference, out IEnumerable<ParametrageReference> parametrage)
		{
			parametrage = null;
			if (dicoReferences.ContainsKey(declaration))
			{
				parametrage = dicoReferences[declaration].Values.Where(p => p.Nom.Equals(reference, StringComparison.OrdinalIgnoreCase));
				return true;
			}
			return false;
		}
		public IEnumerable<ParametrageReferenceComplet> ObtenirTousLesParametrages()
		{
			return dicoReferences.SelectMany(p => p.Value.Values);
		}

		/// <summary>
		/// Its comparer treats two dependencies as equal when declaration and reference match
		/// ignoring case, so the set holds at most one entry per such pair.
		/// </summary>
		private HashSet<DependanceReference> listeDependances = new HashSet<DependanceReference>(new DependanceReferenceComparer());

		protected class DependanceReferenceComparer : IEqualityComparer<DependanceReference>
		{
			public bool Equals(DependanceReference x, DependanceReference y)
			{
				return x.Reference.Declaration.Equals(y.Reference.Declaration, StringComparison.InvariantCultureIgnoreCase)
					&& x.Reference.Reference.Equals(y.Reference.Reference, StringComparison.InvariantCultureIgnoreCase);
			}

			public int GetHashCode(DependanceReference obj)
			{
				unchecked
				{
					// Both hashes use the same ignore-case mode as Equals, so equal entries get
					// equal hashes; unchecked lets the sum wrap instead of throwing.
					return obj.Reference.Declaration.GetHashCode(StringComparison.InvariantCultureIgnoreCase)
						+ obj.Reference.Reference.GetHashCode(StringComparison.InvariantCultureIgnoreCase);
				}
			}
		}

		/// <summary>
		/// For each requested reference, gathers the references it uses, those that use it, and one
		/// level further the references used by each of those users. The set drops duplicates
		/// reached by several paths; references without an entry in listeDependances add nothing.
		/// </summary>
		public HashSet<ReferenceLocalisee> ObtenirReferencesLiees(string declaration, List<string> references)
		{
			var listeRetour = new HashSet<ReferenceLocalisee>(new ReferenceLocaliseeComparer());
			foreach (var uneReference in references)
			{
				// Matches with exact ==. Since the set keeps one entry per pair ignoring case, at
				// most one entry can match exactly, so SingleOrDefault does not meet two.
				var refLiee = listeDependances.SingleOrDefault(dr => dr.Reference.Declaration == declaration && dr.Reference.Reference == uneReference);
				if (refLiee != null)
				{
					foreach (var refUtilisee in refLiee.ReferencesUtilisees)
					{
						listeRetour.Add(refUtilisee);
					}
					var referencesUtilisantes = refLiee.ReferencesUtilisant;
					foreach (var refUtilisant in referencesUtilisantes)
					{
						listeRetour.Add(refUtilisant);
					}
					foreach (var uneReferenceLocalisee in referencesUtilisantes)
					{
						var refLiee2 = listeDependances.SingleOrDefault(dr => dr.Reference.Declaration == uneReferenceLocalisee.Declaration && dr.Reference.Reference == uneReferenceLocalisee.Reference);
						if (refLiee2 != null)
						{
							foreach (var refUtilisee in refLiee2.ReferencesUtilisees)
							{
								listeRetour.Add(refUtilisee);
							}
						}
					}
				}
			}

			return listeRetour;
		}

		/// <summary>
		/// retournes toutes les formules du systemes
		/// </summary>
		protected void ObtenirToutesLesFormules()
		{
			var f = dataStoreParametrage.ObtenirListeParametrage();
			foreach (var refe in f.Result)
			{
				// The kind flags are added to the data type read from the store, which the
				// builders and visitors type the reference nodes with.
				refe.Type |= Convertir(refe.TypeReference);
				// TryAdd creates the inner dictionary only for the first reference of a
				// declaration; later references reuse it.
				dicoReferences.TryAdd(refe.Declaration, new Dictionary<Tuple<string, string>, ParametrageReferenceComplet>(
					new TupleEqualityComparer<string, string>(StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase))
				);
				// When a name appears twice for a declaration, ignoring case, TryAdd keeps the
				// first entry and drops the later one.
				dicoReferences[refe.Declaration].TryAdd(new Tuple<string, string>("null", refe.Nom), ParametrageReferenceOutil.CreerInstance(refe));
			}
		}

		protected class TupleEqualityComparer<T1, T2>
			: IEqualityComparer<Tuple<T1, T2>>
		{
			IEqualityComparer<T1> comparer1;
			IEqualityComparer<T2> comparer2;

			public TupleEqualityComparer(IEqualityComparer<T1> comparer1, IEqualityComparer<T2> comparer2)
			{
				// A null comparer falls back to the type's default equality.
				this.comparer1 = comparer1 ?? EqualityComparer<T1>.Default;
				this.comparer2 = comparer2 ?? EqualityComparer<T2>.Default;
			}
			public bool Equals(Tuple<T1, T2> lhs, Tuple<T1, T2> rhs)
			{
				return comparer1.Equals(lhs.Item1, rhs.Item1)
					&& comparer2.Equals(lhs.Item2, rhs.Item2);
			}

			/// <summary>
			/// XORs the item hashes and skips null items, so equal tuples hash alike. For example
			/// hashes 5 and 3 give 6, and two items with the same hash give 0.
			/// </summary>
			public int GetHashCode(Tuple<T1, T2> tuple)
			{
				unchecked
				{
					int hash = 0;
					if (tuple.Item1 != null)
					{
						hash ^= comparer1.GetHashCode(tuple.Item1);
					}
					if (tuple.Item2 != null)
					{
						hash ^= comparer2.GetHashCode(tuple.Item2);
					}
					return hash;
				}
			}
		}

		/// <summary>
		/// récupère tous le parametrages
		/// </summary>
		public void Initialiser()
		{
			// Adds to the current index without clearing it; with TryAdd, a second call keeps the
			// existing entries.
			ObtenirToutesLesFormules();
		}

		public bool EstReferenceSaisie(ReferenceValorisee referenceValorisee)
		{
			return EstReferenceSaisie(referenceValorisee.Declaration, referenceValorisee.Reference);
		}

		/// <summary>
		/// vérifie qu'une reference est saisie
		/// </summary>
		/// <param name="declaration">la declaration</param>
		/// <param name="reference">nom de la reference</param>
		public bool EstReferenceSaisie(string declaration, string reference)
		{
			if (ObtenirParametragePourReference(declaration, reference, out var v))
			{
				// A reference counts as entered when its calculation formula is null or empty.
				return String.IsNullOrEmpty(v.FormuleCalcul);
			}
			throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la reference {0} n'existe pas pour la declaration {1}", reference, declaration));
		}

		/// <summary>
		/// Vérifie si une reference est rcursive (dépendante de l'ecran en cours)
		/// </summary>
		/// <param name="declaration">la declaration</param>
		/// <param name="ecrans">les ecrans</param>
		/// <param name="reference">nom de la reference</param>
		public bool EstReferenceRecursive(string declaration, List<string> ecrans, string reference)
		{
			// An empty list is given the single item "null" in place, so the caller's list changes
			// and the error message below has a first item.
			if (ecrans.Count == 0)
			{
				ecrans.Add("null");
			}

			foreach (var e in ecrans)
			{
				// For reference "A1", formula "A1+B2" matches while "XA1+B2" does not, since a
				// letter or digit next to the name blocks the match; an underscore does not.
				if (ObtenirParametragePourReference(declaration, reference, out var v))
				{
					// The reference is inserted into the pattern without escaping, so regex
					// characters in a name change the match. A field without a formula is not recursive.
					return v.FormuleCalcul != null && Regex.IsMatch(v.FormuleCalcul, String.Format(CultureInfo.InvariantCulture, "(?<![a-zA-Z0-9]){0}(?![a-zA-Z0-9])", reference)); //permet de vérifier si le mot est present dans l'expression literaire et que ce n'est pas une partie d'un mot
				}
			}
			throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la reference {0} n'existe pas pour la declaration {1} / ecran {2}", reference, declaration, ecrans.First()));
		}


		/// <summary>
		/// vérifie si la reference est un lien de ligne
		/// </summary>
		/// <param name="declaration">la declaration</param>
		/// <param name="reference">la reference</param>
		public bool EstReferenceLien(string declaration, string reference)
		{
			if (ObtenirParametragePourReference(declaration, reference, out var v))
			{
				// Exact equality, so a type that carries other flags as well does not count.
				return v.Type == TypeReferenceEnum.DependantCalcules;
			}
			throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la reference {0} n'existe pas pour la declaration {1}", reference, declaration));
		}

		/// <summary>
		/// reinitialise le paramétrage
		/// </summary>
		public void Reinitialiser()
		{
			// Clearing first lets entries removed from the store disappear; Initialiser alone
			// would keep them.
			dicoReferences.Clear();
			Initialiser();
		}
	}
}
