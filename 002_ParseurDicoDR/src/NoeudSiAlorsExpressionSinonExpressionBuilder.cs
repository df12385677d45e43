/*
 * Turns a seven-item conditional-expression reduction into a
 * NoeudSiAlorsExpressionSinonExpression. Its condition and two branches are the nodes already
 * built for items 1, 3 and 5.
 */
using System;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudSiAlorsExpressionSinonExpressionBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_SIALORSEXP_SI_ALORS_SINON_FIN;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            var tailleReductionAttendu = 7;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            // Any other item count adds an error and leaves Result null, so the caller sees a
            // failure rather than a half-built node.
            if (reduction.Count() == tailleReductionAttendu)
            {
                // The node's Type is always NonDefini here, whatever typeAttendu says, while the
                // location fields come from the caller.
                resultat.Result = new NoeudSiAlorsExpressionSinonExpression()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Condition = reduction.ObtenirNoeudEnfant(1),
                    ExpressionAlors = reduction.ObtenirNoeudEnfant(3),
                    ExpressionSinon = reduction.ObtenirNoeudEnfant(5),
                    Type = TypeReferenceEnum.NonDefini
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
