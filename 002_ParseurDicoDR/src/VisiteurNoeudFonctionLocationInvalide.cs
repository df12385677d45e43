/*
 * Flags a location text as invalid when it is present and contains any character other than
 * unaccented ASCII letters, digits and space. The expression is evaluated first and its value is
 * turned into text with ToString. A failed evaluation is returned with its errors.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;

    public class VisiteurNoeudFonctionLocationInvalide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionLocationInvalide(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionLocationInvalide;
        }
        
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionLocationInvalide noeudFonction = noeudAVisiter as NoeudFonctionLocationInvalide;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Expression);
            if (result.IsOk)
            {
                // A null or empty value is not invalid and gives false, so emptiness must be
                // checked by another rule. For example, "Rue 12" gives false, while "Rue-12" gives
                // true because of the hyphen.
                string expression = result.Result == null ? null : result.Result.ToString();
                return new BundleResult<object>() { Result = (expression != null && !string.IsNullOrEmpty(expression) 
                    && !System.Text.RegularExpressions.Regex.IsMatch(expression, "^[a-zA-Z0-9 ]+$")) }; //RG_CO_099 CO2022: lettres (sans accentuation) / chiffres / espace.
            }

            return result;

        }
    }

}
