/*
 * Text conversion for one millesime: evaluates the inner expression through the evaluator and
 * returns its ToString() text.
 */
using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionChaine : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionChaine(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionChaine;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionChaine noeud = noeudAVisiter as NoeudFonctionChaine;
            // Numbers and dates are formatted with the current culture. For example, 1.5m gives
            // "1,5" under a French culture.
            BundleResult<object> resultat = evaluateur.Evaluer(noeud.Expression);

            if (resultat.IsOk)
            {
                // A successful null result gives a null text.
                return new BundleResult<object> { Result = resultat.Result?.ToString() };
            }

            // A failed inner evaluation is returned unchanged, errors included.
            return resultat;
        }
    }
}
