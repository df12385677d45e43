using Framework.Commun;
using GOLD;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Builder d'un noeud <see cref="NoeudFonctionPaysSelectionne"/>
    /// </summary>
    public class NoeudFonctionPaysSelectionneBuilder : NoeudFonctionAdresseBuilderBase, INoeudBuilder
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public NoeudFonctionPaysSelectionneBuilder(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrage,IFournisseurFormulesCompilees fournisseurFormulesCompilees) : base(millesime, fournisseurParametrage, fournisseurFormulesCompilees)
        {
        }

        /// <summary>
        /// Indique si ce builder sait construire pour une regle donnée
        /// </summary>
        /// <param name="regle">regle de production</param>
        /// <returns>True si encapsulé, false sinon</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the PAYSSELECTIONNE form taking a class property or link is accepted.
            return
                (regle == RuleConstantsEnum.RULE_FONCTIONS_PAYSSELECTIONNE_LPAREN_PROPRIETECLASSEOULIEN_RPAREN);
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
            // Four symbols: keyword, opening parenthesis, property or link token, closing
            // parenthesis.
            const int NOMBRE_ELEMENT_ATTENDU = 4;

            BundleResult<Noeud> result = new BundleResult<Noeud>();

            if (reduction.Count() == NOMBRE_ELEMENT_ATTENDU)
            {
                // The node yields a Chaine while its argument is resolved as Entier.
                result.Result = new NoeudFonctionPaysSelectionne()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = nameof(NoeudFonctionPaysSelectionne),
                    Parametre = ObtenirNoeudEnfant(reduction, 2, declaration, TypeReferenceEnum.Entier),
                    Type = TypeReferenceEnum.Chaine,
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
