using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Framework.Commun.Config
{
    /// <summary>
    /// SGBD visé par un DataStore ou une migration.
    /// </summary>
    public enum SgbdEnum
    {
        [Description("NotSet")]
        NotSet = 0,
        [Description("SQL")]
        SqlServer,
        [Description("Oracle")]
        Oracle,
        [Description("Firebird")]
        Firebird,
        [Description("Interbase")]
        Interbase,
        [Description("MySql")]
        MySql
    }

    public static class EnumExtension
    {
        /// <summary>
        /// Texte de l'attribut Description de la valeur, ou son nom à défaut.
        /// </summary>
        public static string GetDescription(this Enum valeur)
        {
            var description = valeur.GetType().GetMember(valeur.ToString()).FirstOrDefault()?.GetCustomAttribute<DescriptionAttribute>();
            return description?.Description ?? valeur.ToString();
        }
    }

    /// <summary>
    /// Seuil de statut d'un BundleResult en dessous duquel le résultat est bon.
    /// </summary>
    public static class ResultStatus
    {
        public const NiveauErreurEnum NOK = NiveauErreurEnum.Erreur;
    }
}
