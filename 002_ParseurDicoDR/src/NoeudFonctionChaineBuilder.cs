/*
 * Builds a NoeudFonctionChaine from a four-child reduction: function token, parenthesis, argument,
 * parenthesis. The argument node built earlier is read from child 2's Tag and kept as Expression.
 * Unlike the ANNEE builder, the argument's type is not checked, and the result is always typed
 * Chaine.
 */
using System.Globalization;
using System.Reflection;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudFonctionChaineBuilder : INoeudBuilder
    {
        public NoeudFonctionChaineBuilder()
        {
        }

        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_FONCTIONS_CHAINE_LPAREN_RPAREN;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            const int nbEnfantsNoeud = 4;
            var result = new BundleResult<Noeud>();
            // Any child count other than four is reported as an error rather than building a
            // partial node.
            if (reduction.Count() == nbEnfantsNoeud)
            {
                result.Result = new NoeudFonctionChaine
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = "NoeudFonctionChaine",
                    Expression = ObtenirReductionEnfant(reduction, 2),
                    Type = TypeReferenceEnum.Chaine
                };
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                  "Methode {0} : Le nombre d'enfants " +
                                                  "de la reduction ({1}) n'est pas celui attendu ({2})",
                                                  MethodBase.GetCurrentMethod().Name, reduction.Count(), nbEnfantsNoeud));
            }

            return result;
        }

        /// <summary>
        /// Same lookup as in NoeudFonctionAnneeBuilder: the child at indice must be a reduction
        /// whose Tag holds the BundleResult that Compilateur stored.
        /// </summary>
        private static Noeud ObtenirReductionEnfant(Reduction reduction, int indice)
        {
            return ((((reduction[indice].Data as Reduction).Tag as BundleResult<Noeud>)).Result);
        }
    }
}
