/*
 * Evaluates an if-then-else whose then part is an instruction and whose else part is an
 * expression. The condition is evaluated first, then only the chosen branch. A fatal condition is
 * returned unchanged; otherwise the condition's messages are appended to the branch bundle before
 * it is returned.
 */
using System;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
    // permet d'évaluer un noeud Si Alors résultat Sinon expression
    public class VisiteurNoeudSiAlorsResultatSinonExpression : VisiteurNoeudBase, IVisiteurNoeud
    {
        // construit une instance pour un visiteur de noeud optération unaire Si Alors résultat Sinon expression
        public VisiteurNoeudSiAlorsResultatSinonExpression(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudSiAlorsResultatSinonExpression;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            BundleResult<object> resultatEvaluation = null;

            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudSiAlorsResultatSinonExpression noeudSimple = noeudAVisiter as NoeudSiAlorsResultatSinonExpression;

            BundleResult<object> bundleEvalCondition = evaluateur.Evaluer(noeudSimple.Condition);
            if (bundleEvalCondition.Status != NiveauErreurEnum.Fatal)
            {
                // A null condition result selects ExpressionSinon. Any non-bool result makes the
                // cast throw InvalidCastException.
                if (bundleEvalCondition.Result != null && (bool)bundleEvalCondition.Result)
                {
                    resultatEvaluation = evaluateur.Evaluer(noeudSimple.InstructionAlors);
                }
                else
                {
                    resultatEvaluation = evaluateur.Evaluer(noeudSimple.ExpressionSinon);
                }
            }
            else
            {
                // Returning here skips both branches and the message transfer below.
                return bundleEvalCondition;
            }

            // The branch bundle is modified in place, so the caller sees the branch result
            // together with the condition's errors.
            BundleResultOutil.TransfererErreurs(bundleEvalCondition, resultatEvaluation);

            return resultatEvaluation;
        }
    }
}
