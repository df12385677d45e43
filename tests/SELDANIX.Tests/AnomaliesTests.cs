/*
 * Calls the anomaly service over HTTP through the Service fixture that xUnit shares across this
 * collection. Evaluer posts a JSON body for a chosen dossier, and Lire asserts an HTTP success and
 * parses the reply into isOk, result and erreurs. The tests cover evaluation per declaration and
 * values supplied in the request. They also cover the v2 route's hex-encoded dossier, error
 * replies, a screen's anomaly list and the list of formulas that failed to compile.
 * EstPretCompareLesVersions writes configuration files beside the service assembly and deletes
 * them in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SELDANIX.Anomalies.Contrats;
using Xunit;

namespace SELDANIX.Tests
{
    /// <summary>
    /// The service's jobs through HTTP, on the data set of 003_SELDANIX/base.
    /// </summary>
    [Collection(nameof(Service))]
    public class AnomaliesTests
    {
        /// <summary>
        /// The fixture instance xUnit hands to every class of this collection.
        /// </summary>
        private readonly Service service;

        public AnomaliesTests(Service service)
        {
            this.service = service;
        }

        /// <summary>
        /// Fails on a non-success status, with the status code as the message, then blocks on the
        /// body and parses it as a JSON object.
        /// </summary>
        private static JObject Lire(HttpResponseMessage reponse)
        {
            Assert.True(reponse.IsSuccessStatusCode, reponse.StatusCode.ToString());
            return JObject.Parse(reponse.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// By default every call targets Service.BaseDossier; a test passes another value to reach
        /// the v2 encoding.
        /// </summary>
        private JObject Evaluer(string route, string corps, string repertoireDossier = Service.BaseDossier)
        {
            var contenu = new StringContent(corps, Encoding.UTF8, "application/json");
            return Lire(service.Client(repertoireDossier).PostAsync(route, contenu).Result);
        }

        [Fact]
        public void LesAnomaliesSontEvalueesSurLesValeursDuDossier()
        {
            const string anomalies = "[1001,1002,1004,1005,1006,1007,1008,1009,1010]";
            var dupont = Evaluer("/anomalies/2019", "{\"Declaration\":\"DUPONT JEAN\",\"Anomalies\":" + anomalies + "}");
            Assert.True(dupont["isOk"].Value<bool>(), dupont.ToString());
            // Every requested anomaly must be raised for DUPONT JEAN, and a failure names the
            // anomaly id.
            Assert.All(((JObject)dupont["result"]).Properties(), p => Assert.True(p.Value.Value<bool>(), p.Name));

            var martin = Evaluer("/anomalies/2019", "{\"Declaration\":\"MARTIN LUC\",\"Anomalies\":" + anomalies + "}");
            // Only the CRUD root, stored per class and not per declaration, is raised for both.
            Assert.Equal(new[] { "1009" }, ((JObject)martin["result"]).Properties().Where(p => p.Value.Value<bool>()).Select(p => p.Name));
        }

        [Fact]
        public void UneValeurFournieChangeLeResultat()
        {
            // Values sent in the request replace the stored ones for class D2042: AAJ1 becomes
            // 1000 and AAR1 becomes an address with only a postal code. This turns 1001 and 1004,
            // which are raised on the stored data, to false.
            var resultat = Evaluer("/anomalies/2019", "{\"Declaration\":\"DUPONT JEAN\",\"Anomalies\":[1001,1004,1007],\"Valeurs\":[{\"Classe\":\"D2042\",\"Proprietes\":[{\"Nom\":\"AAJ1\",\"Valeur\":1000},{\"Nom\":\"AAR1\",\"Valeur\":{\"aCodePostal\":\"75001\"}}]}]}");

            Assert.True(resultat["isOk"].Value<bool>(), resultat.ToString());
            Assert.False(resultat["result"]["1001"].Value<bool>());
            Assert.False(resultat["result"]["1004"].Value<bool>());
            // An address holding only its postal code (no street, no Nature) is neither empty nor complete.
            Assert.False(resultat["result"]["1007"].Value<bool>());
        }

        [Fact]
        public void LaV2LitLeDossierEnHexadecimal()
        {
            // Each character becomes two lowercase hex digits, so "ab" becomes "6162".
            var hexa = string.Concat(Service.BaseDossier.Select(c => ((int)c).ToString("x2")));
            // The v2 route reads the hex-encoded dossier and raises 1001 as the plain route does.
            var resultat = Evaluer("/anomalies/v2/2019", "{\"Declaration\":\"DUPONT JEAN\",\"Anomalies\":[1001]}", hexa);

            Assert.True(resultat["result"]["1001"].Value<bool>());
        }

        [Fact]
        public void LesErreursDesAppelsSontRendues()
        {
            // The unknown id 999 gives isOk false with an error message that names the id, while
            // the HTTP call itself still succeeds.
            var inconnue = Evaluer("/anomalies/2019", "{\"Declaration\":\"DUPONT JEAN\",\"Anomalies\":[999]}");
            Assert.False(inconnue["isOk"].Value<bool>());
            Assert.Contains("999", inconnue["erreurs"][0]["message"].Value<string>());
            // The call stack stays in the service's log.
            Assert.DoesNotContain(" at ", inconnue["erreurs"][0]["message"].Value<string>());

            // The client built with null is expected to get a non-success status. That is why the
            // reply is checked directly instead of through Lire, which would assert success.
            var sansEntete = service.Client(null).PostAsync("/anomalies/2019", new StringContent("{\"Declaration\":\"DUPONT JEAN\",\"Anomalies\":[1001]}", Encoding.UTF8, "application/json")).Result;
            Assert.False(sansEntete.IsSuccessStatusCode);
        }

        [Fact]
        public void UnEcranRendSesAnomaliesParCodeDecroissant()
        {
            var resultat = Lire(service.Client().GetAsync("/anomalies/E2042_3").Result);

            // The expected order 1010, 1008, 1009, 1007 is not numeric id order, so the sort does
            // not use the id.
            Assert.Equal(new[] { 1010, 1008, 1009, 1007 }, resultat["result"].Select(a => a["id"].Value<int>()));
        }

        [Fact]
        public void LesFormulesNonCompilablesSontListeesApresLePrechargement()
        {
            // The 2019 provider is preloaded before the request, and 1003 is the only formula
            // expected to fail compilation.
            service.Services.GetServices<IFournisseurFormulesCompileesAnomalies>().First(f => f.SaitTraiter(2019)).Initialiser();

            var resultat = Lire(service.Client().GetAsync("/anomalies/NonCompilables").Result);

            Assert.Equal(new[] { 1003 }, resultat["result"].Select(a => a["id"].Value<int>()));
        }

        [Fact]
        public void EstPretCompareLesVersions()
        {
            // Both files sit beside the SELDANIX.IHMPAR assembly. The finally block deletes them,
            // and File.Delete does not throw when a file is absent, so later tests run without
            // strict comparison.
            var dossier = Path.GetDirectoryName(typeof(SELDANIX.IHMPAR.Program).Assembly.Location);
            var surveillance = Path.Combine(dossier, "surveillance.json");
            var connexion = Path.Combine(dossier, "connexionReference.json");
            try
            {
                // With no surveillance.json, client versions 2019.1.0 and 2019.0.9 are both
                // answered OK, on v1 and v2.
                Assert.Equal("OK", Lire(service.Client().GetAsync("/anomalies/2019/EstPret?versionClient=2019.1.0").Result)["result"].Value<string>());
                Assert.Equal("OK", Lire(service.Client().GetAsync("/anomalies/v2/2019/EstPret?versionClient=2019.0.9").Result)["result"].Value<string>());

                // Turns on strict comparison. A new client then sends a RepertoireCommun header,
                // and 2019.0.9 gets a mismatch message instead of OK.
                File.WriteAllText(surveillance, "{\"ComparaisonVersionStricte\": true}");
                var client = service.Client();
                client.DefaultRequestHeaders.Add("RepertoireCommun", "/var/lib/firebird/3.0/data/seldanix");
                var stricte = Lire(client.GetAsync("/anomalies/2019/EstPret?versionClient=2019.0.9").Result);

                Assert.Contains("ne correspondent pas", stricte["result"].Value<string>());
                // The same call writes connexionReference.json, with the header value under
                // "Repertoire".
                Assert.Equal("/var/lib/firebird/3.0/data/seldanix", JObject.Parse(File.ReadAllText(connexion))["Repertoire"].Value<string>());
            }
            finally
            {
                File.Delete(surveillance);
                File.Delete(connexion);
            }
        }
    }
}
