using System;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudTauxBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_POURCENTEXP_PERCENT;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            var tailleReductionAttendu = 2;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == tailleReductionAttendu)
            {
                //Le percent est ignore dans la construction de l'arbre binaire car le parsing syntaxique de GOLD se charge de gerer l'ordonnacement des instructions
                resultat.Result = reduction.ObtenirNoeudEnfant(0);
            }
            else
            {
                resultat.AjouterErreur(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Le nombre d'enfants de la reduction ({0}) n'est pas celui attendu ({1})", reduction.Count(), tailleReductionAttendu));
            }

            return resultat;
        }
    }
}
