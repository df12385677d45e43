/*
 * Unwraps a NoeudInstructionSimple and hands its inner instruction to the evaluator, returning the
 * evaluator's result, errors included, unchanged.
 */
using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudInstructionSimple : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudInstructionSimple(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudInstructionSimple;
        }
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            // Any other node type raises ArgumentException, so the cast below always yields a
            // non-null node.
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudInstructionSimple noeud = noeudAVisiter as NoeudInstructionSimple;

            // Nothing is converted here; the evaluator produces the value.
            return evaluateur.Evaluer(noeud.Instruction);
        }
    }

}
