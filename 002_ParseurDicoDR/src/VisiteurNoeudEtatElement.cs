/*
 * Evaluates an element-state node by returning its Etat as the result, with no error and without
 * using the evaluator. It has no millesime check, so Evaluateur keeps it for every millesime.
 */
using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudEtatElement : IVisiteurNoeud
    {
        public VisiteurNoeudEtatElement()
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudEtatElement;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                // Same type guard as the other visitors; a mismatched node throws
                // ArgumentException.
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudEtatElement noeud = noeudAVisiter as NoeudEtatElement;

            return new BundleResult<object> { Result = noeud.Etat };
        }
    }
}
