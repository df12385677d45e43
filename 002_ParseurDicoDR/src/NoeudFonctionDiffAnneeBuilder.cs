using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud DiffAnnee
    /// </summary>
    public class NoeudFonctionDiffAnneeBuilder : INoeudBuilder
    {
        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            bool resultat = regle == RuleConstantsEnum.RULE_FONCTIONS_DIFFANNEE_LPAREN_SEMI_RPAREN;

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
            // Six children: keyword, left parenthesis, first date, semicolon, second date and
            // right parenthesis.
            int nombreTokenAttendu = 6;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();
            Noeud date1 = null;
            Noeud date2 = null;

            if (reduction.Count() == nombreTokenAttendu)
            {
                // The two dates are read at indices 2 and 4, which skips the semicolon at index 3.
                date1 = reduction.ObtenirNoeudEnfant(2);
                date2 = reduction.ObtenirNoeudEnfant(4);

                // When either child node is missing, the result is left empty without any error
                // being added.
                if (date1 != null && date2 != null)
                {
                    // Date1 and Date2 keep the order in which they were written; their types are
                    // not checked to be Date.
                    resultat.Result = new NoeudFonctionDiffAnnee()
                    {
                        Declaration = declaration,
                        Ecran = ecran,
                        Reference = reference,
                        Date1 = date1,
                        Date2 = date2,
                        Nom = "DiffAnnee",
                        Type = TypeReferenceEnum.Entier
                    };
                }
            }

            // Unlike the other builders, a wrong child count also gives an empty result with no
            // error.
            return resultat;
        }
    }
}
