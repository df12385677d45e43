/*
 * Builds the node for a semicolon-separated argument list, with one reduction per item because the
 * rule is left recursive. Each reduction reads the list built so far from its first child's Tag
 * and appends the new item. The text therefore grows item by item into a single Arguments string.
 */
using System.Globalization;
using System.Reflection;
using Framework.Commun;

namespace ParseurDicoDR
{
    public class NoeudArgumentVariableBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_LISTEARGUMENTSPROPRIETECLASSEOULIEN_PROPRIETECLASSEOULIEN ||
                   regle == RuleConstantsEnum.RULE_LISTEARGUMENTSPROPRIETECLASSEOULIEN_SEMI_PROPRIETECLASSEOULIEN;
        }

        public BundleResult<Noeud> Construire(GOLD.Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            const int nbEnfantsNoeudArgPremier = 1;
            const int nbEnfantsNoeudArgNieme = 3;                       // nb enfants = argN-1 + ';' + argN
            var result = new BundleResult<Noeud>();
            // For the first item, the single child is the item token itself. Example: for A;B;C
            // this step gives "A".
            if (reduction.Count() == nbEnfantsNoeudArgPremier)
            {
                result.Result = new NoeudArgumentVariable
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Arguments = reduction.get_Data(0).ToString(),
                    Type = typeAttendu
                };
            }
            else if (reduction.Count() == nbEnfantsNoeudArgNieme)
            {
                // For later items, child 0 is the list reduced so far, child 1 is the semicolon
                // and child 2 is the new item. So "A" becomes "A;B", which then becomes "A;B;C".
                result.Result = new NoeudArgumentVariable
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Arguments = ObtenirNoeudArgumentVariableEncoursDeConstruction(reduction).Arguments +
                                ";" + reduction.get_Data(2).ToString(),
                    Type = typeAttendu
                };
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                  "Methode {0} : Le nombre d'enfants " +
                                                  "de la reduction ({1}) n'est pas celui attendu ({2} ou {3})",
                                                  MethodBase.GetCurrentMethod().Name,
                                                  reduction.Count(), nbEnfantsNoeudArgPremier, nbEnfantsNoeudArgNieme));
            }

            return result;
        }

        /// <summary>
        /// Takes the node that the previous reduction stored, through Compilateur, in the Tag of
        /// child 0.
        /// </summary>
        private static NoeudArgumentVariable ObtenirNoeudArgumentVariableEncoursDeConstruction(GOLD.Reduction reduction)
        {
            return (((((reduction.get_Data(0) as GOLD.Reduction).Tag as BundleResult<Noeud>).Result)) as NoeudArgumentVariable);
        }
    }
}
