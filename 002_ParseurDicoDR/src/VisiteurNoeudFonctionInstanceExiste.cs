/*
 * Answers whether an instance exists by handing the node's parameter to the injected value
 * provider, then wraps the boolean in a BundleResult. The parameter is not evaluated first, and no
 * error or warning is ever added.
 */
namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;

    public class VisiteurNoeudFonctionInstanceExiste : IVisiteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        public VisiteurNoeudFonctionInstanceExiste (IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionInstanceExiste;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionInstanceExiste noeudFonction = noeudAVisiter as NoeudFonctionInstanceExiste;

            // Whatever InstanceExiste returns becomes the result; this visitor does not use the
            // evaluateur argument.
            return new BundleResult<object>() { Result = fournisseurValeurs.InstanceExiste(noeudFonction.Parametre) }; 
        }
    }

}
