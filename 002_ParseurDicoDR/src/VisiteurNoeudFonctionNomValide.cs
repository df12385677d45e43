/*
 * Reports a name as valid when its evaluated text is non-empty and made only of letters,
 * separators, apostrophes and hyphens, with at least one letter. It uses the same pattern as
 * NomInvalide. A failed evaluation is passed back with its errors.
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
    public class VisiteurNoeudFonctionNomValide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionNomValide(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return (noeudAVisiter is NoeudFonctionNomValide);
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionNomValide noeudFonction = noeudAVisiter as NoeudFonctionNomValide;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Expression);
            if (result.IsOk)
            {
                string expression = result.Result == null ? null : result.Result.ToString();

                // Null or empty text gives false here, and NomInvalide also gives false for it, so
                // the two are not complements on empty input; on non-empty text they are exact
                // opposites.
                if (string.IsNullOrEmpty(expression))
                    return new BundleResult<object>() { Result = false };
                else
                    return new BundleResult<object>() { Result = Regex.IsMatch(result.Result.ToString(), "^(?=.*[\\p{L}])[\\p{L}\\p{Z}'-]*$") }; //RG_CO_099 CO1040: lettres / apostrophe / tiret.
            }

            return result;
        }
    }
}
