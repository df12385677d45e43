/*
 * Year function for one millesime: evaluates the inner expression through the evaluator and
 * returns the year of the resulting DateTime as an int. Example: 25/12/2019 gives 2019.
 */
using Framework.Commun;
using System;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionAnnee : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionAnnee(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionAnnee;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionAnnee noeud = noeudAVisiter as NoeudFonctionAnnee;

            BundleResult<object> res = evaluateur.Evaluer(noeud.Expression);
            if (res.IsOk)
            {
                object valeur = null;
                // The cast needs a real DateTime, so a text such as "01/01/2018" throws
                // InvalidCastException. A null result gives the fixed year 1892 instead of null.
                if (res.Result != null)
                {
                    valeur = ((DateTime)res.Result).Year;
                }
                else
                {
                    valeur = 1892;
                }

                return new BundleResult<object> { Result = valeur };
            }

            // A failed inner evaluation is returned unchanged, errors included.
            return res;
        }
    }
}
