/*
 * Date conversion for one millesime: evaluates the inner expression, parses its text into a
 * DateTime and passes failures through unchanged.
 */
using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionDate : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionDate(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionDate;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionDate noeud = noeudAVisiter as NoeudFonctionDate;
            // A FormatException from the parse below escapes this method, and Evaluateur.Evaluer
            // wraps it in an ApplicationException. A DateTime result is first turned into text
            // with the current culture, so it parses only if that text matches dd/MM/yyyy.
            BundleResult<object> resultat = evaluateur.Evaluer(noeud.Expression);

            if (resultat.IsOk)
            {
                // Format "dd/MM/yyyy" is strict: "25/12/2019" parses, "25-12-2019" throws
                // FormatException. A null result gives a null date.
                return new BundleResult<object>() { Result = resultat.Result == null ? null : (object)DateTime.ParseExact(resultat.Result.ToString(), "dd/MM/yyyy", CultureInfo.InvariantCulture) };
            }

            return resultat;
        }
    }
}
