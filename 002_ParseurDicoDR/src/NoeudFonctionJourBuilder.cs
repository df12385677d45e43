using Framework.Commun;
using GOLD;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud Jour
    /// </summary>
    public class NoeudFonctionJourBuilder : INoeudBuilder
    {
        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the parenthesised form is matched.
            bool resultat = regle == RuleConstantsEnum.RULE_FONCTIONS_JOUR_LPAREN_RPAREN;

            return resultat;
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
            // Keyword, left parenthesis, expression and right parenthesis give four children.
            int nombreTokenAttendu = 4;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == nombreTokenAttendu)
            {
                // The child node must already be built; a null node throws on the type check
                // below.
                Noeud noeudAConvertir = reduction.ObtenirNoeudEnfant(2);

                // Only a Date argument is accepted; any other type gives an error and no node.
                if (noeudAConvertir.Type == TypeReferenceEnum.Date)
                {
                    // The day is returned as an Entier taken from the date expression.
                    resultat.Result = new NoeudFonctionJour()
                    {
                        Declaration = declaration,
                        Ecran = ecran,
                        Reference = reference,
                        Nom = "NoeudFonctionJour",
                        Expression = noeudAConvertir,
                        Type = TypeReferenceEnum.Entier
                    };
                }
                else
                {
                    // This error replaces the node, so Result stays unset when the argument is not
                    // a date.
                    resultat.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le noeud dont on veut extraire le jour n'est pas du type date)", MethodBase.GetCurrentMethod().Name));
                }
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
