/*
 * Builds a unary operation node for the minus and NON rules from a two-item reduction, with the
 * operator token first and the operand node second. The operator is derived from the rule that
 * produced the reduction, not from the token text. The node's type is copied from its operand.
 */
using System;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudUnaireBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_UNAIREEXP_MINUS || regle == RuleConstantsEnum.RULE_UNAIREEXP_NON;
        }

        /// <summary>
        /// Reads the rule index of the reduction's parent production. Any rule other than the two
        /// unary ones throws ArgumentException, which SaitConstruire rules out when callers check
        /// it first.
        /// </summary>
        private static OperateurUnaireEnum ObtenirOperateurFromReduction(Reduction reduction)
        {
            switch ((RuleConstantsEnum)reduction.Parent.TableIndex())
            {
                case RuleConstantsEnum.RULE_UNAIREEXP_MINUS:
                    return OperateurUnaireEnum.Moins;
                case RuleConstantsEnum.RULE_UNAIREEXP_NON:
                    return OperateurUnaireEnum.Non;
                default:
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "NoeudUnaireBuilder : Aucun operateur unaire ne correspond à la regle {0}", (RuleConstantsEnum)reduction.Parent.TableIndex()));
            }
        }


        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            // Item 0 is the operator token and is never read as a node; only item 1 is.
            var tailleReductionAttendu = 2;
            var indicePartValueRegleUnaire = 1;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == tailleReductionAttendu)
            {
                // The operand's Type is read directly, so the operand node at item 1 must already
                // exist when this runs.
                resultat.Result = new NoeudOperationUnaire()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Operande = reduction.ObtenirNoeudEnfant(indicePartValueRegleUnaire),
                    Operateur = ObtenirOperateurFromReduction(reduction),
                    Type = reduction.ObtenirNoeudEnfant(indicePartValueRegleUnaire).Type

                };
            }
            else
            {
                resultat.AjouterErreur(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Le nombre d'enfants de la reduction ({0}) n'est pas celui attendu ({1})", reduction.Count(), tailleReductionAttendu));
            }

            return resultat;
        }
    }
}
