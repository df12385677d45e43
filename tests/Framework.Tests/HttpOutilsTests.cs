/*
 * Runs real framework hosts and calls their test controller by service name through
 * HttpValvidexApiOutil, which resolves the name through the service directory. One test starts a
 * Kestrel host on a loopback port and gives a separate client container a Tcp directory entry that
 * points at it. It then checks session propagation, a retried 503, a 500 error body, a 401 and an
 * unknown name. The other test starts the host on the memory transport and calls it from the
 * host's own container. The Certificats fixture supplies the signing configuration to every host
 * and client.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Framework.Asp.Kestrel.Transport;
using Framework.Asp.Web.Communication.Annuaire;
using Framework.Commun;
using Framework.Commun.Web.Communication.Outil;
using Framework.Security.Base;
using Framework.Session;
using Framework.WebApi;
using Framework.WebApi.Web.Communication.Annuaire;
using Framework.WebApi.Web.Communication.Outil;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Two framework hosts called by service name through the directory: one over loopback HTTP, one
    /// in memory through the Kestrel memory transport.
    /// </summary>
    public class HttpOutilsTests : IClassFixture<Certificats>
    {
        private readonly Certificats certificats;

        public HttpOutilsTests(Certificats certificats)
        {
            this.certificats = certificats;
        }

        /// <summary>
        /// Builds and starts a Kestrel host on StartupDeTest with the fixture's configuration plus
        /// the given overrides. Port 0 lets Kestrel pick a free port, so callers read the real
        /// address from IServerAddressesFeature. When memoire is true, the memory transport is
        /// added before Build. The caller owns the host and disposes it.
        /// </summary>
        private IWebHost Hote(bool memoire, params (string, string)[] autres)
        {
            var constructeur = new WebHostBuilder().UseKestrel()
                .UseConfiguration(new ConfigurationBuilder().AddInMemoryCollection(certificats.Configuration(autres)).Build())
                .UseUrls("http://127.0.0.1:0")
                .UseStartup<StartupDeTest>();
            var hote = (memoire ? constructeur.UseTransportMemoire() : constructeur).Build();
            hote.Start();
            return hote;
        }

        private static async Task<BundleResult<T>> Appeler<T>(IServiceProvider services, string route, Utilisateur utilisateur)
        {
            // Each call gets a new scope and so a new scoped session accessor, so the user and
            // dossier set here do not carry over between calls. The tool is resolved from that
            // same scope after they are set, and the scope is disposed only once the awaited call
            // ends.
            using (var portee = services.CreateScope())
            {
                var session = portee.ServiceProvider.GetRequiredService<IValvidexSessionAccessor>();
                session.UtilisateurCourant = utilisateur;
                session.ContexteCourant = new ContexteApplicatif { DossierId = 8 };
                return await portee.ServiceProvider.GetRequiredService<HttpValvidexApiOutil>().Get<T>("ServiceDeTest", route);
            }
        }

        private static readonly Utilisateur Marie = new Utilisateur { Name = "Marie", Email = "marie@test", Role = "Lecteur", IdTenant = "3", GuidTenant = Guid.NewGuid() };

        [Fact]
        public async Task UnServiceEstAppeleParSonNomEnTcpAvecReessais()
        {
            using (var serveur = Hote(false))
            {
                var adresse = serveur.ServerFeatures.Get<IServerAddressesFeature>().Addresses.First();
                // The client container is separate from the server's. Its only route to the server
                // is the directory entry Annuaire:0, which maps ServiceDeTest to the bound
                // address, with a trailing slash, over the Tcp transport.
                var client = new ServiceCollection()
                    .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(certificats.Configuration(
                        ("Annuaire:0:NomService", "ServiceDeTest"), ("Annuaire:0:Uri", adresse + "/"), ("Annuaire:0:TypeTransport", "Tcp"))).Build());
                // A first provider is built only to read back the IConfiguration instance just
                // registered, because AddHttpValvidexServices takes it as an argument.
                client.AddHttpValvidexServices(client.BuildServiceProvider().GetRequiredService<IConfiguration>());
                var services = client.BuildServiceProvider();

                var session = await Appeler<string>(services, "test/session", Marie);
                Assert.True(session.IsOk, string.Join(" | ", session.Erreurs.Select(e => e.Message)));
                // The controller joins the user name and the dossier id with a bar, so 8 is the
                // DossierId that Appeler set on the caller's session.
                Assert.Equal("Marie|8", session.Result);
                Assert.False(string.IsNullOrEmpty(session.CorrelationId));

                // A 503 is retried by the "ClientWithRetry" policy.
                ControleurDeTest.AppelsInstables = 0;
                // The counter is static, hence the reset. The first call raises it to 1, which is
                // odd, and gets a 503. The retry raises it to 2, which is even, and returns 2. A
                // result of 2 therefore shows that exactly one retry was made.
                var instable = await Appeler<int>(services, "test/instable", Marie);
                Assert.Equal(2, instable.Result);

                var enErreur = await Appeler<string>(services, "test/erreur", Marie);
                Assert.Equal(HttpStatusCode.InternalServerError, enErreur.HttpStatus);
                Assert.Equal("panne", enErreur.Erreurs.Single().Message);

                var refuse = await Appeler<string>(services, "test/session", null);
                Assert.Equal(HttpStatusCode.Unauthorized, refuse.HttpStatus);

                // A name with no directory entry makes Get throw ValvidexException instead of
                // returning a failed BundleResult.
                await Assert.ThrowsAsync<ValvidexException>(() => services.CreateScope().ServiceProvider.GetRequiredService<HttpValvidexApiOutil>().Get<string>("ServiceInconnu", "test/session"));
            }
        }

        [Fact]
        public async Task UnServiceDuMemeProcessusEstAppeleEnMemoire()
        {
            using (var serveur = Hote(true, ("PreferedTypeTransport", "Memoire")))
            {
                // The directory cache is a process-wide singleton shared with the host. It is
                // refreshed before the lookup so that the assertion sees an in-memory entry for
                // ServiceDeTest.
                CacheAnnuaireService.Instance.UpdateServicesEnMemoire();
                Assert.Equal(TypeTransportEnum.Memoire, CacheAnnuaireService.Instance.Obtient("ServiceDeTest", TypeTransportEnum.Memoire).TypeTransport);

                var session = await Appeler<string>(serveur.Services, "test/session", Marie);

                Assert.True(session.IsOk, string.Join(" | ", session.Erreurs.Select(e => e.Message)));
                Assert.Equal("Marie|8", session.Result);

                // With the in-memory tool alone, the directory is asked for the in-memory entry.
                using (var portee = serveur.Services.CreateScope())
                {
                    var accesseur = portee.ServiceProvider.GetRequiredService<IValvidexSessionAccessor>();
                    accesseur.UtilisateurCourant = Marie;
                    accesseur.ContexteCourant = new ContexteApplicatif { DossierId = 8 };
                    // Built by hand from the host's current memory transport, its configuration
                    // and its HTTP context accessor, plus the session accessor filled in above, so
                    // this call carries the same user and dossier as the calls made through
                    // Appeler.
                    var memoire = new HttpMemoireApiOutil(serveur.Services.GetRequiredService<TransportMemoireFactory>().TransportCourant, serveur.Services.GetRequiredService<IConfiguration>(), portee.ServiceProvider.GetRequiredService<IHttpContextAccessor>(), accesseur);
                    var seul = await new HttpValvidexApiOutil(CacheAnnuaireService.Instance, new IHttpApiOutil[] { memoire }).Get<string>("ServiceDeTest", "test/session");
                    Assert.Equal("Marie|8", seul.Result);
                }
            }
        }
    }
}
