/*
 * Builds a NoeudConstante from a literal token, choosing between string and decimal from the token
 * text. Quoted text becomes a Chaine with its quotes stripped. Text readable as a plain decimal
 * becomes a Decimal value. Anything else keeps the raw token as its value, with type NonDefini.
 */
using System;
using System.Globalization;
using System.Reflection;
using Framework.Commun;

namespace ParseurDicoDR
{
    public class NoeudConstanteBuilder : INoeudBuilder
    {
        /// <summary>
        /// Relies on the value rules being declared next to each other in RuleConstantsEnum, from
        /// RULE_VALUE_RIEN to RULE_VALUE_DECIMAL inclusive.
        /// </summary>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            if (RuleConstantsEnum.RULE_VALUE_RIEN <= regle &&
                regle <= RuleConstantsEnum.RULE_VALUE_DECIMAL)
            {
                return true;
            }
            return false;
        }

        private static TypeReferenceEnum InfererTypeNoeudFromValeur(object valeur, out object valeurTypee)
        {
            valeurTypee = null;

            string valeurString = valeur.ToString();
            // The index sum is positive when a quote sits anywhere after the first character. With
            // no quote it is -1 + -1 = -2, and with only a leading quote it is 0 + 0 = 0. For "ab"
            // with quotes at 0 and 3 it is 3. The text is returned with its quotes still on.
            if (valeurString.Length > 1 && (valeurString.IndexOf('"', StringComparison.OrdinalIgnoreCase) + valeurString.LastIndexOf('"')) > 0)
            {
                valeurTypee = valeurString;
                return TypeReferenceEnum.Chaine;
            }
            decimal valeurDecimal;
            // Only digits and one dot are accepted. "12.5" gives 12.5, while "-3", "1,5" or " 7"
            // fail and fall through to NonDefini.
            if (decimal.TryParse(valeurString, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out valeurDecimal))
            {
                valeurTypee = valeurDecimal;
                return TypeReferenceEnum.Decimal;
            }
            return TypeReferenceEnum.NonDefini;
        }

        public BundleResult<Noeud> Construire(GOLD.Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            const int nbEnfantsNoeud = 1;
            var result = new BundleResult<Noeud>();
            if (reduction.Count() == nbEnfantsNoeud)
            {
                object valeur = reduction.get_Data(0);
                TypeReferenceEnum type = InfererTypeNoeudFromValeur(valeur, out object valeurTypee);
                if (type == TypeReferenceEnum.Chaine) { valeur = valeurTypee.ToString().Trim('"'); }
                if (type == TypeReferenceEnum.Decimal) { valeur = valeurTypee; }
                result.Result = new NoeudConstante
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Valeur = valeur,
                    Type = type
                };
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                  "Methode {3}.{0} : Le nombre d'enfants " +
                                                  "de la reduction ({1}) n'est pas celui attendu ({2})",
                                                  MethodBase.GetCurrentMethod().Name,
                                                  reduction.Count(), nbEnfantsNoeud,
                                                  GetType().Name));
            }

            return result;
        }
    }
}
