using Framework.Commun;
using GOLD;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud FonctionEstNonCocheReference
    /// </summary>
    public class NoeudFonctionEstNonCocheReferenceBuilder : INoeudBuilder
    {
        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the parenthesised form is matched; the bare form has its own builder.
            return regle == RuleConstantsEnum.RULE_FONCTIONS_ESTNONCOCHE_LPAREN_RPAREN;
        }


        /// <summary>
        /// Construction d'un noeud
        /// </summary>
        /// <param name="reduction">reduction GOLD</param>
        /// <param name="declaration">declaration courante</param>
        /// <param name="ecran">ecran courant</param>
        /// <param name="reference">reference courante</param>
        /// <param name="typeAttendu">Type attendu du noeud</param>
        /// <returns>BundleResult du noeud</returns>
        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            // Keyword, left parenthesis, argument and right parenthesis give four children, with
            // the argument at index 2.
            int nombreTokenAttendu = 4;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == nombreTokenAttendu)
            {
                // The argument node is taken as already built, so its type is not checked.
                resultat.Result = new NoeudFonctionEstNonCocheReference()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = "NoeudFonctionEstNonCocheReference",
                    Parametre = reduction.ObtenirNoeudEnfant(2),
                    Type = TypeReferenceEnum.Bool
                };
            }
            else
            {
                // With a wrong child count, Result stays unset and only this error is added.
                resultat.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), nombreTokenAttendu));
            }

            return resultat;
        }
    }
}
