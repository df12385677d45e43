/*
 * For one millesime, evaluates the inner expression and, when it yields an Adresse, returns true
 * if the department or the town is missing.
 */
using Framework.Commun;
using System;
using System.Globalization;
using ParseurDicoDR.TypesComplexes;

namespace ParseurDicoDR
{
    public class VisiteurNoeudFonctionCommuneInvalide : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudFonctionCommuneInvalide(int millesime) : base(millesime)
        {
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionCommuneInvalide;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudFonctionCommuneInvalide noeud = noeudAVisiter as NoeudFonctionCommuneInvalide;
            BundleResult<object> resultat = evaluateur.Evaluer(noeud.Expression);

            if (resultat.IsOk)
            {
                // Any other result gives false, including null or a text such as "[BOUCHON]
                // ADRESSE". Example: Departement "75" with Commune "" gives true, and both filled
                // gives false. Values are not trimmed.
                var adresse = resultat.Result as Adresse;
                if (adresse != null)
                {
                    return new BundleResult<object> { Result = string.IsNullOrEmpty(adresse.Departement) || string.IsNullOrEmpty(adresse.Commune) };
                }
                
                return new BundleResult<object> { Result = false };
            }

            // A failed inner evaluation is returned unchanged, errors included.
            return resultat;
        }
    }
}
