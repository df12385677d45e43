using Framework.Commun;
using GOLD;
using System;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Builder d'un noeud <see cref="NoeudFonctionNomInvalide"/>
    /// </summary>
    public class NoeudFonctionNomInvalideBuilder : INoeudBuilder
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public NoeudFonctionNomInvalideBuilder()
        {
        }

        /// <summary>
        /// Indique si ce builder sait construire pour une regle donnée
        /// </summary>
        /// <param name="regle">regle de production</param>
        /// <returns>True si encapsulé, false sinon</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the NOMINVALIDE production is handled by this builder.
            return
                (regle == RuleConstantsEnum.RULE_FONCTIONS_NOMINVALIDE_LPAREN_RPAREN);
        }

        /// <summary>
        /// On construit le noeud d'une reduction
        /// </summary>
        /// <param name="reduction">reduction de GOLD</param>
        /// <param name="declaration">declaration de référence</param>
        /// <param name="ecran">ecran de référence (peut etre nulle)</param>
        /// <param name="reference">reference</param>
        /// <param name="typeAttendu">type attendu</param>
        /// <returns>Noeud construit (BundleResult)</returns>
        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            // Four symbols: keyword, opening parenthesis, argument, closing parenthesis.
            const int NOMBRE_ELEMENT_ATTENDU = 4;

            BundleResult<Noeud> result = new BundleResult<Noeud>();

            if (reduction.Count() == NOMBRE_ELEMENT_ATTENDU)
            {
                // The argument is stored without any type check, unlike the month builder.
                result.Result = new NoeudFonctionNomInvalide()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = nameof(NoeudFonctionNomInvalide),
                    Expression = reduction.ObtenirNoeudEnfant(2),
                    Type = TypeReferenceEnum.Bool,
                };
            }
            else
            {
                // A wrong count is reported in the bundle and Result stays null.
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), NOMBRE_ELEMENT_ATTENDU));
            }

            return result;
        }
    }
}
