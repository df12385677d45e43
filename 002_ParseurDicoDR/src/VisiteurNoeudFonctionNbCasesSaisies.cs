/*
 * Counts how many of the referenced cases hold a value and returns that count as an int. Each
 * reference is evaluated in turn, and the test for a filled case depends on its declared type. A
 * reference whose evaluation fails is skipped: it is not counted and its errors are not passed on.
 * An unknown type stops the whole count with an exception.
 */
using Framework.Commun;

namespace ParseurDicoDR
{
    using System;
    using System.Globalization;

    public class VisiteurNoeudFonctionNbCasesSaisies : VisiteurNoeudBase, IVisiteurNoeud
    {
        private readonly IFournisseurValeurs fournisseurValeurs;

        /// <summary>
        /// The value provider is stored, but Visiter does not use it.
        /// </summary>
        public VisiteurNoeudFonctionNbCasesSaisies(int millesime, IFournisseurValeurs fournisseurValeurs) : base(millesime)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionNbCasesSaisies;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            var result = new BundleResult<object>();
            int nombreCasesSaisies = 0;

            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionNbCasesSaisies noeudFonction = noeudAVisiter as NoeudFonctionNbCasesSaisies;

            foreach (NoeudReferenceSaisie reference in noeudFonction.References)
            {
                BundleResult<object> resultRef = evaluateur.Evaluer(reference);
                if (resultRef.IsOk)
                {
                    switch (reference.Type)
                    {
                        case TypeReferenceEnum.Chaine:
                        case TypeReferenceEnum.Combo:
                            // Strings and combos count only when they are neither null nor empty,
                            // so "" is not a filled case.
                            if (!string.IsNullOrEmpty((string)resultRef.Result))
                                nombreCasesSaisies += 1;
                            break;

                        case TypeReferenceEnum.Date:
                            // A date counts only when it is non-null and, after conversion to
                            // DateTime, BidouillesOutil.EstDateVide does not treat it as empty.
                            if (resultRef.Result != null && !BidouillesOutil.EstDateVide(BidouillesOutil.ConertirObjetEnDateTime(resultRef.Result)))
                                nombreCasesSaisies += 1;
                            break;

                        case TypeReferenceEnum.Radio:
                        case TypeReferenceEnum.Bool:
                        case TypeReferenceEnum.Coche:
                        case TypeReferenceEnum.Decimal:
                        case TypeReferenceEnum.Entier:
                        case TypeReferenceEnum.Valeur:
                        case TypeReferenceEnum.Adresse:
                            // For these types any non-null value counts, even 0 or false; for
                            // example, three Entier references holding 0, null and 5 count 2.
                            if (resultRef.Result != null)
                                nombreCasesSaisies += 1;
                            break;

                        default:
                            // Any other type aborts the evaluation with this exception, which
                            // names the reference.
                            throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Fonction VisiteurNoeudFonctionNbCasesSaisies.Visiter : Impossible de determiner si la case {0} est remplie", reference.Reference));
                    }
                }
            }

            result.Result = nombreCasesSaisies;

            return result;
        }
    }
}
