using Framework.Commun;
using GOLD;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud CommunInvalide
    /// </summary>
    public class NoeudFonctionCommuneInvalideBuilder : INoeudBuilder
    {
        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the empty-argument function rule is matched; any other rule, including a
            // variant with parameters, is left to another builder.
            bool resultat = regle == RuleConstantsEnum.RULE_FONCTIONS_COMMUNEINVALIDE_LPAREN_RPAREN;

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
            // Four children: the function keyword, the left parenthesis, the inner expression and
            // the right parenthesis, so the argument sits at index 2.
            int nombreTokenAttendu = 4;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == nombreTokenAttendu)
            {
                // The node is typed Date whatever typeAttendu says; the expected type is never
                // checked here.
                resultat.Result = new NoeudFonctionCommuneInvalide()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = "NoeudFonctionCommuneInvalide",
                    Expression = ObtenirReductionEnfant(reduction, 2),
                    Type = TypeReferenceEnum.Date
                };
            }
            else
            {
                // On a wrong child count, Result stays unset and only the error is carried back to
                // the caller.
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
            // Index 2 must hold a Reduction whose Tag was already filled by the builder of the
            // inner expression, so children are always built before their parent.
            BundleResult<Noeud> resultat = reduction[indice].Data as Reduction != null ? (reduction[indice].Data as Reduction).Tag as BundleResult<Noeud> : null;

            // When the child is not a Reduction or its Tag is not a BundleResult<Noeud>, resultat
            // is null and this line throws instead of reporting an error.
            return resultat.Result;
        }
    }
}
