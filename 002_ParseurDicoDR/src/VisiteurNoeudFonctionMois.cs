/*
 * Evaluates a date expression and returns its month number, from 1 to 12, as an int, such as 3 for
 * a March date. A failed evaluation is passed back unchanged.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;

    public class VisiteurNoeudFonctionMois : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionMois(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionMois;
        }
        
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionMois noeudFonction = noeudAVisiter as NoeudFonctionMois;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Expression);
            if (result.IsOk)
            {
                // The evaluated value is unboxed directly to DateTime, without the BidouillesOutil
                // conversion used by DiffAnnee, so the expression must yield a DateTime.
                return new BundleResult<object>() { Result = ((DateTime)result.Result).Month }; 
            }

            return result;
        }
    }

}
