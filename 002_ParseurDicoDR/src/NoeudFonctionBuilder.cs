/*
 * Builds a NoeudFonction for the rules in the GRISERPROROGATION range and for SITUATIONDECES. The
 * function name is the text of the first child, and its type comes from a fixed name table. A name
 * missing from that table gives an error instead of a node.
 */
using System;
using System.Globalization;
using System.Reflection;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudFonctionBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Because && binds tighter than ||, this reads as: inside the GRISERPROROGATION1SCI to
            // GRISERPROROGATIONPRU8 range, or exactly SITUATIONDECES. The range check depends on
            // the order of RuleConstantsEnum.
            if (RuleConstantsEnum.RULE_FONCTIONS_GRISERPROROGATION1SCI <= regle && regle <= RuleConstantsEnum.RULE_FONCTIONS_GRISERPROROGATIONPRU8 ||
                regle == RuleConstantsEnum.RULE_FONCTIONS_SITUATIONDECES_LPAREN_RPAREN)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The lookup ignores case because it goes through ToUpperInvariant. For example,
        /// griserProrogationPru3 gives Chaine, DotationBei gives Valeur and DeclarationProduite
        /// gives Entier. Any other name returns false with NonDefini.
        /// </summary>
        private static bool InfererTypeResultatNoeudfonction(string nomFonction, out TypeReferenceEnum typeResultat)
        {
            switch (nomFonction.ToUpperInvariant())
            {
                case "GRISERPROROGATION1SCI":
                case "GRISERPROROGATION2SCI":
                case "GRISERPROROGATIONPRU1":
                case "GRISERPROROGATIONPRU2":
                case "GRISERPROROGATIONPRU3":
                case "GRISERPROROGATIONPRU4":
                case "GRISERPROROGATIONPRU5":
                case "GRISERPROROGATIONPRU6":
                case "GRISERPROROGATIONPRU7":
                case "GRISERPROROGATIONPRU8":
                case "SITUATIONDECES":
                    {
                        typeResultat = TypeReferenceEnum.Chaine;
                        break;
                    }
                case "DOTATIONAAJ1":
                case "DOTATIONBEI":
                case "DOTATIONBEJ1":
                case "DOTATIONBEJ2":
                case "DOTATIONBEJ3":
                case "DOTATIONBEL1":
                case "DOTATIONBEL2":
                case "DOTATIONBEL3":
                case "REPORTTRAVAUX":
                    {
                        typeResultat = TypeReferenceEnum.Valeur;
                        break;
                    }
                case "DECLARATIONPRODUITE":
                    {
                        typeResultat = TypeReferenceEnum.Entier;
                        break;
                    }
                default:
                    {
                        typeResultat = TypeReferenceEnum.NonDefini;
                        break;
                    }
            }
            // The boolean result only says whether a type was found, so a new function must have
            // its name added to one of the groups above.
            return typeResultat != TypeReferenceEnum.NonDefini;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            const int nbEnfantsMinimumNoeud = 1;
            var result = new BundleResult<Noeud>();
            // Only a lower bound on the child count is checked; extra children are ignored, since
            // only child 0 is read.
            if (reduction.Count() >= nbEnfantsMinimumNoeud)
            {
                var nomFct = reduction.get_Data(0).ToString();
                if (InfererTypeResultatNoeudfonction(nomFct, out TypeReferenceEnum typeResultat))
                {
                    // Nom keeps the token text as written; only the lookup is upper-cased.
                    result.Result = new NoeudFonction
                    {
                        Declaration = declaration,
                        Ecran = ecran,
                        Reference = reference,
                        Nom = nomFct,
                        Type = typeResultat
                    };
                }
                else
                {
                    result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                                "Methode {0} : le type de noeud pour la fonction {1} est non défini)",
                                                                MethodBase.GetCurrentMethod().Name, nomFct));
                }
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture,
                                                  "Methode {0} : Le nombre d'enfants " +
                                                  "de la reduction ({1}) n'est pas celui attendu ({2})",
                                                  MethodBase.GetCurrentMethod().Name,
                                                  reduction.Count(), "au moins " + nbEnfantsMinimumNoeud));
            }

            return result;
        }
    }
}
