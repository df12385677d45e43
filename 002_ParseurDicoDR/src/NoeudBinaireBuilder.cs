/*
 * Builds a NoeudOperationBinaire for twelve binary-operator rules: logical or and and, six
 * comparisons, and four arithmetic operations. The reduction's rule index selects the
 * OperateurBinaireEnum. The left and right operands are the nodes already built for children 0 and
 * 2. The result type is inferred from the two operand types and the operator.
 */
using System;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
    public class NoeudBinaireBuilder : INoeudBuilder
    {
        /// <summary>
        /// This list must match the rules handled by ObtenirOperateurFromReduction; a rule accepted
        /// here but missing there makes Construire throw.
        /// </summary>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            switch (regle)
            {
                case RuleConstantsEnum.RULE_OUEXP_OU:
                case RuleConstantsEnum.RULE_ETEXP_ET:
                case RuleConstantsEnum.RULE_COMPEXP_GT:
                case RuleConstantsEnum.RULE_COMPEXP_LT:
                case RuleConstantsEnum.RULE_COMPEXP_LTEQ:
                case RuleConstantsEnum.RULE_COMPEXP_GTEQ:
                case RuleConstantsEnum.RULE_COMPEXP_EQ:
                case RuleConstantsEnum.RULE_COMPEXP_LTGT:
                case RuleConstantsEnum.RULE_ADDEXP_PLUS:
                case RuleConstantsEnum.RULE_ADDEXP_MINUS:
                case RuleConstantsEnum.RULE_MULTEXP_TIMES:
                case RuleConstantsEnum.RULE_MULTEXP_DIV:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps the reduction's rule index to its operator. Any other rule throws
        /// ArgumentException, which is not turned into a BundleResult error.
        /// </summary>
        private static OperateurBinaireEnum ObtenirOperateurFromReduction(GOLD.Reduction reduction)
        {
            switch ((RuleConstantsEnum)reduction.Parent.TableIndex())
            {
                case RuleConstantsEnum.RULE_OUEXP_OU: return OperateurBinaireEnum.OuLogique;
                case RuleConstantsEnum.RULE_ETEXP_ET: return OperateurBinaireEnum.EtLogique;
                case RuleConstantsEnum.RULE_COMPEXP_GT: return OperateurBinaireEnum.Superieur;
                case RuleConstantsEnum.RULE_COMPEXP_LT: return OperateurBinaireEnum.Inferieur;
                case RuleConstantsEnum.RULE_COMPEXP_LTEQ: return OperateurBinaireEnum.InferieurOuEgal;
                case RuleConstantsEnum.RULE_COMPEXP_GTEQ: return OperateurBinaireEnum.SuperieurOuEgal;
                case RuleConstantsEnum.RULE_COMPEXP_EQ: return OperateurBinaireEnum.Egal;
                case RuleConstantsEnum.RULE_COMPEXP_LTGT: return OperateurBinaireEnum.Different;
                case RuleConstantsEnum.RULE_ADDEXP_PLUS: return OperateurBinaireEnum.Addition;
                case RuleConstantsEnum.RULE_ADDEXP_MINUS: return OperateurBinaireEnum.Soustraction;
                case RuleConstantsEnum.RULE_MULTEXP_TIMES: return OperateurBinaireEnum.Multiplication;
                case RuleConstantsEnum.RULE_MULTEXP_DIV: return OperateurBinaireEnum.Division;
                default: throw new ArgumentException("ObtenirOperateurFromReduction");
            }
        }

        public BundleResult<Noeud> Construire(GOLD.Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            const int nbEnfantsNoeudExpression = 3; // exp + operateur + exp
            var result = new BundleResult<Noeud>();
            // Both operands are read before the child count is checked; child 1, the operator
            // token, is skipped.
            var operandeGauche = ReductionExtension.ObtenirNoeudEnfant(reduction, 0);
            var operandeDroit = ReductionExtension.ObtenirNoeudEnfant(reduction, 2);
            OperateurBinaireEnum operateur = ObtenirOperateurFromReduction(reduction);
            // Any child count other than three is reported as an error in the result rather than
            // thrown.
            if (reduction.Count() == nbEnfantsNoeudExpression)
            {
                // The type is inferred from the operand nodes, so both must already carry their
                // own Type.
                result.Result = new NoeudOperationBinaire
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    OperandeGauche = operandeGauche,
                    OperandeDroit = operandeDroit,
                    Operateur = operateur,
                    Type = InfererTypeResultat(operandeGauche.Type, operandeDroit.Type, operateur)
                };
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                  "Le nombre d'enfants " +
                                                  "de la reduction ({0}) n'est pas celui attendu ({1})",
                                                  reduction.Count(), nbEnfantsNoeudExpression));
            }
            return result;
        }

        /// <summary>
        /// Arithmetic treats TypeReferenceEnum as flags and combines the two operand types with a
        /// bitwise AND, so only bits set in both survive. Comparisons and logical operators always
        /// give Bool, whatever the operand types. Any operator not listed leaves NonDefini.
        /// </summary>
        private static TypeReferenceEnum InfererTypeResultat(TypeReferenceEnum typeOperande1, TypeReferenceEnum typeOperande2, OperateurBinaireEnum operateur)
        {
            TypeReferenceEnum typeResultat = TypeReferenceEnum.NonDefini;
            switch (operateur)
            {
                case OperateurBinaireEnum.Addition:          //  "+" Sum Operation
                case OperateurBinaireEnum.Division:          // "/" Division Oper
                case OperateurBinaireEnum.Multiplication:    // "*" Multiplication Oper
                case OperateurBinaireEnum.Soustraction:    // "-" Subtraction Oper
                    // The same type on both sides comes back unchanged; for two different types,
                    // the outcome depends on which bits their values share.
                    typeResultat = typeOperande1 & typeOperande2;
                    break;
                case OperateurBinaireEnum.Egal:          //  "=" Equal logical op
                case OperateurBinaireEnum.SuperieurOuEgal:   //  ">=" Greater or Equal logical op
                case OperateurBinaireEnum.Superieur:      //  ">" Greater logical op
                case OperateurBinaireEnum.Inferieur:      //  "<" lower logical op
                case OperateurBinaireEnum.InferieurOuEgal:   //  "<=" lower or Equal logical op
                case OperateurBinaireEnum.Different://  "<>" NotEqual logical op string logic
                case OperateurBinaireEnum.EtLogique:     //  "&" et logique
                case OperateurBinaireEnum.OuLogique:     //  "|" ou logique
                    typeResultat = TypeReferenceEnum.Bool;
                    break;
            }
            return typeResultat;
        }
    }
}
