/*
 * Builds a NoeudFonctionAnnee from a four-child reduction: function token, opening parenthesis,
 * argument expression, closing parenthesis. The argument node, already built, is read from child 2
 * and accepted only when its Type is Date. The resulting node is typed Entier.
 */
using System.Globalization;
using System.Reflection;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudFonctionAnneeBuilder : INoeudBuilder
    {
        public NoeudFonctionAnneeBuilder()
        {
        }

        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_FONCTIONS_ANNEE_LPAREN_RPAREN;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            const int nbEnfantsNoeud = 4;
            var result = new BundleResult<Noeud>();
            if (reduction.Count() == nbEnfantsNoeud)
            {
                // Reads the node that Compilateur stored in child 2's Tag. An argument that is not
                // a Date, such as a Chaine expression, gives an error instead of a node.
                var date = ObtenirReductionEnfant(reduction, 2);
                if (date.Type == TypeReferenceEnum.Date)
                {
                    result.Result = new NoeudFonctionAnnee
                    {
                        Declaration = declaration,
                        Ecran = ecran,
                        Reference = reference,
                        Nom = "NoeudFonctionAnnee",
                        Expression = date,
                        Type = TypeReferenceEnum.Entier
                    };
                }
                else
                {
                    result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                "Methode {0} : Le noeud a traiter n'est pas du type date)",
                                                MethodBase.GetCurrentMethod().Name));
                }
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                    "Methode {0} : Le nombre d'enfants " +
                                                    "de la reduction ({1}) n'est pas celui attendu ({2})",
                                                    MethodBase.GetCurrentMethod().Name,
                                                    reduction.Count(), nbEnfantsNoeud));
            }
            return result;
        }

        /// <summary>
        /// Relies on the child being a reduction whose Tag holds a BundleResult of Noeud, as
        /// Compilateur sets for every reduction.
        /// </summary>
        private static Noeud ObtenirReductionEnfant(Reduction reduction, int indice)
        {
            return ((((reduction[indice].Data as Reduction).Tag as BundleResult<Noeud>)).Result);
        }
    }
}
