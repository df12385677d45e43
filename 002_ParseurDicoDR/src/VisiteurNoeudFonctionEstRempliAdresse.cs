namespace ParseurDicoDR
{
    using System;
    using Framework.Commun;
    using System.Globalization;
    using ParseurDicoDR.TypesComplexes;

    /// <summary>Fonction utilisée afin de vérifier que toutes les lignes du bloc adresses contenant un 3 sont remplies</summary>
    public class VisiteurNoeudFonctionEstRempliAdresse : VisiteurNoeudBase, IVisiteurNoeud
    {
        /// <summary>Fonction utilisée afin de vérifier que toutes les lignes du bloc adresses contenant un 3 sont remplies</summary>
        /// <param name="millesime" type="int">Année de l'étude</param>
        public VisiteurNoeudFonctionEstRempliAdresse(int millesime) : base(millesime)
        {
        }

        /// <summary>Sait visiter</summary>
        /// <param name="noeudAVisiter" type="FnpParser.Noeud">Noeud à visiter</param>
        /// <returns>
        ///     <para type="bool">True, le visiteur sait visiter le noeud</para>
        /// </returns>
        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionEstRempliAdresse;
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

            NoeudFonctionEstRempliAdresse noeudFonction = noeudAVisiter as NoeudFonctionEstRempliAdresse;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Parametre);
            if (result.IsOk)
            {
                // A null value gives false, unlike an empty address, which passes below.
                if (result.Result == null)
                {
                    return new BundleResult<object>() { Result = false };
                }
                else
                {
                    var adresse = result.Result as Adresse;
                    // True when the address is empty or complete; only a partly filled address
                    // fails. This is the exact negation of the incomplete-address function for
                    // non-null values.
                    return new BundleResult<object>() { Result = AdresseRules.EstVide(adresse) || AdresseRules.DonneesObligatoireSontRemplies(adresse) };
                }
            }

            return result;
        }
    }
}
