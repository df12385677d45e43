/*
 * Builds a NoeudSiAlorsResultatSinonExpression from an eight-item reduction. The condition is item
 * 1, the instruction run when it holds is item 4, and the alternative expression is item 6.
 */
using System;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudSiAlorsResultatSinonExpressionBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_SIALORSFINEXP_SI_ALORS_RESULTAT_SINON_FIN;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            var tailleReductionAttendu = 8;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            // A count other than 8 adds an error message and returns without a node. Children must
            // already carry their built nodes in their Tag for ObtenirNoeudEnfant to read.
            if (reduction.Count() == tailleReductionAttendu)
            {
                // Unlike the expression-only variant, Type is taken from typeAttendu; the location
                // fields come from the caller.
                resultat.Result = new NoeudSiAlorsResultatSinonExpression()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Condition = reduction.ObtenirNoeudEnfant(1),
                    InstructionAlors = reduction.ObtenirNoeudEnfant(4),
                    ExpressionSinon = reduction.ObtenirNoeudEnfant(6),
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
