using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    /// <summary>
    /// Visiteur de noeud Fonction SituationDeces.
    /// </summary>
    public class VisiteurNoeudFonctionSituationDeces : IVisiteurNoeud
    {
        /// <summary>
        /// This name is both the match key in SaitVisiter and the key sent to BouchonsOutil, so
        /// changing it changes both.
        /// </summary>
        private readonly string nomFonction = "SituationDeces";

        /// <summary>
        /// Constructeur de la classe <see cref="VisiteurNoeudFonctionSituationDeces"/>.
        /// </summary>
        public VisiteurNoeudFonctionSituationDeces()
        {
        }

    public bool SaitVisiter(Noeud noeudAVisiter)
        {
        // Matching is by name on any NoeudFonction, ignoring case, not by a dedicated node type.
        return noeudAVisiter is NoeudFonction fonction && fonction.Nom.Equals(this.nomFonction, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Visite le noeud passé en param en utilisant l'evaluateur passé en paramètre.
    /// </summary>
    /// <param name="noeudAVisiter">noeud extrait de l'arbre syntaxique Gold.</param>
    /// <param name="evaluateur">evaluateur d'operande.</param>
    /// <returns>le résultat  de l'evaluation.</returns>
    public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            // No argument of the node is evaluated: the result comes entirely from BouchonsOutil
            // for this function name.
            return BouchonsOutil.ObtenirValeurFonction(this.nomFonction);
        }
    }
}
