/*
 * Evaluates a date expression and returns its day of the month as an int, for example 14 for a
 * date of 14 March. A failed evaluation is returned with its errors.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;

    public class VisiteurNoeudFonctionJour : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionJour(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionJour;
        }
        
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionJour noeudFonction = noeudAVisiter as NoeudFonctionJour;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Expression);
            if (result.IsOk)
            {
                // The value is unboxed directly to DateTime, without the BidouillesOutil
                // conversion that DiffAnnee applies, and the time part is ignored.
                return new BundleResult<object>() { Result = ((DateTime)result.Result).Day }; 
            }

            return result;
        }
    }

}
