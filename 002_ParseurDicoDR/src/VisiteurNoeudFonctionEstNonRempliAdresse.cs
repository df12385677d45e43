namespace ParseurDicoDR {
    using System;
    using Framework.Commun;
    using System.Globalization;
    using ParseurDicoDR.TypesComplexes;

    /// <summary>Vérifie que toutes les lignes du bloc adresse contenant un 3 à l'attribut prioritaire sont remplies</summary>
    public class VisiteurNoeudFonctionEstNonRempliAdresse : VisiteurNoeudBase, IVisiteurNoeud {

        /// <summary>Fonction de test qu'une case est non remplie</summary>
        /// <param name="millesime" type="int">Année de l'étude</param>
        public VisiteurNoeudFonctionEstNonRempliAdresse(int millesime) : base(millesime) {
        }

        /// <summary>Sait visiter</summary>
        /// <param name="noeudAVisiter" type="FnpParser.Noeud">Noeud à visiter</param>
        /// <returns>
        ///     <para type="bool">True, le visiteur sait visiter le noeud</para>
        /// </returns>
        public bool SaitVisiter(Noeud noeudAVisiter) {
            return noeudAVisiter is NoeudFonctionEstNonRempliAdresse;
        }

        /// <summary>Visiter un noeud</summary>
        /// <param name="noeudAVisiter" type="FnpParser.Noeud">Noeud à visiter</param>
        /// <param name="evaluateur" type="FnpParser.Interfaces.IEvaluateur">Evaluteur en cours</param>
        /// <returns>
        ///     <para type="FnpParser.Commun.BundlerResult">Le résultat est sous la forme de booléen</para>
        /// </returns>
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur) {
            if (!this.SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionEstNonRempliAdresse noeudFonction = noeudAVisiter as NoeudFonctionEstNonRempliAdresse;

            BundleResult<object> result = evaluateur.Evaluer(noeudFonction.Parametre);
            if (result.IsOk) {
                // Null gives false: a missing address is not reported as incomplete.
                if (result.Result == null)
                {
                    return new BundleResult<object>() { Result = false };
                }
                else
                {
                    var adresse = result.Result as Adresse;
                    // True only for a partly filled address: not empty, yet some mandatory data is
                    // missing. An empty address is therefore not flagged.
                    return new BundleResult<object>() { Result = !AdresseRules.EstVide(adresse) && !AdresseRules.DonneesObligatoireSontRemplies(adresse) };
                }
            }

            return result;
        }
    }
}
