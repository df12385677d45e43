/*
 * Evaluates the parameter of an address function node and returns whether the Adresse it holds is
 * empty according to AdresseRules.EstVide. A failed evaluation is passed back with its errors.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;
    using ParseurDicoDR.TypesComplexes;

    public class VisiteurNoeudFonctionEstAdresseVide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionEstAdresseVide(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionEstAdresseVide;
        }
        
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture,
                    "la classe {0} ne sait pas evaluer un noeud de type {1}",
                    this.GetType().FullName,
                    noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionEstAdresseVide noeudFonction = noeudAVisiter as NoeudFonctionEstAdresseVide;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Parametre);
            if (result.IsOk)
            {
                // A null value returns false, not true: an absent address is not reported as
                // empty, and EstAdresseNonVide also returns false in this case.
                if (result.Result == null)
                {
                    return new BundleResult<object>() { Result = false };
                }
                else
                {
                    // A value that is not an Adresse becomes null through the as cast and is
                    // handed to EstVide as such.
                    var adresse = result.Result as Adresse;
                    return new BundleResult<object>() { Result = AdresseRules.EstVide(adresse) };
                }
            }

            return result;
        }
    }

}
