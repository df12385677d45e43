/*
 * Supplies a fixed test user and application context, plus an attribute naming a test class's JSON
 * settings file.
 */
using System;
using Framework.Security.Base;
using Framework.Session;

namespace Framework.TestsApi
{
    /// <summary>
    /// Utilisateur et contexte applicatif des tests d'intégration.
    /// </summary>
    public static class FakeInstancesHelper
    {
        /// <summary>
        /// Each read returns a new instance, so one test changing it leaves the others unaffected.
        /// The tenant Guid is Guid.Empty.
        /// </summary>
        public static Utilisateur FakeUtilisateur => new Utilisateur
        {
            Name = "utilisateur_test",
            Email = "utilisateur_test@company.example",
            Role = "Test",
            IdTenant = "1",
            GuidTenant = Guid.Empty
        };

        /// <summary>
        /// All four identifiers are 1.
        /// </summary>
        public static ContexteApplicatif FakeContexteApplicatif => new ContexteApplicatif { FicheClientId = 1, DossierId = 1, MissionId = 1, ProjetId = 1 };
    }

    /// <summary>
    /// Fichier de configuration JSON d'une classe de test.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AppSettingsFileAttribute : Attribute
    {
        /// <summary>
        /// Inherited = true lets derived test classes carry the file when attributes are read with
        /// inheritance.
        /// </summary>
        public AppSettingsFileAttribute(string pathConfigurationJsonFile)
        {
            PathConfigurationJsonFile = pathConfigurationJsonFile;
        }

        public string PathConfigurationJsonFile { get; }
    }
}
