/*
 * Reference-year function: ignores the node's content and the evaluator and always returns the int
 * 2019. It has no millesime check, so Evaluateur keeps it for every millesime.
 */
using Framework.Commun;
using System;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionAnneeReference : IVisiteurNoeud
    {
        public VisiteurNoeudFonctionAnneeReference()
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionAnneeReference;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            return new BundleResult<object> { Result = 2019 };
        }
    }
}
