using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    /// <summary>
    /// Visiteur de noeud Fonction SommeCases.
    /// </summary>
    public class VisiteurNoeudFonctionSommeCases : VisiteurNoeudBase, IVisiteurNoeud
    {
        #region Constructeur

        /// <summary>
        /// Constructeur de la classe <see cref="VisiteurNoeudFonctionSommeCases"/>.
        /// </summary>
        /// <param name="millesime">Millesime de la dr en cours d'analyse.</param>
        /// <param name="fournisseurValeurs">fournisseur de valeurs.</param>
        public VisiteurNoeudFonctionSommeCases(int millesime, IFournisseurValeurs fournisseurValeurs) : base(millesime)
        {
        }
        #endregion



        #region Methodes publiques

        /// <summary>
        /// Indique si le visiteur sait visiter le noeud passé en param.
        /// </summary>
        /// <param name="noeudAVisiter">noeud extrait de l'arbre syntaxique Gold.</param>
        /// <returns>True si c'est gérer par le visiteur.</returns>
        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionSommeCases;
        }

        /// <summary>
        /// Visite le noeud passé en param en utilisant l'evaluateur passé en paramètre.
        /// </summary>
        /// <param name="noeudAVisiter">noeud extrait de l'arbre syntaxique Gold.</param>
        /// <param name="evaluateur">evaluateur d'operande.</param>
        /// <returns>le résultat  de l'evaluation.</returns>
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            BundleResult<object> resultat = new BundleResult<object>();

            // The sum starts at zero, so a function with no references returns 0.
            decimal res = 0;

            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionSommeCases fonction = noeudAVisiter as NoeudFonctionSommeCases;

            // References are summed in order; an exception on one reference discards the partial
            // sum.
            foreach (NoeudReference reference in fonction.References)
            {
                BundleResult<object> resultatEvaluateur = evaluateur.Evaluer(reference);

                // A reference whose evaluation fails adds nothing, and its errors are copied into
                // the result.
                BundleResultOutil.TransfererErreurs(resultatEvaluateur, resultat);
                if (resultatEvaluateur.IsOk)
                {
                    // Only the data type decides: the kind flags of a calculated reference, from
                    // Different up, are left out.
                    switch (reference.Type & (TypeReferenceEnum.Different - 1))
                    {
                        case TypeReferenceEnum.Entier:
                        case TypeReferenceEnum.Decimal:
                        case TypeReferenceEnum.Valeur:
                            // Integer, decimal and value fields are all summed as decimal, so the
                            // total is always a decimal, e.g. 2 + 3.5 gives 5.5.
                            res += Convert.ToDecimal(resultatEvaluateur.Result, CultureInfo.InvariantCulture);
                            break;
                        case TypeReferenceEnum.Chaine:
                        case TypeReferenceEnum.Date:
                        case TypeReferenceEnum.Radio:
                        case TypeReferenceEnum.Combo:
                        case TypeReferenceEnum.Bool:
                        case TypeReferenceEnum.Coche:
                        case TypeReferenceEnum.Adresse:
                            // Non-numeric field types throw rather than adding an error, stopping
                            // the whole evaluation.
                            throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Methode VisiteurFonctionSommeCases.Visiter : le type de la reference {0}.{1} n'autorise pas l'addition ", reference.Declaration, reference.Reference));
                        case TypeReferenceEnum.NonDefini:
                        default:
                            throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Fonction VisiteurFonctionSommeCases.Visiter : Impossible de determiner le type de la case {0}", reference.Reference));
                    }
                }
            }

            resultat.Result = res;
            return resultat;
        }
        #endregion
    }
}
