/*
 * Evaluates a constant node by returning its stored Valeur unchanged, with no error. It does not
 * implement IStrategieMillesime, so Evaluateur keeps it for every millesime.
 */
using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudConstante : IVisiteurNoeud
    {
        private readonly IFournisseurValeurs fournisseurValeurs;

        public VisiteurNoeudConstante(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudConstante;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            // Guards direct calls with another node type. Evaluateur calls Visiter only after
            // SaitVisiter has accepted the node.
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            return new BundleResult<object>() { Result = (noeudAVisiter as NoeudConstante).Valeur };
        }
    }
}
