/*
 * Evaluates compiled formula trees for one millesime. Each node goes to the first registered
 * visitor that accepts it, and each successful node value is stored in the value provider.
 * Visitors receive this evaluator and call Evaluer(Noeud) again for their sub-expressions, so
 * recursion and storage both go through it. The reference-level overload evaluates the
 * calculation, greyed, mandatory, visible and combo formulas and merges their errors. The top
 * overload first stores the entered screen values, then loads the formulas, evaluates them and
 * turns the returned markers into flags.
 */
using Framework.Commun;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ParseurDicoDR
{
    public class Evaluateur : IEvaluateur, IStrategieMillesime
    {
        /// <summary>
        /// Deferred LINQ query: the millesime filter runs again each time it is enumerated, and the
        /// registration order is kept.
        /// </summary>
        private readonly IEnumerable<IVisiteurNoeud> visiteursSpecialises;
        private readonly int millesimeTraite;
        private readonly IFournisseurValeurs fournisseurValeurs;
        private readonly IFournisseurParametrageReferences fournisseurParametrage;
        private readonly IFournisseurFormulesCompilees fournisseurFormulesCompilees;

        public Evaluateur(int millesime,
                          IEnumerable<IFournisseurValeurs> fournisseurValeurs,
                          IEnumerable<IFournisseurParametrageReferences> fournisseurParametrage,
                          IFournisseurFormulesCompilees fournisseurFormulesCompilees,
                          IFournisseurValeursCrud fournisseurValeursCrud,
                          IEnumerable<IVisiteurNoeud> visiteursNoeuds)
        {
            this.millesimeTraite = millesime;
            // Value and configuration providers are chosen for the millesime passed; First throws
            // if none accepts it.
            this.fournisseurValeurs = fournisseurValeurs.First(f => f.SaitTraiter(millesime));
            this.fournisseurParametrage = fournisseurParametrage.First(f => f.SaitTraiter(millesime));
            this.fournisseurFormulesCompilees = fournisseurFormulesCompilees;

            // Visitors that do not implement IStrategieMillesime are kept for every millesime. The
            // others are kept only when SaitTraiter(millesime) is true.
            visiteursSpecialises = visiteursNoeuds.Where(v => !(v is IStrategieMillesime) || (v is IStrategieMillesime && (v as IStrategieMillesime).SaitTraiter(millesime)));
        }

        public BundleResult<object> Evaluer(Noeud noeud)
        {
            // A null node, such as an absent branch, gives an empty bundle rather than an
            // exception.
            if (noeud == null)
            {
                return new BundleResult<object>();
            }

            try
            {
                // The first accepting visitor wins, so order matters when two visitors accept the
                // same node type. First throws InvalidOperationException when no visitor accepts,
                // and the catch below wraps that.
                BundleResult<object> res = visiteursSpecialises.First(v => v.SaitVisiter(noeud)).Visiter(noeud, this);
                if (res.IsOk)
                {
                    // Only successful results are stored, under the node's own Declaration and
                    // Reference. Nested nodes reached through visitors are stored as well.
                    fournisseurValeurs.MemoriserValeur(new ReferenceValorisee { Declaration = noeud.Declaration, Reference = noeud.Reference, ValeurCalcul = res.Result });
                }

                return res;
            }
            catch (Exception e)
            {
                // Only the node type and the message survive the wrapping. Exceptions raised by
                // nested Evaluer calls are wrapped again at each level.
                throw new ApplicationException(string.Format("Noeud concerné : {0}; Message : {1}", noeud.GetType(), e.Message));
            }
        }

        public BundleResult<Dictionary<RoleFormuleEnum, object>> Evaluer(String declaration, String reference, Dictionary<RoleFormuleEnum, Noeud> dicoFormulesCompilees, List<Noeud> listeNoeudsLignesCombo)
        {
            BundleResult<Dictionary<RoleFormuleEnum, object>> res = new BundleResult<Dictionary<RoleFormuleEnum, object>> { Result = new Dictionary<RoleFormuleEnum, object>() };
            BundleResult<object> resultatEvaluationCalcul = new BundleResult<object>();
            BundleResult<object> resultatEvaluationGrise = new BundleResult<object>();
            BundleResult<object> resultatEvaluationObligatoire = new BundleResult<object>();
            BundleResult<object> resultatEvaluationVisible = new BundleResult<object>();

            if (fournisseurParametrage.EstReferenceSaisie(declaration, reference))
            {
                // The indexer throws KeyNotFoundException when there is no Calcul entry. A node
                // that is not a NoeudReferenceSaisie is passed as null.
                resultatEvaluationCalcul = fournisseurValeurs.ObtenirUneValeurSaisie(declaration, reference, dicoFormulesCompilees[RoleFormuleEnum.Calcul] as NoeudReferenceSaisie);
            }
            else
            {
                // An empty formula dictionary leaves the calculation result empty.
                if (dicoFormulesCompilees.Any())
                {
                    ReferenceValorisee valeurCalculee;
                    // The formula is evaluated when no stored value exists or when a non-null
                    // Calcul formula is present. A stored value is reused only when the Calcul
                    // formula is absent or null.
                    if (!fournisseurValeurs.ObtenirValeurCalculee(declaration, reference, out valeurCalculee) || (dicoFormulesCompilees.ContainsKey(RoleFormuleEnum.Calcul) && dicoFormulesCompilees[RoleFormuleEnum.Calcul] != null))
                    {
                        // With the Calcul key absent, the result is empty. A key mapped to null
                        // reaches Evaluer(null), which also returns empty.
                        resultatEvaluationCalcul = dicoFormulesCompilees.ContainsKey(RoleFormuleEnum.Calcul) ? Evaluer(dicoFormulesCompilees[RoleFormuleEnum.Calcul]) : new BundleResult<object>();
                    }
                    else
                    {
                        resultatEvaluationCalcul.Result = valeurCalculee.ValeurCalcul;
                    }
                }
            }

            // Active is evaluated only when the Calcul key exists with a null node. Otherwise the
            // result is the "ELEMENT_GRISE" marker. Example: Calcul mapped to a node gives the
            // marker whatever Active holds.
            resultatEvaluationGrise = dicoFormulesCompilees.ContainsKey(RoleFormuleEnum.Calcul) && dicoFormulesCompilees[RoleFormuleEnum.Calcul] == null ?
                                 (dicoFormulesCompilees.ContainsKey(RoleFormuleEnum.Active) ? Evaluer(dicoFormulesCompilees[RoleFormuleEnum.Active]) : new BundleResult<object>()) :
                                 new BundleResult<object>() { Result = "ELEMENT_GRISE" };
            resultatEvaluationObligatoire = dicoFormulesCompilees.ContainsKey(RoleFormuleEnum.Obligatoire) ? Evaluer(dicoFormulesCompilees[RoleFormuleEnum.Obligatoire]) : new BundleResult<object>();
            resultatEvaluationVisible = dicoFormulesCompilees.ContainsKey(RoleFormuleEnum.Visible) ? Evaluer(dicoFormulesCompilees[RoleFormuleEnum.Visible]) : new BundleResult<object>();
            BundleResult<List<string>> valeursLignesCombo = new BundleResult<List<string>> { Result = new List<string>() };

            // LINQ Any throws ArgumentNullException on a null list, so callers must pass an empty
            // list instead.
            if (listeNoeudsLignesCombo.Any())
            {
                foreach (Noeud noeudLigne in listeNoeudsLignesCombo)
                {
                    BundleResult<object> resultatLigne = Evaluer(noeudLigne);

                    if (resultatLigne.IsOk)
                    {
                        // A list result adds its non-null lines. Any other non-null result adds
                        // its ToString() text. A failing line adds only its error messages.
                        if (resultatLigne.Result is List<string>)
                        {
                            valeursLignesCombo.Result.AddRange((resultatLigne.Result as List<string>).Where(l => l != null));
                        }
                        else
                        {
                            if (resultatLigne.Result != null)
                            {
                                valeursLignesCombo.Result.Add(resultatLigne.Result.ToString());
                            }
                        }
                    }
                    else
                    {
                        resultatLigne.Erreurs.ForEach(e => valeursLignesCombo.AjouterErreur(e.Message));
                    }
                }
            }

            // All five roles are always present, so readers of res.Result can index them without
            // checking.
            res.Result.Add(RoleFormuleEnum.Calcul, resultatEvaluationCalcul.Result);
            res.Result.Add(RoleFormuleEnum.Active, resultatEvaluationGrise.Result);
            res.Result.Add(RoleFormuleEnum.Obligatoire, resultatEvaluationObligatoire.Result);
            res.Result.Add(RoleFormuleEnum.Visible, resultatEvaluationVisible.Result);
            res.Result.Add(RoleFormuleEnum.Combo, valeursLignesCombo.Result);

            // Errors from all five evaluations are merged, even when their results were already
            // recorded above.
            BundleResultOutil.TransfererErreurs(resultatEvaluationCalcul, res);
            BundleResultOutil.TransfererErreurs(resultatEvaluationGrise, res);
            BundleResultOutil.TransfererErreurs(resultatEvaluationObligatoire, res);
            BundleResultOutil.TransfererErreurs(resultatEvaluationVisible, res);
            BundleResultOutil.TransfererErreurs(valeursLignesCombo, res);
            return res;
        }

        public BundleResult<ReferenceValorisee> Evaluer(String declaration, List<ReferenceValorisee> ecransEtValeurs, String reference)
        {
            BundleResult<ReferenceValorisee> res = new BundleResult<ReferenceValorisee> { Result = new ReferenceValorisee() };
            // Only entered values are stored before evaluation, so formulas can read them. Other
            // entries in the list are ignored.
            if (ecransEtValeurs != null && ecransEtValeurs.Count > 0)
            {
                foreach (ReferenceValorisee valeur in ecransEtValeurs)
                {
                    if (fournisseurParametrage.EstReferenceSaisie(valeur) == true)
                    {
                        fournisseurValeurs.MemoriserValeur(valeur);
                    }
                }
            }
            // Formulas are looked up with null as the middle argument.
            Dictionary<RoleFormuleEnum, Noeud> dicoFormulesCompilees = fournisseurFormulesCompilees.ObtenirFormuleCompileePourReference(declaration, null, reference);
            List<Noeud> listeNoeudsLignesCombo = fournisseurFormulesCompilees.ObtenirFormuleCompileeComboPourReference(declaration, null, reference);
            BundleResult<Dictionary<RoleFormuleEnum, object>> resultatReference = Evaluer(declaration, reference, dicoFormulesCompilees, listeNoeudsLignesCombo);
            // On an error status the result keeps default values: a null ValeurCalcul and false
            // flags.
            if (resultatReference.Status != NiveauErreurEnum.Erreur)
            {
                ReferenceValorisee valeurSaisie = ecransEtValeurs?.FirstOrDefault(cellule => cellule.Reference == reference && cellule.Declaration == declaration);
                object valeurCalculPrecedente = null;

                if (valeurSaisie != null)
                {
                    valeurCalculPrecedente = valeurSaisie.ValeurCalcul;
                }

                // A null computed value falls back to the value the caller sent for this same
                // declaration and reference. That value is null when none was sent.
                res.Result.ValeurCalcul = resultatReference.Result[RoleFormuleEnum.Calcul] == null ? valeurCalculPrecedente : resultatReference.Result[RoleFormuleEnum.Calcul];
                // Each flag is true only when the role's result equals its marker string. Any
                // other value, including null, gives false.
                res.Result.ValeurGrise = resultatReference.Result[RoleFormuleEnum.Active] != null ? resultatReference.Result[RoleFormuleEnum.Active].Equals("ELEMENT_GRISE") : false;
                res.Result.ValeurObligatoire = resultatReference.Result[RoleFormuleEnum.Obligatoire] != null ? resultatReference.Result[RoleFormuleEnum.Obligatoire].Equals("ELEMENT_OBLIGATOIRE") : false;
                // ValeurVisible becomes true when the Visible formula returns "ELEMENT_INVISIBLE".
                res.Result.ValeurVisible = resultatReference.Result[RoleFormuleEnum.Visible] != null ? resultatReference.Result[RoleFormuleEnum.Visible].Equals("ELEMENT_INVISIBLE") : false;
                // Null if the Combo entry is not a List of strings, though the reference-level
                // overload always puts one there.
                res.Result.ValeursCombo = resultatReference.Result[RoleFormuleEnum.Combo] as List<string>;
            }

            BundleResultOutil.TransfererErreurs(resultatReference, res);
            return res;
        }

        /// <summary>
        /// An evaluator only handles the exact millesime it was built with.
        /// </summary>
        public bool SaitTraiter(int millesime)
        {
            return this.millesimeTraite == millesime;
        }
    }
}
