/*
 * Evaluates a reference whose value is computed. It first asks the value provider for a stored
 * result. Only when none exists does it fetch the compiled formulas for the reference, evaluate
 * the Calcul formula through the shared evaluator, and store the outcome back in the provider. A
 * later visit of the same declaration and reference can then reuse the stored value instead of
 * evaluating the formula again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
    // permet d'évaluer un noeud référence calculee
    public class VisiteurNoeudReferenceCalculee : VisiteurNoeudBase, IVisiteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;
        private IFournisseurFormulesCompilees fournisseurFormulescompilees;

        // construit une instance pour un visiteur de noeud référence calculee
        public VisiteurNoeudReferenceCalculee(int millesime, IFournisseurValeurs fournisseurValeurs, IFournisseurFormulesCompilees fournisseurFormulescompilees) : base(millesime)
        {
            this.fournisseurValeurs = fournisseurValeurs;
            this.fournisseurFormulescompilees = fournisseurFormulescompilees;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudReferenceCalculee;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            BundleResult<object> bundleRetour;

            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudReferenceCalculee noeudRefCalculee = noeudAVisiter as NoeudReferenceCalculee;

            ReferenceValorisee valeur;
            if (fournisseurValeurs.ObtenirValeurCalculee(noeudRefCalculee.Declaration, noeudRefCalculee.Reference, out valeur))
            {
                // A stored null, or the string "null", is replaced by the default value for the
                // node's type rather than returned as is.
                if (valeur.ValeurCalcul == null || valeur.ValeurCalcul.Equals("null"))
                {
                    bundleRetour = BidouillesOutil.ObtenirValeurParDefaut(noeudAVisiter.Type);
                }
                else
                {
                    bundleRetour = new BundleResult<object>() { Result = valeur.ValeurCalcul };
                }
            }
            else
            {
                // qd pas de formule de calcul on prend celle par défaut
                Dictionary<RoleFormuleEnum, Noeud> dicoFormules = fournisseurFormulescompilees.ObtenirFormuleCompileePourReference(noeudRefCalculee.Declaration, new List<string>() { "NULL", noeudRefCalculee.Ecran }, noeudRefCalculee.Reference);
                // Formulas are looked up for the screen list "NULL" plus the node's Ecran. The
                // dictionary indexer throws KeyNotFoundException when no Calcul role is returned.
                BundleResult<object> bundleEvaluationRef = evaluateur.Evaluer(dicoFormules[RoleFormuleEnum.Calcul]);

                if (bundleEvaluationRef.Status != NiveauErreurEnum.Fatal)
                {
                    // Fatal results are not stored, so they are evaluated again on every visit.
                    // For example, a first visit computing 42 stores it, and the next visit
                    // returns 42 from the provider without touching the formula.
                    fournisseurValeurs.MemoriserValeur(new ReferenceValorisee() { Declaration = noeudRefCalculee.Declaration, Reference = noeudRefCalculee.Reference, ValeurCalcul = bundleEvaluationRef.Result });
                }
                bundleRetour = bundleEvaluationRef;
            }

			return bundleRetour;
        }
    }
}
