/*
 * Sets up the integration-test host: StartupTI hands the configuration it receives to the
 * framework's service registration and pipeline, and StartupTIDependant is a second startup type
 * for a second host. ControleurTI exposes one GET route that echoes the session user and dossier.
 * Preparation runs once for the whole assembly, before any test class starts a host. It creates a
 * self-signed certificate, exports it as PFX and CER into the content folder, then writes an
 * appSettings.json that points to both files.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Framework.Asp.Controller;
using Framework.Commun;
using Framework.Commun.Tools;
using Framework.WebApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Framework.TestsIntegration
{
    /// <summary>
    /// ASP.NET Core startup shape: the host builds it with the configuration, then calls
    /// ConfigureServices before Configure.
    /// </summary>
    public class StartupTI
    {
        public StartupTI(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services) => services.AddHttpValvidexServices(Configuration);

        public void Configure(IApplicationBuilder app) => app.ConfigureValvidex();
    }

    /// <summary>
    /// Adds nothing, but ValvidexTestsIntegration&lt;StartupTIDependant&gt; is a separate closed
    /// generic type, so any static state in that base is kept apart from the StartupTI host's.
    /// </summary>
    public class StartupTIDependant : StartupTI
    {
        public StartupTIDependant(IConfiguration configuration) : base(configuration)
        {
        }
    }

    /// <summary>
    /// The route prefix "ti" and the action's "bonjour" give GET ti/bonjour, which ServiceTITests
    /// calls under the NomService name "ServiceTI".
    /// </summary>
    [Route("ti")]
    [NomService("ServiceTI")]
    public class ControleurTI : ValvidexController
    {
        [HttpGet("bonjour")]
        public BundleResult<string> Bonjour() => new BundleResult<string> { Result = UtilisateurSession.Name + "|" + ContexteApplicationSession.DossierId };
    }

    /// <summary>
    /// Before the test classes: the certificates that sign the tokens and contexts, and the
    /// appSettings.json that ValvidexTestsIntegration loads from the tests' content folder.
    /// </summary>
    [TestClass]
    public static class Preparation
    {
        /// <summary>
        /// MSTest runs an AssemblyInitialize method before any ClassInitialize, so the files exist
        /// before a host reads its settings.
        /// </summary>
        [AssemblyInitialize]
        public static void Preparer(TestContext contexte)
        {
            var dossier = typeof(Preparation).ContentDirectory();
            using (var rsa = RSA.Create(2048))
            using (var certificat = new CertificateRequest("CN=TI", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
            {
                // The PFX carries the private key under the password given here, which must match
                // the Password written into appSettings.json below.
                File.WriteAllBytes(Path.Combine(dossier, "ti.pfx"), certificat.Export(X509ContentType.Pfx, "ti"));
                // The CER export holds only the public certificate.
                File.WriteAllBytes(Path.Combine(dossier, "ti.cer"), certificat.Export(X509ContentType.Cert));
            }
            // Each run overwrites the file. It has a certificats object with a private entry
            // (Path, File, Password) and a public entry (Path, File), both pointing at the folder
            // above.
            File.WriteAllText(Path.Combine(dossier, "appSettings.json"), "{ \"certificats\": { "
                + "\"private\": { \"Path\": \"" + dossier + "\", \"File\": \"ti.pfx\", \"Password\": \"ti\" }, "
                + "\"public\": { \"Path\": \"" + dossier + "\", \"File\": \"ti.cer\" } } }");
        }
    }
}
