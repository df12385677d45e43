/*
 * Tells whether a first name is invalid: the node's expression is evaluated, its text is tested
 * against two patterns, and a boolean is returned, while a failed evaluation comes back unchanged.
 */
using Framework.Commun;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionPrenomInvalide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionPrenomInvalide(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionPrenomInvalide;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionPrenomInvalide fonction = noeudAVisiter as NoeudFonctionPrenomInvalide;

            BundleResult<object> resultatEvaluateur = evaluateur.Evaluer(fonction.Expression);
            if (resultatEvaluateur.IsOk)
            {
                string valeurPrenom = resultatEvaluateur.Result == null ? null : resultatEvaluateur.Result.ToString();
                // Missing or empty text does not count as invalid, so this gives false.
                if (string.IsNullOrEmpty(valeurPrenom))
                {
                    return (new BundleResult<object> { Result = false });
                }
                // True if the text lacks a letter, holds anything but letters, separator spaces,
                // apostrophes and hyphens, or contains one of the listed words (case-sensitive);
                // "Jean-Luc" gives false, "enfant 2" gives true.
                return (new BundleResult<object> { Result = valeurPrenom != null && (!Regex.IsMatch(valeurPrenom, "^(?=.*[\\p{L}])[\\p{L}\\p{Z}'-]*$") || !Regex.IsMatch(valeurPrenom, "^((?!prenom|enfant|personne|alternée|mineur|majeur|enft).)*$")) });
            }
            return resultatEvaluateur;
        }
    }
}
