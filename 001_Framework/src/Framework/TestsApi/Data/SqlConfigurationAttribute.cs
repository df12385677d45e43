using Framework.Commun.Config;
using System;

namespace Framework.TestsApi.Data
{
    /// <summary>
    /// SqlConfigurationAttribute
    /// Identifier la configuration SQL pour une classe
    /// PathConfigurationJsonFile : path du fichier de propriété appSettings.json
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    [Obsolete("Ne plus utiliser, utiliser l'appsettings.json")]
    public class SqlConfigurationAttribute : AppSettingsFileAttribute
    {
        /// <summary>
        /// Points to a JSON settings file; TypeSgbd stays at its default value.
        /// </summary>
        public SqlConfigurationAttribute(string pathConfigurationJsonFile) : base(pathConfigurationJsonFile)
        {

        }

        /// <summary>
        /// Créé une configuration SQL par Défaut en se basant sur une configuration connu par la lib Framework.Framework
        /// </summary>
        /// <param name="typeSgbd">Type du SGBD</param>
        public SqlConfigurationAttribute(SgbdEnum typeSgbd) : base(string.Empty)
        {
            TypeSgbd = typeSgbd;
        }

        /// <summary>
        /// Type de Sgbd si non null, je n'ai pas besoin du fichier json
        /// </summary> 
        public SgbdEnum TypeSgbd { get; }
    }
}
