/*
 * Runs two integration-test hosts side by side. ServiceTIDependant records in a static flag
 * whether its host finished starting or was cleaned up. ServiceTITests names it through
 * TIReference, so its tests can check that flag. The tests call the first host by service name and
 * check its answer. They also check that an unknown service name throws.
 */
using System.Threading.Tasks;
using Framework.Commun;
using Framework.TestsApi;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Framework.TestsIntegration
{
    /// <summary>
    /// A second host that ServiceTITests needs: DependantTestTI starts and stops it with ServiceTITests.
    /// </summary>
    public class ServiceTIDependant : ValvidexTestsIntegration<StartupTIDependant>
    {
        /// <summary>
        /// Becomes true only after the base ClassInitialize returns without throwing, and false
        /// after cleanup; LeServiceDependantEstDemarre reads it.
        /// </summary>
        public static bool Demarre;

        [ClassInitialize]
        public static void Initialiser(TestContext contexte)
        {
            // The base start-up comes first, so a failed start leaves Demarre false.
            ClassInitialize(contexte);
            Demarre = true;
        }

        [ClassCleanup]
        public static void Nettoyer()
        {
            ClassCleanup();
            Demarre = false;
        }
    }

    [TestClass]
    [TIReference(typeof(ServiceTIDependant))]
    public class ServiceTITests : ValvidexTestsIntegration<StartupTI>
    {
        [ClassInitialize]
        public static void Initialiser(TestContext contexte) => ClassInitialize(contexte);

        [ClassCleanup]
        public static void Nettoyer() => ClassCleanup();

        [TestMethod]
        public async Task LeServiceRepondParSonNomAvecLUtilisateurDeTest()
        {
            // "ServiceTI" matches the NomService on ControleurTI, and "ti/bonjour" is its route.
            var reponse = await ApiOutil.Get<string>("ServiceTI", "ti/bonjour");

            // On failure, every error message goes into the assertion text.
            Assert.IsTrue(reponse.IsOk, string.Join(" | ", reponse.Erreurs));
            // The test user's name and dossier id 1, joined by "|" as Bonjour builds them.
            Assert.AreEqual("utilisateur_test|1", reponse.Result);
        }

        [TestMethod]
        public void LeServiceDependantEstDemarre()
        {
            Assert.IsTrue(ServiceTIDependant.Demarre);
        }

        [TestMethod]
        public async Task UnServiceInconnuEstUneErreur()
        {
            // No host is named "ServiceAbsent"; the call must throw ValvidexException rather than
            // return a failed result.
            await Assert.ThrowsExceptionAsync<ValvidexException>(() => ApiOutil.Get<string>("ServiceAbsent", "ti/bonjour"));
        }
    }
}
