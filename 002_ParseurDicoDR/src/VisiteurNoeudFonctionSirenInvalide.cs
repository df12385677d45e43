/*
 * Evaluates the node's expression, turns its value into text and returns the negation of
 * BidouillesOutil.EstUnSiren, while a failed evaluation is passed back unchanged.
 */
using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionSirenInvalide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionSirenInvalide(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionSirenInvalide;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            // Any node that is not a NoeudFonctionSirenInvalide raises ArgumentException, so the
            // cast below always yields a non-null node.
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionSirenInvalide fonction = noeudAVisiter as NoeudFonctionSirenInvalide;

            BundleResult<object> resultatEvaluateur = evaluateur.Evaluer(fonction.Expression);
            if (resultatEvaluateur.IsOk)
            {
                // A null result becomes a null string instead of throwing, so EstUnSiren decides
                // the outcome for it.
                string valeurSiren = resultatEvaluateur.Result == null ? null : resultatEvaluateur.Result.ToString();

                return (new BundleResult<object> { Result = !BidouillesOutil.EstUnSiren(valeurSiren, true) });
            }
            return resultatEvaluateur;
        }
    }
}
