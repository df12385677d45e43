namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;

    /// <summary>Fonction de déclaration Produite</summary>
    public class VisiteurNoeudFonctionDeclarationProduite : IVisiteurNoeud
    {
        private readonly IFournisseurValeurs fournisseurValeurs;

        /// <summary>Fonction de déclaration produite</summary>
        /// <param name="fournisseurValeurs" type="IFournisseurValeurs">Objet permettant d'obtenir les informations nécessaire aux calculs</param>
        public VisiteurNoeudFonctionDeclarationProduite(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        /// <summary>Sait visiter</summary>
        /// <param name="noeudAVisiter" type="FnpParser.Noeud">Noeud à visiter</param>
        /// <returns>
        ///     <para type="bool">True, le visiteur sait visiter le noeud</para>
        /// </returns>
        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionDeclarationProduite;
        }

        /// <summary>Visiter un noeud</summary>
        /// <param name="noeudAVisiter" type="FnpParser.Noeud">Noeud à visiter</param>
        /// <param name="evaluateur" type="FnpParser.Interfaces.IEvaluateur">Evaluteur en cours</param>
        /// <returns>
        ///     <para type="FnpParser.Commun.BundlerResult">Le résultat est sous la forme de booléen</para>
        /// </returns>
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!this.SaitVisiter(noeudAVisiter)) 
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            string declarationTest = (noeudAVisiter as NoeudFonctionDeclarationProduite).Parametre;

            // Same mask read as the non-produced function; only the final comparison differs.
            BundleResult<object> result = fournisseurValeurs.ObtenirUneValeurSaisie("InformationsDeclaration", "DeclarationsProduites", TypeReferenceEnum.Entier);
            if (result.IsOk)
            {
                // True when the declaration's flag is set in the mask. Example: mask 6 and flag 2
                // give 6 & 2 = 2, which is not 0, so the declaration counts as produced.
                return new BundleResult<object>() { Result = ((Convert.ToInt32(result.Result, CultureInfo.InvariantCulture) & BidouillesOutil.ObtenirFlagDeclarationDepuisNomDeclarationPourAnomalies(declarationTest)) != 0) };
            }

            return result;
        }
    }
}
