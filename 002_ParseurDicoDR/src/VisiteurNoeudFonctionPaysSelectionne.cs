using Framework.Commun;
using ParseurDicoDR.TypesComplexes;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    /// <summary>
    /// Visiteur de noeud Fonction PaysSelectionne.
    /// </summary>
    public class VisiteurNoeudFonctionPaysSelectionne : VisiteurNoeudBase, IVisiteurNoeud
    {
        #region Constructeurs

        /// <summary>
        /// Constructeur de la classe <see cref="VisiteurNoeudFonctionPaysSelectionne"/>.
        /// </summary>
        /// <param name="millesime">Millesime de la dr en cours d'analyse.</param>
        public VisiteurNoeudFonctionPaysSelectionne(int millesime) : base(millesime)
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
            return noeudAVisiter is NoeudFonctionPaysSelectionne;
        }

        /// <summary>
        /// Visite le noeud passé en param en utilisant l'evaluateur passé en paramètre.
        /// </summary>
        /// <param name="noeudAVisiter">noeud extrait de l'arbre syntaxique Gold.</param>
        /// <param name="evaluateur">evaluateur d'operande.</param>
        /// <returns>le résultat  de l'evaluation.</returns>
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionPaysSelectionne fonction = noeudAVisiter as NoeudFonctionPaysSelectionne;

            // The parameter is evaluated before any type check, so evaluation errors are returned
            // unchanged and never reach the type tests below.
            BundleResult<object> resultatEvaluateur = evaluateur.Evaluer(fonction.Parametre);
            if (resultatEvaluateur.IsOk)
            {
                if (resultatEvaluateur.Result == null)
                {
                    // A null parameter is not treated as an error: it yields false rather than a
                    // country.
                    return (new BundleResult<object> { Result = false });
                }
                if (resultatEvaluateur.Result is Adresse)
                {
                    BundleResult<object> retour = new BundleResult<object>();
                    // The address keeps its country as a nullable int; a missing country is passed
                    // on as an empty ListePaysEnum? instead of being cast.
                    int? pays = (resultatEvaluateur.Result as Adresse).Pays;

                    retour.Result = BidouillesOutil.ObtenirPays(!pays.HasValue ? new ListePaysEnum?() : (ListePaysEnum)pays.GetValueOrDefault());
                    return retour;
                }
                if (resultatEvaluateur.Result is int)
                {
                    // A bare int is cast straight to ListePaysEnum, so a number with no matching
                    // member is still passed on unchecked.
                    return (new BundleResult<object> { Result = BidouillesOutil.ObtenirPays((ListePaysEnum)((int)resultatEvaluateur.Result)) });
                }
                // Any other result type throws instead of adding an error to the bundle, so
                // callers must expect an exception here.
                throw new ArgumentException(string.Format("Impossible de visiter le noeud {0}.{1}: Impossible d'extraire le pays sélectionné", noeudAVisiter.Declaration, noeudAVisiter.Reference));
            }
            else
            {
                return resultatEvaluateur;
            }
        }
        #endregion
    }
}
