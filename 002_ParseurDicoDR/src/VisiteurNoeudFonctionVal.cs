using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    /// <summary>
    /// Visiteur de noeud Fonction VAL
    /// </summary>
    public class VisiteurNoeudFonctionVal : VisiteurNoeudBase, IVisiteurNoeud
    {
        #region Constructeur

        /// <summary>
        /// Constructeur de la classe <see cref="VisiteurNoeudFonctionVal"/>.
        /// </summary>
        /// <param name="millesime">Millesime de la dr en cours d'analyse.</param>
        public VisiteurNoeudFonctionVal(int millesime) : base(millesime)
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
            return noeudAVisiter is NoeudFonctionVal;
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

            NoeudFonctionVal fonction = noeudAVisiter as NoeudFonctionVal;

            // The expression must yield a bool: the cast throws InvalidCastException on any other
            // type and NullReferenceException on null.
            BundleResult<object> resultatEvaluateur = evaluateur.Evaluer(fonction.Expression);
            if (resultatEvaluateur.IsOk)
            {
                // true becomes 1 and false becomes 0, letting a condition be used as a number.
                return (new BundleResult<object> { Result = Convert.ToInt32((bool)(resultatEvaluateur).Result) });
            }
            else
            {
                // On failure the inner result is returned as is, with its errors and without
                // conversion.
                return resultatEvaluateur;
            }
        }
        #endregion
    }
}
