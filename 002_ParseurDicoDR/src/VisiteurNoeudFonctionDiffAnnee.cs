/*
 * Evaluates a function node that yields the difference between the years of two dates, as an
 * integer. Both operands are evaluated through the current evaluateur and their errors are
 * gathered into one result. The year difference is set only when none of those errors reached the
 * error level.
 */
namespace ParseurDicoDR
{
    using System;
    using System.Globalization;
    using Framework.Commun;

    public class VisiteurNoeudFonctionDiffAnnee : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionDiffAnnee(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionDiffAnnee;
        }

        /// <summary>
        /// Both dates are evaluated before any check, so the errors of the two operands are
        /// reported together rather than stopping at the first.
        /// </summary>
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionDiffAnnee noeudFonction = (NoeudFonctionDiffAnnee)noeudAVisiter;

            BundleResult<object> result = new BundleResult<object>();
            BundleResult<object> date1Result = evaluateur.Evaluer(noeudFonction.Date1);
            BundleResult<object> date2Result = evaluateur.Evaluer(noeudFonction.Date2);

            BundleResultOutil.TransfererErreurs(date1Result, result);
            BundleResultOutil.TransfererErreurs(date2Result, result);

            // Only the error level blocks the computation. A result carrying only warnings still
            // gets its year difference, while on error Result stays unset.
            if (result.Status != NiveauErreurEnum.Erreur)
            {
                var date1 = BidouillesOutil.ConertirObjetEnDateTime(date1Result.Result);
                var date2 = BidouillesOutil.ConertirObjetEnDateTime(date2Result.Result);
                // Only the calendar years are subtracted, ignoring month and day: 31/12/2020 minus
                // 01/01/2021 gives -1. The string round trip writes and reads the text in fr-FR,
                // whatever the current culture.
                result.Result = DateTime.Parse(date1.ToString(new CultureInfo("fr-FR")), new CultureInfo("fr-FR")).Year - DateTime.Parse(date2.ToString(new CultureInfo("fr-FR")), new CultureInfo("fr-FR")).Year;
            }

            return result;
        }
    }
}
