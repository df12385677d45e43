using Framework.Commun;
using GOLD;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud FonctionEstNonCocheReferenceSansParenthese
    /// </summary>
    public class NoeudFonctionEstNonCocheReferenceSansParentheseBuilder : INoeudBuilder
    {
        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // The form without parentheses: the keyword directly followed by a property or link.
            bool resultat = regle == RuleConstantsEnum.RULE_FONCTIONS_ESTNONCOCHE_PROPRIETECLASSEOULIEN;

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
            // Two children: the keyword, then at index 1 the property name.
            int nombreTokenAttendu = 2;
            int numeroParametre = 1;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == nombreTokenAttendu)
            {
                // Nom is "NoeudFonctionEstCocheReference" although the node type is
                // NoeudFonctionEstNonCocheReference, so Nom alone does not tell the two apart.
                resultat.Result = new NoeudFonctionEstNonCocheReference()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = "NoeudFonctionEstCocheReference",
                    Parametre = new NoeudReferenceSaisie()
                    {
                        Declaration = declaration,
                        Ecran = null,
                        Reference = reduction[numeroParametre].Data as string,
                        Type = TypeReferenceEnum.Bool
                    },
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
