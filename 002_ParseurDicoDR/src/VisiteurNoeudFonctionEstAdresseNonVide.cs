/*
 * Evaluates the single parameter of an address function node and returns true when it holds a
 * non-empty Adresse. A failed evaluation is returned unchanged with its errors, and a null value
 * counts as not filled.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;
    using ParseurDicoDR.TypesComplexes;

    public class VisiteurNoeudFonctionEstAdresseNonVide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionEstAdresseNonVide(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionEstAdresseNonVide;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionEstAdresseNonVide noeudFonction = noeudAVisiter as NoeudFonctionEstAdresseNonVide;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Parametre);
            if (result.IsOk)
            {
                // A missing value gives false here, which is also what EstAdresseVide gives for
                // null, so the two functions are not complements of each other on null.
                if (result.Result == null)
                {
                    return new BundleResult<object>() { Result = false };
                }
                else
                {
                    // The as cast yields null for a value of another type, and that null is passed
                    // on to AdresseRules.EstVide.
                    var adresse = result.Result as Adresse;
                    return new BundleResult<object>() { Result = !AdresseRules.EstVide(adresse) };
                }
            }

            return result;

        }
    }

}
