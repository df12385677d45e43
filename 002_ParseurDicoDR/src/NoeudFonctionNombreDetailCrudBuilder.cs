/*
 * Builds an integer-typed NoeudFonctionNombreDetailCrud whose single parameter is a reference
 * named inside the parentheses, either bare or qualified as declaration.reference. The private
 * helper splits that name, resolves it through the reference provider chosen for the builder's
 * millesime, and wraps the result in a NoeudReferenceSaisie. A wrong symbol count is reported as
 * an error in the returned bundle. By contrast, non-string symbol data or an unknown reference
 * throws ApplicationException out of Construire.
 */
using Framework.Commun;
using GOLD;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Builder d'un noeud <see cref="NoeudFonctionNombreDetailCrud"/>
    /// </summary>
    public class NoeudFonctionNombreDetailCrudBuilder : NoeudBuilderMillesimeBase, INoeudBuilder
    {
        /// <summary>
        /// Set once in the constructor and shared by every Construire call.
        /// </summary>
        private IFournisseurParametrageReferences fournisseurParametrage;

        /// <summary>
        /// Default ctor
        /// </summary>
        /// <param name="millesime">millesime de travail</param>
        /// <param name="fournisseurParametrage">fournisseur parametrage de reference</param>
        public NoeudFonctionNombreDetailCrudBuilder(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrage) : base(millesime)
        {
            // First throws InvalidOperationException if no provider accepts the millesime;
            // otherwise the first one that does is kept.
            this.fournisseurParametrage = fournisseurParametrage.First(f => f.SaitTraiter(millesime));
        }

        /// <summary>
        /// Indique si ce builder sait construire pour une regle donnée
        /// </summary>
        /// <param name="regle">regle de production</param>
        /// <returns>True si encapsulé, false sinon</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Two rule forms are accepted, with a property-or-link name or with an integer in the
            // parentheses; both go through the same helper, which requires the symbol's Data to be
            // a string.
            return
                (regle == RuleConstantsEnum.RULE_FONCTIONS_NOMBREDETAILCRUD_LPAREN_PROPRIETECLASSEOULIEN_RPAREN)
                || (regle == RuleConstantsEnum.RULE_FONCTIONS_NOMBREDETAILCRUD_LPAREN_ENTIER_RPAREN);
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
            // The count must match exactly, and the parameter is read from index 2.
            const int NOMBRE_ELEMENT_ATTENDU = 4;

            BundleResult<Noeud> result = new BundleResult<Noeud>();

            if (reduction.Count() == NOMBRE_ELEMENT_ATTENDU)
            {
                // ObtenirReductionEnfant throws on failure, so an exception escapes here instead
                // of a bundle error being returned.
                result.Result = new NoeudFonctionNombreDetailCrud()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = nameof(NoeudFonctionNombreDetailCrud),
                    Parametre = ObtenirReductionEnfant(reduction, 2, declaration),
                    Type = TypeReferenceEnum.Entier,
                };
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), NOMBRE_ELEMENT_ATTENDU));
            }

            return result;
        }

        /// <summary>
        /// Resolves the symbol at indice to a parametred reference; it either returns a node or
        /// throws ApplicationException, never null.
        /// </summary>
        private NoeudReferenceSaisie ObtenirReductionEnfant(Reduction reduction, int indice, string declaration)
        {
            string declarationLiee;
            // Initialised so the non-string error message below can format it; on that path it is
            // always empty.
            string referenceLiee = string.Empty;

            // The as cast gives null for any Data that is not a string, which leads to the
            // exception below.
            string chaine = (reduction[indice].Data as string);
            if (chaine != null)
            {
                // Without a dot, the name is read in the caller's declaration: "R1" with
                // declaration "D" is looked up as D / R1.
                if (!chaine.Contains('.', StringComparison.InvariantCulture))
                {
                    declarationLiee = declaration;
                    referenceLiee = chaine;
                }
                else
                {
                    // With a dot, "D2.R1" gives declaration "D2" and reference "R1"; only the
                    // first two parts are used, so "A.B.C" resolves A / B, and "D2." gives an
                    // empty reference name.
                    string[] phraseCoupee = (reduction[indice].Data as string).Split('.', StringSplitOptions.None);
                    declarationLiee = phraseCoupee[0];
                    referenceLiee = phraseCoupee[1];
                }
            }
            else
            {
                throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Methode NoeudFonctionNombreDetailCrudBuilder.ObtenirReductionEnfant : la reference attendue ({0}) n'est pas une chaine", referenceLiee));
            }

            // The returned node takes Declaration and Nom from the parametrage rather than from
            // the parsed strings; Ecran is not set.
            if (fournisseurParametrage.ObtenirParametragePourReference(declarationLiee, referenceLiee, out ParametrageReferenceComplet param))
            {
                return new NoeudReferenceSaisie()
                {
                    Declaration = param.Declaration,
                    Reference = param.Nom,
                    Type = param.Type
                };
            }

            // Reached only when the lookup fails; the message shows the declaration and reference
            // pair that was tried.
            throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "aucun parametrage trouvée pour la reference {0}.{1}", declarationLiee, referenceLiee));
        }
    }
}
