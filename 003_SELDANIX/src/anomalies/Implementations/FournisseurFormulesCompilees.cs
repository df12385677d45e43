/*
 * Compiles and caches, per declaration and reference, the formulas found in the reference
 * settings, and records which references each compiled calculation uses.
 * ObtenirFormuleCompileePourReference compiles the calculation, greyed, mandatory and visible
 * formulas into a role-keyed dictionary and feeds listeDependances from the calculation.
 * ObtenirFormuleCompileeComboPourReference compiles combo-line formulas per screen.
 * ObtenirReferencesLiees reads the dependency set, so it only knows references whose calculation
 * was compiled earlier by this instance. Every compilation targets the 2019 vintage.
 */
using Framework.Commun;
using ParseurDicoDR;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SELDANIX.Anomalies.Implementations
{
    public class FournisseurFormulesCompilees : IFournisseurFormulesCompilees
    {
        private IFournisseurParametrageReferences fournisseurParametrageReferences;
        private IServiceProvider serviceProvider;
        // Un compilateur par compilation : une formule peut en compiler une autre pendant son analyse.
        private ICompilateur Compilateur
        {
            get
            {
                return serviceProvider.GetService(typeof(ICompilateur)) as ICompilateur;
            }
        }

        /// <summary>
        /// Declaration, then (screen, reference) with the screen part always "null", then role to
        /// compiled node; a null node means the reference has no formula for that role.
        /// </summary>
        private Dictionary<string, Dictionary<Tuple<string, string>, Dictionary<RoleFormuleEnum, Noeud>>> dicoFormulesCompilees = new Dictionary<string, Dictionary<Tuple<string, string>, Dictionary<RoleFormuleEnum, Noeud>>>();
        /// <summary>
        /// Declaration, then (screen, reference) with the real screen, then the compiled combo
        /// lines in settings order with failed lines left out.
        /// </summary>
        private Dictionary<string, Dictionary<Tuple<string, string>, List<Noeud>>> dicoFormulesComboCompilees = new Dictionary<string, Dictionary<Tuple<string, string>, List<Noeud>>>();
        /// <summary>
        /// One node per declaration/reference pair, compared ignoring case; each node lists the
        /// references its calculation uses and those whose calculation uses it.
        /// </summary>
        private HashSet<DependanceReference> listeDependances = new HashSet<DependanceReference>(new DependanceReferenceComparer());

        public FournisseurFormulesCompilees(IFournisseurParametrageReferences fournisseurParametrageReferences, IServiceProvider serviceProvider)
        {
            this.fournisseurParametrageReferences = fournisseurParametrageReferences;
            this.serviceProvider = serviceProvider;
            this.Initialiser();
        }

        /// <summary>
        /// Les formules sont compilées pour 2019, le seul millésime servi.
        /// </summary>
        public bool SaitTraiter(int millesime)
        {
            return millesime == 2019;
        }

        /// <summary>
        /// Two nodes are equal when declaration and reference match ignoring case, e.g. ("DR",
        /// "a1") and ("dr", "A1"); the hash adds both case-insensitive string hashes, which keeps
        /// it consistent with that equality and wraps silently on overflow.
        /// </summary>
        protected class DependanceReferenceComparer : IEqualityComparer<DependanceReference>
        {


            public bool Equals(DependanceReference x, DependanceReference y)
            {
                return
                    x.Reference.Declaration.Equals(y.Reference.Declaration, StringComparison.InvariantCultureIgnoreCase) &&
                    x.Reference.Reference.Equals(y.Reference.Reference, StringComparison.InvariantCultureIgnoreCase);
            }

            public int GetHashCode(DependanceReference obj)
            {
                return obj.Reference.Declaration.GetHashCode(StringComparison.InvariantCultureIgnoreCase) + obj.Reference.Reference.GetHashCode(StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// A null comparer stands for the type's default comparer. The hash XORs both item hashes,
        /// with null items counting as 0, so with identical comparers (x, y) and (y, x) share a
        /// hash yet remain unequal.
        /// </summary>
        protected class TupleEqualityComparer<T1, T2> : IEqualityComparer<Tuple<T1, T2>>
        {
            IEqualityComparer<T1> comparer1;
            IEqualityComparer<T2> comparer2;

            public TupleEqualityComparer(IEqualityComparer<T1> comparer1, IEqualityComparer<T2> comparer2)
            {

                this.comparer1 = comparer1 ?? EqualityComparer<T1>.Default;
                this.comparer2 = comparer2 ?? EqualityComparer<T2>.Default;
            }

            public bool Equals(Tuple<T1, T2> lhs, Tuple<T1, T2> rhs)
            {
                return comparer1.Equals(lhs.Item1, rhs.Item1) &&
                    comparer2.Equals(lhs.Item2, rhs.Item2);
            }

            public int GetHashCode(Tuple<T1, T2> tuple)
            {
                int hash1 = tuple.Item1 == null ? 0 : comparer1.GetHashCode(tuple.Item1);
                int hash2 = tuple.Item2 == null ? 0 : comparer2.GetHashCode(tuple.Item2);
                return hash1 ^ hash2;
            }
        }

        /// <summary>
        /// Compiles a reference on its first request only. Whatever screens are passed, the key
        /// uses screen "null", so after the first loop pass the key exists and later screens change
        /// nothing. A null list means { "null", "LSOC" }; an empty list skips the loop, and the
        /// final lookup then succeeds only if the reference was cached before.
        /// </summary>
        public Dictionary<RoleFormuleEnum, Noeud> ObtenirFormuleCompileePourReference(string declaration, List<string> ecrans, string reference)
        {


            ParametrageReferenceComplet dto = null;
            if (!dicoFormulesCompilees.ContainsKey(declaration))
            {
                dicoFormulesCompilees.Add(declaration, new Dictionary<Tuple<string, string>, Dictionary<RoleFormuleEnum, Noeud>>());
            }

            var ecranTraite = "null";
            if (ecrans == null)
            {
                ecrans = new List<string>() { "null", "LSOC" };
            }
            foreach (var ecran in ecrans)
            {
                if (!dicoFormulesCompilees[declaration].ContainsKey(Tuple.Create("null", reference)))
                {
                    ecranTraite = ecran;
                    // The entry is added before the settings lookup, so a reference without
                    // settings stays cached as an empty dictionary and is returned as such on
                    // later calls.
                    dicoFormulesCompilees[declaration].TryAdd(Tuple.Create("null", reference), new Dictionary<RoleFormuleEnum, Noeud>());
                    if (fournisseurParametrageReferences.ObtenirParametragePourReference(declaration, reference, out dto))
                    {
                        if (dto.FormuleCalcul != null)
                        {
                            // The calculation is compiled under the settings name and declared
                            // type, while the three condition formulas below use the reference and
                            // the boolean type.
                            var resultatFormuleCalcul = Compilateur.Compiler(2019, declaration, "null", dto.Nom, dto.FormuleCalcul, dto.Type);
                            if (resultatFormuleCalcul.IsOk)
                            {
                                dicoFormulesCompilees[declaration][Tuple.Create("null", reference)].Add(RoleFormuleEnum.Calcul, resultatFormuleCalcul.Result);
                                ///// extraction dependances
                                var extracteur = new Extracteur();
                                var referencesLiees = extracteur.ExtraireDependances(resultatFormuleCalcul.Result);
                                // When the root node already exists, Add returns false and
                                // TryGetValue returns the stored instance, so used references are
                                // appended to that node. For example, if A's calculation uses B
                                // and C, A gains B and C in ReferencesUtilisees, and B and C each
                                // gain A in ReferencesUtilisant.
                                var dependanceRacine = new DependanceReference() { Reference = new ReferenceLocalisee() { Declaration = declaration, Reference = reference } };
                                listeDependances.Add(dependanceRacine);
                                foreach (var reflocale in referencesLiees)
                                {
                                    if (listeDependances.TryGetValue(dependanceRacine, out DependanceReference dependanceRef))
                                    {
                                        dependanceRef.ReferencesUtilisees.Add(reflocale);
                                    }
                                    else
                                    {
                                        throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "la reference {0}.{1}, n'existe pas dans le hashset", dependanceRacine.Reference.Declaration, dependanceRacine.Reference.Reference));
                                    }

                                    var dependance2 = new DependanceReference() { Reference = reflocale };
                                    listeDependances.Add(dependance2);
                                    if (listeDependances.TryGetValue(dependance2, out DependanceReference dependanceRef2))
                                    {
                                        dependanceRef2.ReferencesUtilisant.Add(new ReferenceLocalisee() { Declaration = declaration, Reference = reference });
                                    }

                                }
                            }
                            else
                            {
                                // L'entrée vide est retirée : un nouvel appel recompile et redonne l'erreur.
                                dicoFormulesCompilees[declaration].Remove(Tuple.Create("null", reference));
                                throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "la compilation de la formule {0} \n\r a provoqué une erreur: {1}", dto.FormuleCalcul, resultatFormuleCalcul.Erreurs.First().Message));
                            }
                        }
                        else
                        {
                            dicoFormulesCompilees[declaration][Tuple.Create("null", reference)].Add(RoleFormuleEnum.Calcul, null);
                        }

                        // The greyed formula is stored under the Active role. For this role and
                        // the next two, a failed compilation stores nothing and the role is
                        // absent, while a missing formula stores null.
                        if (dto.FormuleGrise != null)
                        {
                            var resultat = Compilateur.Compiler(2019, declaration, "null", reference, dto.FormuleGrise, TypeReferenceEnum.Bool);
                            if (resultat.IsOk)
                            {
                                this.dicoFormulesCompilees[declaration][Tuple.Create("null", reference)].Add(RoleFormuleEnum.Active, resultat.Result);
                            }
                        }
                        else
                        {
                            this.dicoFormulesCompilees[declaration][Tuple.Create("null", reference)].Add(RoleFormuleEnum.Active, null);
                        }

                        if (dto.FormuleObligatoire != null)
                        {
                            var resultat = Compilateur.Compiler(2019, declaration, "null", reference, dto.FormuleObligatoire, TypeReferenceEnum.Bool);
                            if (resultat.IsOk)
                            {
                                this.dicoFormulesCompilees[declaration][Tuple.Create("null", reference)].Add(RoleFormuleEnum.Obligatoire, resultat.Result);
                            }
                        }
                        else
                        {
                            this.dicoFormulesCompilees[declaration][Tuple.Create("null", reference)].Add(RoleFormuleEnum.Obligatoire, null);
                        }

                        if (dto.FormuleVisible != null)
                        {
                            var resultat = Compilateur.Compiler(2019, declaration, "null", reference, dto.FormuleVisible, TypeReferenceEnum.Bool);
                            if (resultat.IsOk)
                            {
                                this.dicoFormulesCompilees[declaration][Tuple.Create("null", reference)].Add(RoleFormuleEnum.Visible, resultat.Result);
                            }
                        }
                        else
                        {
                            this.dicoFormulesCompilees[declaration][Tuple.Create("null", reference)].Add(RoleFormuleEnum.Visible, null);
                        }
                    }
                }
                else
                {
                    ecranTraite = "null";
                }
            }


            return this.dicoFormulesCompilees[declaration][Tuple.Create("null", reference)];
        }


        /// <summary>
        /// Compiles each screen's list the first time that screen is asked for, keyed by the real
        /// screen. The list returned is that of the last screen in ecrans, whether it was cached or
        /// not; a null list means { "null", "LSOC" }, so "LSOC" is returned.
        /// </summary>
        public List<Noeud> ObtenirFormuleCompileeComboPourReference(string declaration, List<string> ecrans, string reference)
        {

            ParametrageReferenceComplet dto = null;
            if (!dicoFormulesComboCompilees.ContainsKey(declaration))
            {
                dicoFormulesComboCompilees.Add(declaration, new Dictionary<Tuple<string, string>, List<Noeud>>());
            }
            var ecranTraite = "null";
            if (ecrans == null)
            {
                ecrans = new List<string>() { "null", "LSOC" };
            }
            foreach (var ecran in ecrans)
            {
                if (!dicoFormulesComboCompilees[declaration].ContainsKey(Tuple.Create(ecran, reference)))
                {
                    ecranTraite = ecran;
                    // As with role formulas, the empty list is cached before the settings lookup,
                    // so a reference without settings keeps an empty list for that screen.
                    dicoFormulesComboCompilees[declaration].TryAdd(Tuple.Create(ecran, reference), new List<Noeud>());
                    if (fournisseurParametrageReferences.ObtenirParametragePourReference(declaration, reference, out dto))
                    {
                        this.dicoFormulesComboCompilees.TryAdd(declaration, new Dictionary<Tuple<string, string>, List<Noeud>>());
                        this.dicoFormulesComboCompilees[declaration].TryAdd(Tuple.Create(ecran, reference), new List<Noeud>());
                        if (dto.FormulesCombo.Any())
                        {
                            foreach (var combo in dto.FormulesCombo)
                            {
                                var formule = BidouillesOutil.EliminerReferenceEDIFormuleCombo(combo.FormuleLigneCombo);
                                // A line that begins with '$' or contains Resultat (any case) is
                                // compiled as an expression. Any other text, even empty, is
                                // wrapped in double quotes and compiled as a string literal, e.g.
                                // Oui becomes "Oui".
                                var resultat = Compilateur.Compiler(2019, declaration, ecran, reference, formule.Any() && (formule.First() == '$' || formule.Contains("Resultat", StringComparison.OrdinalIgnoreCase)) ? formule : "\"" + formule + "\"", dto.Type);
                                if (resultat.IsOk)
                                {
                                    dicoFormulesComboCompilees[declaration][Tuple.Create(ecran, reference)].Add(resultat.Result);
                                }
                            }
                        }
                        else
                        {
                            // A single null element marks settings with no combo formula, unlike
                            // the empty list left when settings are missing or every line fails.
                            dicoFormulesComboCompilees[declaration][Tuple.Create(ecran, reference)].Add(null);
                        }
                    }
                }
                else
                {
                    ecranTraite = ecran;
                }
            }

            // Sans écran traité, la liste de l'écran "null" est rendue, vide si rien ne l'a remplie.
            dicoFormulesComboCompilees[declaration].TryAdd(Tuple.Create("null", reference), new List<Noeud>());
            return dicoFormulesComboCompilees[declaration][Tuple.Create(ecranTraite, reference)];
        }

        /// <summary>
        /// Gathers, for each given reference, what its calculation uses, which references use it,
        /// and what those users' calculations use. For example, if A uses B and D uses A and C,
        /// asking for A yields B, D, C and A itself. A reference without a node adds nothing, and
        /// the result set drops duplicates through ReferenceLocaliseeComparer.
        /// </summary>
        public HashSet<ReferenceLocalisee> ObtenirReferencesLiees(String declaration, List<string> references)
        {
            var retour = new HashSet<ReferenceLocalisee>(new ReferenceLocaliseeComparer());
            foreach (var uneReference in references)
            {
                // The lookup uses ordinal ==, so case must match the stored node exactly; two
                // matches cannot occur because the set already merges pairs that differ only in
                // case.
                var dependance = listeDependances.SingleOrDefault(dr => { return dr.Reference.Declaration == declaration && dr.Reference.Reference == uneReference; });
                if (dependance != null)
                {
                    foreach (var referenceUtilisee in dependance.ReferencesUtilisees)
                    {
                        retour.Add(referenceUtilisee);
                    }
                    var utilisant = dependance.ReferencesUtilisant;
                    foreach (var referenceUtilisant in utilisant)
                    {
                        retour.Add(referenceUtilisant);
                    }
                    foreach (var uneReferenceLocalisee in utilisant)
                    {
                        var dependanceCascade = listeDependances.SingleOrDefault(dr => { return dr.Reference.Declaration == uneReferenceLocalisee.Declaration && dr.Reference.Reference == uneReferenceLocalisee.Reference; });
                        if (dependanceCascade != null)
                        {
                            foreach (var referenceUtilisee in dependanceCascade.ReferencesUtilisees)
                            {
                                retour.Add(referenceUtilisee);
                            }
                        }
                    }
                }
            }
            return retour;
        }



        protected void CompilerToutesLesFormules()
        {


        }

        public void Initialiser()
        {

        }
    }
}
