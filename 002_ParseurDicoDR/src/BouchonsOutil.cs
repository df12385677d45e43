/*
 * Supplies fixed placeholder values, each wrapped in a BundleResult, for functions, typed
 * references and variables. Each property getter builds a new BundleResult on every access, so a
 * caller that changes one result does not affect the next one. The three lookup methods pick a
 * placeholder from a function name, a reference type or a variable name. When no case applies they
 * return a bundle with no Result.
 */
using Framework.Commun;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ParseurDicoDR
{
    public static class BouchonsOutil
    {
        public static BundleResult<object> ValeurBouchonneeTypeValeur
        {
            get
            {
                // The int 666 boxed as object, shared by Valeur references and the DotationAAJ1
                // function.
                return new BundleResult<object>() { Result = 666 };
            }
        }

        public static BundleResult<object> ValeurBouchonneeTypeEntier
        {
            get
            {
                return new BundleResult<object>() { Result = 66 };
            }
        }

        public static BundleResult<object> ValeurBouchonneeTypeEnum
        {
            get
            {
                return new BundleResult<object>() { Result = "[BOUCHON]" };
            }
        }

        public static BundleResult<object> ValeurBouchonneeVariableCategorie_Revenu_2047ACA
        {
            get
            {
                return new BundleResult<object>() { Result = "[BOUCHON]" };
            }
        }

        public static BundleResult<object> ValeurBouchonneeTypeAdresse
        {
            get
            {
                return new BundleResult<object>() { Result = "[BOUCHON] ADRESSE" };
            }
        }

        public static BundleResult<object> ValeurBouchonneeTypeDate
        {
            get
            {
                return new BundleResult<object>() { Result = new DateTime(2019, 12, 25) };
            }
        }

        public static BundleResult<object> ValeurBouchonneeTypeBool
        {
            get
            {
                return new BundleResult<object>() { Result = true };
            }
        }


        public static BundleResult<object> ValeurBouchonneeTypeDecimal
        {
            get
            {
                return new BundleResult<object>() { Result = 1.0m };
            }
        }

        public static BundleResult<object> ValeurBouchonneeVariablePersACharg
        {
            get
            {
                // A new list is built on every access, so adding to one result's list leaves later
                // results at three entries.
                return new BundleResult<object>() { Result = new List<string>() { "[BOUCHON] Personne a charge 1", "[BOUCHON] Personne a charge 2", "[BOUCHON] Personne a charge 3" } };
            }
        }

        public static BundleResult<object> ValeurBouchonneeVariableListeDeclarants
        {
            get
            {
                return new BundleResult<object>() { Result = new List<string>() { "[BOUCHON] Declarant 1", "[BOUCHON] Declarant 2" } };
            }
        }

        /// <summary>
        /// Every function name gets the warning, including names the switch does not know. For
        /// unknown names Result keeps its default.
        /// </summary>
        public static BundleResult<object> ObtenirValeurFonction(string fonction)
        {
            BundleResult<object> res = new BundleResult<object>();

            res.AjouterAvertissement(string.Format(CultureInfo.InvariantCulture, "Fonction {0} : [BOUCHON]", fonction));

            switch (fonction)
            {
                case "SituationDeces":
                    res.Result = "Aucun";
                    break;

                case "DotationAAJ1":
                    // Reads Result from a fresh placeholder bundle, so only the value 666 is
                    // copied and none of that bundle's messages.
                    res.Result = ValeurBouchonneeTypeValeur.Result;
                    break;
            }
            return res;
        }

        public static BundleResult<object> ObtenirValeurReferenceSaisie(NoeudReferenceSaisie noeud)
        {
            BundleResult<object> res = null;

            // Chaine, Radio and Combo share the text placeholder, and Bool and Coche share true.
            // NonDefini and any type not listed leave res null.
            switch (noeud.Type)
            {
                case TypeReferenceEnum.Valeur:
                    res = ValeurBouchonneeTypeValeur;
                    break;

                case TypeReferenceEnum.Entier:
                    res = ValeurBouchonneeTypeEntier;
                    break;

                case TypeReferenceEnum.Chaine:
                case TypeReferenceEnum.Radio:
                case TypeReferenceEnum.Combo:
                    res = ValeurBouchonneeTypeEnum;
                    break;

                case TypeReferenceEnum.Bool:
                case TypeReferenceEnum.Coche:
                    res = ValeurBouchonneeTypeBool;
                    break;

                case TypeReferenceEnum.Decimal:
                    res = ValeurBouchonneeTypeDecimal;
                    break;

                case TypeReferenceEnum.Date:
                    res = ValeurBouchonneeTypeDate;
                    break;

                case TypeReferenceEnum.Adresse:
                    res = ValeurBouchonneeTypeAdresse;
                    break;

                case TypeReferenceEnum.NonDefini:
                default:
                    break;
            }
            // Replaces a null res with an empty bundle, so callers never receive null.
            if (res == null)
            {
                res = new BundleResult<object>();
            }
            return res;
        }

        public static BundleResult<object> ObtenirValeurVariable(NoeudVariable noeud)
        {
            BundleResult<object> res = null;

            // Matching is exact and case-sensitive, including the leading $. "$persacharg" falls
            // to the default empty bundle.
            switch (noeud.Valeur)
            {
                case "$PersACharg":
                    res = ValeurBouchonneeVariablePersACharg;
                    break;

                case "$Liste_Declarants":
                    res = ValeurBouchonneeVariableListeDeclarants;
                    break;

                default:
                    res = new BundleResult<object>();
                    break;
            }

            return res;
        }
    }
}
