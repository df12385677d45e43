/*
 * Accepts NoeudInstructionDouble nodes that are not NoeudInstructionSimple, keeps the value
 * provider given at construction, and rejects any other node with ArgumentException.
 */
using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudInstructionDouble : IVisteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        public VisiteurNoeudInstructionDouble(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            // The second test leaves NoeudInstructionSimple nodes to
            // VisiteurNoeudInstructionSimple, which accepts exactly that type.
            return noeudAVisiter is NoeudInstructionDouble && !(noeudAVisiter is NoeudInstructionSimple);
        }

        /// <summary>
        /// Unlike the other visitors, this takes no evaluator.
        /// </summary>
        public BundleResult<object> Visiter(Noeud noeudAVisiter)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            throw new NotImplementedException("NoeudInstructionDouble non géré");
        }
    }

}
