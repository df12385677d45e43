/*
 * Handles a generic function node named DotationAAJ1 by returning the value that BouchonsOutil
 * supplies for that name, without evaluating any argument.
 */
namespace ParseurDicoDR
{
    using System;
    using System.Globalization;
    using Framework.Commun;

    public class VisiteurNoeudFonctionDotationAAJ1 : VisiteurNoeudBase, IVisiteurNoeud
    {
        private readonly string nomFonction = "DotationAAJ1";

        public VisiteurNoeudFonctionDotationAAJ1(int millesime) : base(millesime)
        {
        }

        /// <summary>
        /// Matching is by name, not by node type: any NoeudFonction whose Nom equals DotationAAJ1,
        /// ignoring case, is accepted, so dotationaaj1 also matches.
        /// </summary>
        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            var instance = noeudAVisiter as NoeudFonction;

            return instance != null && instance.Nom.Equals(this.nomFonction, StringComparison.OrdinalIgnoreCase);
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            // The arguments of the node are never read.
            return BouchonsOutil.ObtenirValeurFonction(this.nomFonction);
        }
    }
}
