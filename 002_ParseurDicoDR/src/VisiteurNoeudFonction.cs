/*
 * Accepts any function node and hands it to the first entry of its own visitor list that accepts
 * it. It has no millesime check of its own.
 */
using Framework.Commun;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonction : IVisiteurNoeud
    {
        private readonly IEvaluateur evaluateur;
        private readonly IFournisseurValeurs fournisseurValeurs;
        private List<IVisiteurNoeud> visiteursSpecialises = new List<IVisiteurNoeud>();

        public VisiteurNoeudFonction(IEvaluateur evaluateur, IFournisseurValeurs fournisseurValeurs, IFournisseurValeursCrud fournisseurValeursCrud)
        {
            this.evaluateur = evaluateur;
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonction;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            // Uses the evaluateur argument, not the field, so nested nodes go through the caller's
            // evaluator. First throws InvalidOperationException when no entry accepts the node.
            return visiteursSpecialises.First(v => v.SaitVisiter(noeudAVisiter)).Visiter(noeudAVisiter, evaluateur);
        }
    }
}
