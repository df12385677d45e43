using System;
using System.Net.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using SELDANIX.IHMPAR;
using Xunit;

namespace SELDANIX.Tests
{
    /// <summary>
    /// The service as Program builds it (Startup, appsettings.json beside the assembly), served in memory,
    /// over the Firebird databases that 003_SELDANIX/scripts/firebird.sh creates.
    /// </summary>
    public sealed class Service : IDisposable
    {
        public const string BaseDossier = "/var/lib/firebird/3.0/data/seldanix/DOSSIER.FDB";

        public Service()
        {
            Serveur = new TestServer(Program.CreateWebHostBuilder(new ConfigurationBuilder().Build(), new string[0]));
        }

        public TestServer Serveur { get; }

        public IServiceProvider Services => Serveur.Host.Services;

        /// <summary>
        /// A client sending the Dossier headers FournisseurConfigurationDR reads.
        /// </summary>
        public HttpClient Client(string repertoireDossier = BaseDossier)
        {
            var client = Serveur.CreateClient();
            if (repertoireDossier != null)
            {
                client.DefaultRequestHeaders.Add("RepertoireDossier", repertoireDossier);
            }
            client.DefaultRequestHeaders.Add("IPserveur", "127.0.0.1");
            client.DefaultRequestHeaders.Add("Port", "30052");
            return client;
        }

        public void Dispose() => Serveur.Dispose();
    }

    [CollectionDefinition(nameof(Service))]
    public class ServiceCollection : ICollectionFixture<Service>
    {
    }
}
