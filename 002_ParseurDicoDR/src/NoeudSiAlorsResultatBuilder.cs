/*
 * Builds the conditional-instruction node from a six-item reduction, taking the condition from
 * item 1 and the instruction from item 4.
 */
using System;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudSiAlorsResultatBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_SIALORSFINEXP_SI_ALORS_RESULTAT_FIN;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            //Il s'agit du si alors en tant qu'element jouable dans la liste des instructions
            var tailleReductionAttendu = 6;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            // ObtenirNoeudEnfant reads nodes already attached to the child reductions, so items 1
            // and 4 must have been built before this reduction.
            if (reduction.Count() == tailleReductionAttendu)
            {
                // Only Condition, Instruction and Type are set, with Type taken from typeAttendu.
                // Declaration, Ecran and Reference keep their defaults, unlike in the other
                // conditional builders.
                resultat.Result = new NoeudSiAlorsResultat()
                {
                    Condition = reduction.ObtenirNoeudEnfant(1),
                    Instruction = reduction.ObtenirNoeudEnfant(4),
                    Type = typeAttendu
                };
            }
            else
            {
                resultat.AjouterErreur(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Le nombre d'enfants de la reduction ({0}) n'est pas celui attendu ({1})", reduction.Count(), tailleReductionAttendu));
            }

            return resultat;
        }
    }
}
