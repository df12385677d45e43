/*
 * Returns the number of occurrences of a detail table, read from a CRUD value provider chosen for
 * the millesime. The node's parameter supplies the declaration and reference passed to
 * ObtenirRacineCrud. A missing root gives 0. A failed lookup is turned into a new result that
 * keeps the messages of its errors and warnings.
 */
namespace ParseurDicoDR
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using CSharpx;
    using Framework.Commun;

    public class VisiteurNoeudFonctionNombreDetailCrud : VisiteurNoeudBase, IVisiteurNoeud
    {
        private IFournisseurValeursCrud fournisseurValeursCrud;

        public VisiteurNoeudFonctionNombreDetailCrud(int millesime, IEnumerable<IFournisseurValeursCrud> fournisseurValeursCrud) : base(millesime)
        {
            // The first provider whose SaitTraiter accepts the millesime is kept, so the order of
            // the sequence decides between several matching providers.
            this.fournisseurValeursCrud = fournisseurValeursCrud.FirstOrDefault(f => f.SaitTraiter(millesime));
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionNombreDetailCrud;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            BundleResult<object> resultat = new BundleResult<object>();

            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionNombreDetailCrud noeudFonction = noeudAVisiter as NoeudFonctionNombreDetailCrud;

            BundleResult<RacineCrud> resultRacineCrud = fournisseurValeursCrud.ObtenirRacineCrud(noeudFonction.Parametre.Declaration, noeudFonction.Parametre.Reference);
            if (resultRacineCrud.IsOk)
            {
                if (resultRacineCrud.Result == null)
                {
                    // A successful lookup that finds no root means there are no detail rows,
                    // counted as 0.
                    return new BundleResult<object> {Result = 0};
                }
                else
                {
                    return new BundleResult<object>{ Result = resultRacineCrud.Result.Occurrences };
                }
            }

            // Only messages at the error and warning levels are copied, each into its own list,
            // and Result stays unset in the returned bundle.
            resultRacineCrud.Erreurs.Where(e => e.Gravite == NiveauErreurEnum.Erreur).ForEach(e => resultat.AjouterErreur(e.Message));
            resultRacineCrud.Erreurs.Where(e => e.Gravite == NiveauErreurEnum.Avertissement).ForEach(e => resultat.AjouterAvertissement(e.Message));

            return resultat;
        }
    }

}
