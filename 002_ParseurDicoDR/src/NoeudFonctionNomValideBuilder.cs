using Framework.Commun;
using GOLD;
using System;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Builder d'un noeud <see cref="NoeudFonctionNomValide"/>
    /// </summary>
    public class NoeudFonctionNomValideBuilder : INoeudBuilder
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public NoeudFonctionNomValideBuilder()
        {
        }

        /// <summary>
        /// Indique si ce builder sait construire pour une regle donnée
        /// </summary>
        /// <param name="regle">regle de production</param>
        /// <returns>True si encapsulé, false sinon</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the NOMVALIDE production is handled by this builder.
            return
                (regle == RuleConstantsEnum.RULE_FONCTIONS_NOMVALIDE_LPAREN_RPAREN);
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
                // The argument is stored as is, with no check on its type.
                result.Result = new NoeudFonctionNomValide()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = nameof(NoeudFonctionNomValide),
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
