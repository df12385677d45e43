/*
 * Reference-date function: returns the fixed text "01/01/2018", not a DateTime, without evaluating
 * anything. It has no millesime check. The date function can parse this text, but the year
 * function's DateTime cast would throw on it.
 */
using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionDateReference : IVisiteurNoeud
    {
        public VisiteurNoeudFonctionDateReference()
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionDateReference;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            return new BundleResult<object> { Result = "01/01/2018" };
        }
    }
}
