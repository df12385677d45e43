/*
 * Decides whether the case named by the node's parameter counts as not filled, according to the
 * parameter's declared type. The value is obtained through the evaluateur, and a failed evaluation
 * is returned as is. Strings and dates are checked with their own emptiness tests. Numeric and
 * combo values count as empty only at their default, and only when the node says the default is
 * not significant. A null value counts as unfilled except for an address.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;

    public class VisiteurNoeudFonctionEstNonRempli : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionEstNonRempli(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionEstNonRempli;
        }
        
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionEstNonRempli noeudFonction = noeudAVisiter as NoeudFonctionEstNonRempli;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Parametre);
            if (result.IsOk)
            {
                if (result.Result == null)
                {
                    // For a null value, only the address type is reported as filled; an Entier
                    // reference with no value, for example, returns true.
                    if (noeudFonction.Parametre.Type == TypeReferenceEnum.Adresse) 
                    {
                        return new BundleResult<object>() { Result = false };
                    }
                    else
                    { 
                        return new BundleResult<object>() { Result = true };
                    }
                }
                else if (noeudFonction.Parametre.Type == TypeReferenceEnum.Chaine) 
                {
                    return new BundleResult<object>() { Result = string.IsNullOrEmpty((string)result.Result) };
                }
                else if (noeudFonction.Parametre.Type == TypeReferenceEnum.Date) 
                {
                    return new BundleResult<object>() { Result = BidouillesOutil.EstDateVide((DateTime)result.Result) };
                }
                else if (!noeudFonction.ValeurDefautSignificative &&
                         (
                           (noeudFonction.Parametre.Type == TypeReferenceEnum.Valeur && Convert.ToInt64(result.Result) == 0) ||
                           (noeudFonction.Parametre.Type == TypeReferenceEnum.Entier && Convert.ToInt64(result.Result) == 0) ||
                           (noeudFonction.Parametre.Type == TypeReferenceEnum.Decimal && Convert.ToDecimal(result.Result) == 0m) ||
                           (noeudFonction.Parametre.Type == TypeReferenceEnum.Combo && Convert.ToString(result.Result) == string.Empty)
                       ))
                {
                    // Reached only when ValeurDefautSignificative is false and the value sits at
                    // its type's zero or empty default; for example a Decimal of 0m or a Combo of
                    // an empty string gives true.
                    return new BundleResult<object>() { Result = true };
                }
                else
                {
                    // Covers every other case: a non-default value, any value when the default is
                    // significant, and types outside the list such as a non-null Adresse.
                    return new BundleResult<object>() { Result = false };
                }
            }

            return result;

        }
    }

}
