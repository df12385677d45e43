/*
 * Builds a NoeudEtatElement from a single-token reduction for the element-state rules. The token
 * text becomes Etat, and the node is always typed Chaine.
 */
using System.Globalization;
using System.Reflection;
using Framework.Commun;

namespace ParseurDicoDR
{
    public class NoeudEtatElementBuilder : INoeudBuilder
    {
        public BundleResult<Noeud> Construire(GOLD.Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            const int nbEnfantsNoeud = 1;
            var result = new BundleResult<Noeud>();
            // Any other child count yields an error result.
            if (reduction.Count() == nbEnfantsNoeud)
            {
                object valeur = reduction.get_Data(0);
                // Unlike the other builders, this one does not fill in Declaration, Ecran and
                // Reference, and it ignores typeAttendu.
                result.Result = new NoeudEtatElement
                {
                    Etat = valeur.ToString(),
                    Type = TypeReferenceEnum.Chaine
                };
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                  "Methode {0} : Le nombre d'enfants " +
                                                  "de la reduction ({1}) n'est pas celui attendu ({2})",
                                                  MethodBase.GetCurrentMethod().Name,
                                                  reduction.Count(), nbEnfantsNoeud));
            }

            return result;
        }

        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Accepts every rule from ELEMENTINVISIBLE to ELEMENTNONOBLIGATOIRE inclusive, so it
            // depends on their order in RuleConstantsEnum.
            if (RuleConstantsEnum.RULE_GRISEVISIBLEOBLIGATOIRE_ELEMENTINVISIBLE <= regle &&
                regle <= RuleConstantsEnum.RULE_GRISEVISIBLEOBLIGATOIRE_ELEMENTNONOBLIGATOIRE)
            {
                return true;
            }
            return false;
        }
    }
}
