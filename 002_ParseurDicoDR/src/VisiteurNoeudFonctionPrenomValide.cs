/*
 * Tells whether a first name is valid: for every evaluated value it returns the opposite of
 * VisiteurNoeudFonctionPrenomInvalide, and an evaluation failure is returned unchanged.
 */
using Framework.Commun;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionPrenomValide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionPrenomValide(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionPrenomValide;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionPrenomValide fonction = noeudAVisiter as NoeudFonctionPrenomValide;

            BundleResult<object> resultatEvaluateur = evaluateur.Evaluer(fonction.Expression);
            if (resultatEvaluateur.IsOk)
            {
                string valeurPrenom = resultatEvaluateur.Result == null ? null : resultatEvaluateur.Result.ToString();
                // Null or empty text counts as valid; otherwise the text needs a letter, only
                // letters, separator spaces, apostrophes and hyphens, and none of the listed
                // words, so "Marie enfant" gives false. The second ToString call runs only once
                // valeurPrenom is known to be non-null.
                return (new BundleResult<object> { Result = valeurPrenom == null || string.IsNullOrEmpty(resultatEvaluateur.Result.ToString()) || Regex.IsMatch(valeurPrenom, "^(?=.*[\\p{L}])[\\p{L}\\p{Z}'-]*$") && Regex.IsMatch(valeurPrenom, "^((?!prenom|enfant|personne|alternée|mineur|majeur|enft).)*$") });
            }
            return resultatEvaluateur;
        }
    }
}
