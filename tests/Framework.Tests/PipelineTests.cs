/*
 * Shared test infrastructure plus in-memory pipeline tests for the framework's ASP.NET Core setup.
 * StartupDeTest wires AddHttpValvidexServices and ConfigureValvidex, and ControleurDeTest exposes
 * routes that echo the session, throw, or fail on alternate calls; hosts in both test classes run
 * them. The Certificats fixture writes throwaway certificates and hands out configuration pointing
 * at them, so tokens and context signatures made by the tests verify against the keys the host
 * loads. PipelineTests drive a TestServer with hand-built requests, and JournalMemoire collects
 * the host's log entries for assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Framework.Asp.Controller;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Commun.Monitoring;
using Framework.Data.Migrations;
using Framework.Security;
using Framework.Security.Base;
using Framework.Session;
using Framework.WebApi;
using Framework.WebApi.Security;
using Framework.WebApi.Session;
using Framework.WebApi.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Framework.Tests
{
    public class StartupDeTest
    {
        public StartupDeTest(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services) => services.AddHttpValvidexServices(Configuration);

        public void Configure(IApplicationBuilder app) => app.ConfigureValvidex();
    }

    [Route("test")]
    [NomService("ServiceDeTest")]
    public class ControleurDeTest : ValvidexController
    {
        [HttpGet("session")]
        public BundleResult<string> Session() => new BundleResult<string> { Result = UtilisateurSession?.Name + "|" + ContexteApplicationSession?.DossierId };

        [HttpGet("erreur")]
        public string Erreur() => throw new InvalidOperationException("panne");

        /// <summary>
        /// The counter is static, so every host in the process shares it and it keeps counting
        /// across calls until a test resets it.
        /// </summary>
        public static int AppelsInstables;

        /// <summary>
        /// Fails with a 503 on every other call.
        /// </summary>
        [HttpGet("instable")]
        public ActionResult<BundleResult<int>> Instable() => ++AppelsInstables % 2 == 1 ? StatusCode(503) : (ActionResult<BundleResult<int>>)new BundleResult<int> { Result = AppelsInstables };
    }

    /// <summary>
    /// Certificates made for the tests: the private one (pfx), its public part (cer), and the wrong
    /// key that TypeCertificatEnum.Wrong signs with.
    /// </summary>
    public sealed class Certificats : IDisposable
    {
        public Certificats()
        {
            // Each fixture instance gets its own folder, and Dispose removes it with everything in
            // it.
            Dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "certificats-" + Guid.NewGuid().ToString("N"))).FullName;
            using (var certificat = Creer("CN=Valvidex"))
            {
                // The pfx is protected by the same password that Configuration supplies under
                // certificats:private:Password. The cer holds only the public part, which the host
                // uses to verify.
                File.WriteAllBytes(Path.Combine(Dossier, "prive.pfx"), certificat.Export(X509ContentType.Pfx, "secret"));
                File.WriteAllBytes(Path.Combine(Dossier, "public.cer"), certificat.Export(X509ContentType.Cert));
            }
            using (var mauvais = Creer("CN=Mauvais"))
            {
                // The wrong certificate is written under a fixed name in the working directory,
                // not in Dossier, so Dispose does not remove it.
                File.WriteAllBytes(Path.Combine(Directory.GetCurrentDirectory(), "WrongCertificatValvidex.p12"), mauvais.Export(X509ContentType.Pkcs12, "mauvais"));
            }
        }

        private static X509Certificate2 Creer(string nom)
        {
            using (var rsa = RSA.Create(2048))
            {
                // Self-signed with SHA-256 and PKCS#1 padding, and valid from one day before now
                // to one day after, so it is current while the tests run.
                return new CertificateRequest(nom, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            }
        }

        public string Dossier { get; }

        /// <summary>
        /// Returns a new dictionary on each call, so callers may edit their copy. Each extra pair
        /// adds a key or overwrites a base one; for example, ("certificats:public:File",
        /// "absent.cer") replaces the public file name.
        /// </summary>
        public Dictionary<string, string> Configuration(params (string Cle, string Valeur)[] autres)
        {
            var configuration = new Dictionary<string, string>
            {
                { "certificats:private:Path", Dossier }, { "certificats:private:File", "prive.pfx" }, { "certificats:private:Password", "secret" },
                { "certificats:public:Path", Dossier }, { "certificats:public:File", "public.cer" },
                { "Authentication:Issuer", "http://127.0.0.1/test" }, { "Authentication:Audience", "http://127.0.0.1/test" },
                { "AllowedOrigins:0", "http://autorise.test" }
            };
            foreach (var (cle, valeur) in autres) configuration[cle] = valeur;
            return configuration;
        }

        public void Dispose() => Directory.Delete(Dossier, true);
    }

    public class JournalMemoire : ILoggerProvider, ILogger
    {
        /// <summary>
        /// Only the provider instance's list is filled: the loggers it creates append to their
        /// Parent's list.
        /// </summary>
        public readonly List<(string Categorie, LogLevel Niveau, string Message)> Entrees = new List<(string, LogLevel, string)>();
        private string categorie;

        /// <summary>
        /// Each created logger is a child that records its category and points back to the
        /// provider.
        /// </summary>
        public ILogger CreateLogger(string categoryName) => new JournalMemoire { categorie = categoryName, Parent = this };

        private JournalMemoire Parent { get; set; }

        public IDisposable BeginScope<TState>(TState state) => null;

        /// <summary>
        /// Every level is enabled, so debug entries are captured too.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // The lock serializes appends from loggers that write to the shared list at the same
            // time.
            lock (Parent.Entrees) Parent.Entrees.Add((categorie, logLevel, formatter(state, exception)));
        }

        public void Dispose()
        {
        }
    }

    public class PipelineTests : IClassFixture<Certificats>
    {
        private static readonly Utilisateur Jean = new Utilisateur { Name = "Jean", Email = "jean@test", Role = "Lecteur", IdTenant = "7", GuidTenant = Guid.NewGuid() };
        private readonly Certificats certificats;

        public PipelineTests(Certificats certificats)
        {
            this.certificats = certificats;
        }

        /// <summary>
        /// The host runs in memory through TestServer. When a journal is given, it is added as a
        /// logging provider so the test can inspect what the pipeline logged.
        /// </summary>
        private TestServer Hote(JournalMemoire journal = null, params (string, string)[] autres) =>
            new TestServer(new WebHostBuilder()
                .UseConfiguration(new ConfigurationBuilder().AddInMemoryCollection(certificats.Configuration(autres)).Build())
                .ConfigureLogging(l => { if (journal != null) l.AddProvider(journal); })
                .UseStartup<StartupDeTest>());

        /// <summary>
        /// Rebuilt from the fixture on each access, so tokens and signatures made with it use the
        /// same certificates as the host.
        /// </summary>
        private IConfiguration Configuration => new ConfigurationBuilder().AddInMemoryCollection(certificats.Configuration()).Build();

        /// <summary>
        /// By default the request carries a token signed with the correct certificate, and passing
        /// null for jeton leaves out the Authorization header. The context header and its signature
        /// header are added only when supplied.
        /// </summary>
        private HttpRequestMessage Requete(string route, TypeCertificatEnum? jeton = TypeCertificatEnum.Correct, ContexteApplicatif contexte = null, string signature = null)
        {
            var requete = new HttpRequestMessage(HttpMethod.Get, route);
            if (jeton.HasValue) requete.Headers.Add("Authorization", HttpUtilisateurHelper.CreateAuthentificationToken(Configuration, Jean, jeton.Value));
            if (contexte != null) requete.Headers.Add(HttpContexteApplicatifHelper.HeaderContexteApplicatif, HttpContexteApplicatifHelper.CreateHeaderContexteApplicatif(contexte));
            if (signature != null) requete.Headers.Add(HttpContexteApplicatifHelper.HeaderContexteApplicatifSignature, signature);
            return requete;
        }

        [Fact]
        public void UnAppelAuthentifieEtSigneVoitLaSessionDansLeControleur()
        {
            var contexte = new ContexteApplicatif { DossierId = 42 };
            using (var hote = Hote())
            {
                // The signature is computed over this same context and user, so the host accepts
                // the context and the controller sees dossier 42.
                var reponse = hote.CreateClient().SendAsync(Requete("/test/session", contexte: contexte, signature: HttpContexteApplicatifHelper.CreateHeaderContexteApplicatifSigned(Configuration, contexte, Jean))).Result;

                Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
                Assert.Equal("Jean|42", JObject.Parse(reponse.Content.ReadAsStringAsync().Result)["result"].Value<string>());
                // No CorrelationId was sent, yet the response carries exactly one.
                Assert.Single(reponse.Headers.GetValues("CorrelationId"));
            }
        }

        [Fact]
        public void UnJetonAbsentOuMalSigneEstRefuse()
        {
            using (var hote = Hote())
            {
                Assert.Equal(HttpStatusCode.Unauthorized, hote.CreateClient().SendAsync(Requete("/test/session", null)).Result.StatusCode);
                // TypeCertificatEnum.Wrong signs the token with the wrong key, which the host's
                // public certificate does not verify, so the call gets 401 just as one without a
                // token does.
                Assert.Equal(HttpStatusCode.Unauthorized, hote.CreateClient().SendAsync(Requete("/test/session", TypeCertificatEnum.Wrong)).Result.StatusCode);
            }
        }

        [Fact]
        public void UnContexteNonSigneOuMalSigneEstRefuse()
        {
            var contexte = new ContexteApplicatif { DossierId = 42 };
            // A signature that is valid but made for dossier 43 is sent beside a context for 42,
            // to show the signature is checked against the context it accompanies.
            var autre = HttpContexteApplicatifHelper.CreateHeaderContexteApplicatifSigned(Configuration, new ContexteApplicatif { DossierId = 43 }, Jean);
            using (var hote = Hote())
            {
                // A context with no signature header is refused with 403 even though the token is
                // valid.
                Assert.Equal(HttpStatusCode.Forbidden, hote.CreateClient().SendAsync(Requete("/test/session", contexte: contexte)).Result.StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, hote.CreateClient().SendAsync(Requete("/test/session", contexte: contexte, signature: autre)).Result.StatusCode);
            }
        }

        [Fact]
        public void UneExceptionEstJourniseeEtRendueEn500AvecLeCorrelationId()
        {
            var journal = new JournalMemoire();
            using (var hote = Hote(journal))
            {
                var requete = Requete("/test/erreur");
                requete.Headers.Add("CorrelationId", "correlation-1");
                // An incoming correlation id is sent so the test can check that the response
                // echoes it rather than replacing it.
                var reponse = hote.CreateClient().SendAsync(requete).Result;

                Assert.Equal(HttpStatusCode.InternalServerError, reponse.StatusCode);
                // The body is the exception message as plain text.
                Assert.Equal("panne", reponse.Content.ReadAsStringAsync().Result);
                Assert.Equal("correlation-1", reponse.Headers.GetValues("CorrelationId").Single());
            }
            // Checked after the host is disposed, since the entries stay in the provider's list.
            // The error is logged under a category ending in TrackExceptionMiddleware.
            Assert.Contains(journal.Entrees, e => e.Categorie.EndsWith("TrackExceptionMiddleware") && e.Niveau == LogLevel.Error);
        }

        [Fact]
        public void LesOriginesAutoriseesRecoiventLEnTeteCors()
        {
            using (var hote = Hote())
            {
                var autorisee = Requete("/test/session");
                autorisee.Headers.Add("Origin", "http://autorise.test");
                // A listed origin is echoed in Access-Control-Allow-Origin, while an unlisted one
                // gets no such header.
                Assert.Equal("http://autorise.test", hote.CreateClient().SendAsync(autorisee).Result.Headers.GetValues("Access-Control-Allow-Origin").Single());

                var autre = Requete("/test/session");
                autre.Headers.Add("Origin", "http://autre.test");
                Assert.False(hote.CreateClient().SendAsync(autre).Result.Headers.Contains("Access-Control-Allow-Origin"));
            }

            // Without configured origins, a call carrying an Origin is served, with no CORS header.
            var sansOrigine = certificats.Configuration();
            // Removing the only origin key leaves no configured origins.
            sansOrigine.Remove("AllowedOrigins:0");
            using (var hote = new TestServer(new WebHostBuilder().UseConfiguration(new ConfigurationBuilder().AddInMemoryCollection(sansOrigine).Build()).UseStartup<StartupDeTest>()))
            {
                var requete = Requete("/test/session");
                requete.Headers.Add("Origin", "http://autre.test");
                var reponse = hote.CreateClient().SendAsync(requete).Result;
                Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
                Assert.False(reponse.Headers.Contains("Access-Control-Allow-Origin"));
            }
        }

        [Fact]
        public void LaTelemetrieFonctionneAvecOuSansCle()
        {
            // The same call succeeds first with an instrumentation key configured and then without
            // one.
            using (var hote = Hote(null, ("ApplicationInsights:InstrumentationKey", Guid.NewGuid().ToString())))
            {
                Assert.Equal(HttpStatusCode.OK, hote.CreateClient().SendAsync(Requete("/test/session")).Result.StatusCode);
            }
            using (var hote = Hote())
            {
                Assert.Equal(HttpStatusCode.OK, hote.CreateClient().SendAsync(Requete("/test/session")).Result.StatusCode);
            }
        }

        [Fact]
        public void UnCertificatPublicAbsentEstUneErreur()
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(certificats.Configuration(("certificats:public:File", "absent.cer"))).Build();

            // ThrowsAny accepts CryptographicException or any type derived from it.
            Assert.ThrowsAny<CryptographicException>(() => CertificatHelper.GetRSAFromPublicKey(configuration));
        }

        [Fact]
        public void UseValvidexEnregistreUneFoisLeServiceDeConfiguration()
        {
            var fichier = Path.Combine(Directory.GetCurrentDirectory(), "appSettings.json");
            // The settings file is written to the working directory with a connection string and
            // an engine name, and the finally block deletes it.
            File.WriteAllText(fichier, "{ \"ConnectionStrings\": { \"Valvidex\": \"base\" }, \"Sgbd\": \"Firebird\" }");
            try
            {
                // ConfigureServices callbacks run during Build, so the assertions inside execute
                // when Build is called. Single checks that UseValvidex and the startup together
                // register the configuration service only once.
                new WebHostBuilder().UseValvidex().UseStartup<StartupDeTest>().ConfigureServices(s =>
                {
                    Assert.Single(s.Where(d => d.ServiceType == typeof(IValvidexConfigurationService)));
                    var configuration = s.BuildServiceProvider().GetRequiredService<IValvidexConfigurationService>();
                    Assert.Equal("base", configuration.ObtientConnectionString());
                    Assert.Equal(SgbdEnum.Firebird, configuration.ObtientSgbd());
                }).Build();
            }
            finally
            {
                File.Delete(fichier);
            }
        }
    }

    public class JournalisationTests
    {
        private class ServiceDeLog : ILoggingService
        {
            public readonly List<string> Messages = new List<string>();

            public void LoguerErreur(string message) => Messages.Add("E:" + message);

            public void LoguerInformation(string message) => Messages.Add("I:" + message);

            public void LoguerAvertissement(string message) => Messages.Add("A:" + message);
        }

        [Fact]
        public void LeLogDeMigrationPasseParLeServiceDeLog()
        {
            var service = new ServiceDeLog();
            // The returned ILogger forwards its entries to the given ILoggingService.
            var log = new LogBuilder().ConstructionDuLoggerConforme(service);

            log.LogInformation("{0}", "script 1");
            log.LogWarning("{0} {1}", "a", "b");
            log.LogError(new InvalidOperationException("échec"), "{0}", "script 2");
            log.LogDebug("{0}", "ignoré");

            // Information maps to I, Warning to A, and Error to E with ", " and the exception text
            // appended; the debug entry never arrives. The exception was never thrown, so its text
            // carries no stack trace.
            Assert.Equal(new[] { "I:script 1", "A:a b", "E:script 2, System.InvalidOperationException: échec" }, service.Messages);
        }
    }
}
