using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud DateReference
    /// </summary>
    public class NoeudFonctionDateReferenceBuilder : INoeudBuilder
    {
        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // The rule is matched by name only; the children of the reduction are never read.
            bool resultat = regle == RuleConstantsEnum.RULE_FONCTIONS_DATEREFERENCE_LPAREN_RPAREN;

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
            // No child count is checked, so every reduction of this rule gives a node and never an
            // error.
            BundleResult<Noeud> resultat = new BundleResult<Noeud>()
            {
                Result = new NoeudFonctionDateReference()
                {
                    Declaration = declaration,
                    Ecran = "null",
                    Reference = string.Empty,
                    Nom = "DateReference",
                    Type = TypeReferenceEnum.Date
                }
            };

            return resultat;
        }
    }
}
