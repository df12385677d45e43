namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;

    /// <summary>Fonction de déclaration non produite</summary>
    public class VisiteurNoeudFonctionDeclarationNonProduite : IVisiteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        /// <summary>Fonction de déclaration non produite</summary>
        /// <param name="fournisseurValeurs" type="IFournisseurValeurs">Objet permettant d'obtenir les informations nécessaire aux calculs</param>
        public VisiteurNoeudFonctionDeclarationNonProduite(IFournisseurValeurs fournisseurValeurs)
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
            return noeudAVisiter is NoeudFonctionDeclarationNonProduite;
        }

        /// <summary>Visiter un noeud</summary>
        /// <param name="noeudAVisiter" type="FnpParser.Noeud">Noeud à visiter</param>
        /// <param name="evaluateur" type="FnpParser.Interfaces.IEvaluateur">Evaluteur en cours</param>
        /// <returns>
        ///     <para type="FnpParser.Commun.BundleResult">Le résultat est sous la forme de booléen</para>
        /// </returns>
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            // A mismatched node is a wiring error, not a rule failure, so it throws instead of
            // returning an error result.
            if (!this.SaitVisiter(noeudAVisiter)) 
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            string declarationTest = (noeudAVisiter as NoeudFonctionDeclarationNonProduite).Parametre;

            // The produced declarations are read as an integer bit mask; a failed read is returned
            // as is so its errors reach the caller.
            BundleResult<object> result = fournisseurValeurs.ObtenirUneValeurSaisie("InformationsDeclaration", "DeclarationsProduites", TypeReferenceEnum.Entier);
            if (result.IsOk)
            {
                // True when the flag for the named declaration is absent from the mask. Example:
                // mask 5 and flag 2 give 5 & 2 = 0, so the declaration counts as not produced.
                return new BundleResult<object>() { Result = ((Convert.ToInt32(result.Result, CultureInfo.InvariantCulture) & BidouillesOutil.ObtenirFlagDeclarationDepuisNomDeclarationPourAnomalies(declarationTest)) == 0) };
            }

            return result;
        }
    }
}
