/*
 * Decides whether the case referenced by the node's parameter counts as filled, testing the
 * evaluated value according to the parameter's declared type. The evaluateur supplies the value,
 * and a failed evaluation is returned with its errors. It mirrors EstNonRempli except on null:
 * here a null value is never filled, whatever its type, whereas EstNonRempli also answers false
 * for a null address.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;

    /// <summary>Fonction utilisée afin de vérifier qu'une case est remplie ou non</summary>
    public class VisiteurNoeudFonctionEstRempli : VisiteurNoeudBase, IVisiteurNoeud
    {
        /// <summary>
        /// The millesime is only handed to VisiteurNoeudBase; this class does not read it.
        /// </summary>
        public VisiteurNoeudFonctionEstRempli(int millesime) : base(millesime)
        {
        }

        /// <summary>Sait visiter</summary>
        /// <param name="noeudAVisiter" type="FnpParser.Noeud">Noeud à visiter</param>
        /// <returns>
        ///     <para type="bool">True, le visiteur sait visiter le noeud</para>
        /// </returns>
        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionEstRempli;
        }

        /// <summary>Visiter un noeud</summary>
        /// <param name="noeudAVisiter" type="FnpParser.Noeud">Noeud à visiter</param>
        /// <param name="evaluateur" type="FnpParser.Interfaces.IEvaluateur">Evaluteur en cours</param>
        /// <returns>
        ///     <para type="FnpParser.Commun.BundlerResult">Le résultat est sous la forme de booléen</para>
        /// </returns>
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionEstRempli noeudFonction = noeudAVisiter as NoeudFonctionEstRempli;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Parametre);
            if (result.IsOk)
            {
                if (result.Result == null)
                {
                    // Null is tested before the type checks, so the casts below never see a null
                    // value.
                    return new BundleResult<object>() { Result = false };
                }
                else if (noeudFonction.Parametre.Type == TypeReferenceEnum.Chaine)
                {
                    return new BundleResult<object>() { Result = !string.IsNullOrEmpty((string)result.Result) };
                }
                else if (noeudFonction.Parametre.Type == TypeReferenceEnum.Date)
                {
                    // The value is unboxed straight to DateTime, so a Date parameter must evaluate
                    // to a DateTime; emptiness is then decided by BidouillesOutil.EstDateVide.
                    return new BundleResult<object>() { Result = !BidouillesOutil.EstDateVide((DateTime)result.Result) };
                }
                else if (!noeudFonction.ValeurDefautSignificative && 
                         (
                           (noeudFonction.Parametre.Type == TypeReferenceEnum.Valeur && Convert.ToInt64(result.Result) == 0) ||
                           (noeudFonction.Parametre.Type == TypeReferenceEnum.Entier && Convert.ToInt64(result.Result) == 0) ||
                           (noeudFonction.Parametre.Type == TypeReferenceEnum.Decimal && Convert.ToDecimal(result.Result) == 0m) ||
                           (noeudFonction.Parametre.Type == TypeReferenceEnum.Combo && Convert.ToString(result.Result) == string.Empty)
                       ))
                {
                    // Reached when the default is not significant and the value equals its type's
                    // default, for example an Entier evaluating to 0 or a Combo to an empty
                    // string. Such a value counts as not filled.
                    return new BundleResult<object>() { Result = false };
                }
                else
                {
                    // Any other value counts as filled, including 0 when ValeurDefautSignificative
                    // is true and any non-null value of a type absent from the list, such as an
                    // Adresse.
                    return new BundleResult<object>() { Result = true };
                }
            }

            return result;

        }
    }
}
