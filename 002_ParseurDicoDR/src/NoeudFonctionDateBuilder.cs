using Framework.Commun;
using GOLD;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud date
    /// </summary>
    public class NoeudFonctionDateBuilder : INoeudBuilder
    {
        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the parenthesised form of the date function is matched here.
            bool resultat = regle == RuleConstantsEnum.RULE_FONCTIONS_DATE_LPAREN_RPAREN;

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
            // Keyword, left parenthesis, expression and right parenthesis give four children, with
            // the expression at index 2.
            int nombreTokenAttendu = 4;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == nombreTokenAttendu)
            {
                // The result is typed Date without looking at the type of the inner expression or
                // at typeAttendu.
                resultat.Result = new NoeudFonctionDate()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = "NoeudFonctionDate",
                    Expression = ObtenirReductionEnfant(reduction, 2),
                    Type = TypeReferenceEnum.Date
                };
            }
            else
            {
                // The message names this method and gives both the actual and the expected child
                // counts; Result is left unset.
                resultat.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), nombreTokenAttendu));
            }

            return resultat;
        }

        /// <summary>
        /// Methode permettant une simplification de syntaxe  reduction[x].Data => récupérer reduction[x]
        /// </summary>
        /// <param name="reduction">Reduction Parent</param>
        /// <param name="indice">Indice de  reduction[x].Data à récupérer</param>
        /// <returns>Reduction[x].data</returns>
        private static Noeud ObtenirReductionEnfant(Reduction reduction, int indice)
        {
            // The child's node is read from the Tag that the parser left on the inner reduction
            // once that reduction had been built.
            BundleResult<Noeud> resultat = reduction[indice].Data as Reduction != null ? (reduction[indice].Data as Reduction).Tag as BundleResult<Noeud> : null;

            // A null resultat here ends in an exception rather than a reported error.
            return resultat.Result;
        }
    }
}
