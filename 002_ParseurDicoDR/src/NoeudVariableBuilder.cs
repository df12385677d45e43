/*
 * Wraps a single-token reduction in a NoeudVariable whose Valeur is the token's text and whose
 * type is the one the caller expects.
 */
using System;
using System.Reflection;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudVariableBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_VALUE_VARIABLE;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            var tailleReductionAttendu = 1;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == tailleReductionAttendu)
            {
                // Unlike the other builders, Valeur comes from the token text itself rather than
                // from a child node stored in a Tag.
                resultat.Result = new NoeudVariable()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Valeur = reduction.get_Data(0).ToString(),
                    Type = typeAttendu
                };
            }
            else
            {
                // The reported method name is found by reflection at run time and here is
                // Construire.
                resultat.AjouterErreur(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), tailleReductionAttendu));
            }

            return resultat;
        }
    }
}
