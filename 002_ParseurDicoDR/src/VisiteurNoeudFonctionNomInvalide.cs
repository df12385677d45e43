/*
 * Flags a name as invalid when its text is non-empty and does not match a pattern of letters,
 * separators, apostrophes and hyphens that contains at least one letter. The expression is
 * evaluated first, and a failed evaluation is returned with its errors.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Vérifie si le nom est valide.
    /// </summary>
    public class VisiteurNoeudFonctionNomInvalide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionNomInvalide(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionNomInvalide;
        }


        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionNomInvalide noeudFonction = noeudAVisiter as NoeudFonctionNomInvalide;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Expression);
            if (result.IsOk)
            {
                // Null or empty text gives false. The lookahead requires at least one letter, so
                // "'-" is invalid while "Jean-Luc" is valid; \p{L} also accepts accented letters
                // such as "Élise", unlike the location check.
                return new BundleResult<object>() { Result = (result.Result != null && result.Result.ToString().Length > 0 
                    && !Regex.IsMatch(result.Result.ToString(), "^(?=.*[\\p{L}])[\\p{L}\\p{Z}'-]*$")) }; //RG_CO_099 CO1040: lettres / apostrophe / tiret.
            }

            return result;

        }
    }

}
