/*
 * Runs the periodic and batch background services inside a generic host with a counting task, and
 * checks when runs happen, how a failing run is logged, how a stop timeout is reported and which
 * session user a batch run sees. Hote wires one test service, the shared TacheDeTest and
 * JournalDeTest into a host. Attendre then polls until the expected state shows up or ten seconds
 * pass, while stop and restart go through the host or the shared
 * PeriodicBackgroundServiceCollection singleton.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Framework.Commun;
using Framework.Session;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Valvidex.Framework.System.Hosting;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Counts its runs; a run can fail or wait for a signal.
    /// </summary>
    public class TacheDeTest : IPeriodicTaskFactory
    {
        public int Executions;
        public int Demarrages;
        public bool Echouer;
        public ManualResetEventSlim Bloquer;
        public string Utilisateur;

        /// <summary>
        /// The task is returned unstarted, so its counters move only once the service starts it.
        /// Demarrages is bumped before the wait on Bloquer and Executions after it, so a blocked
        /// run shows as started but not executed. The ?. chain leaves Utilisateur null when the
        /// scope has no session accessor or no current user.
        /// </summary>
        public Task CreateTask(IServiceScope serviceScope, ILogger logger, CancellationToken cancellationToken) => new Task(() =>
        {
            Utilisateur = serviceScope.ServiceProvider.GetService<IValvidexSessionAccessor>()?.UtilisateurCourant?.Name;
            Interlocked.Increment(ref Demarrages);
            Bloquer?.Wait();
            Interlocked.Increment(ref Executions);
            if (Echouer) throw new InvalidOperationException("tâche en échec");
        });
    }

    public class JournalDeTest : ILogger<ServicePeriodiqueDeTest>, ILogger<ServiceBatchDeTest>
    {
        public readonly List<string> Erreurs = new List<string>();

        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Only errors are kept, under a lock because runs log from other threads. The inner
            // exception's message is appended, so a check on the text can match either the
            // formatted message or that inner message.
            if (logLevel == LogLevel.Error) lock (Erreurs) Erreurs.Add(formatter(state, exception) + " " + exception?.InnerException?.Message);
        }
    }

    public class ServicePeriodiqueDeTest : PeriodicBackgroundService<TacheDeTest>
    {
        public ServicePeriodiqueDeTest(TacheDeTest tache, ILogger<ServicePeriodiqueDeTest> journal)
            : base(new OptionsPeriodicBackgroundService { TimerFrequency = 20, MaxConcurrentTasks = 1 }, tache, journal)
        {
        }

        public override void ConfigureServices(IServiceCollection services)
        {
        }
    }

    public class ServiceBatchDeTest : BatchBackgroundService<TacheDeTest>
    {
        public ServiceBatchDeTest(TacheDeTest tache, IConfiguration configuration, ILogger<ServiceBatchDeTest> journal)
            : base("Import", new OptionsPeriodicBackgroundService { TimerFrequency = 20, MaxConcurrentTasks = 1 }, tache, configuration, journal)
        {
        }
    }

    /// <summary>
    /// Tests in one xUnit collection run one after another, which matters here because StopAll and
    /// StartAll act on the static PeriodicBackgroundServiceCollection.Instance rather than on one
    /// host.
    /// </summary>
    [Collection("Services de fond")]
    public class BackgroundServiceTests
    {
        private static IHost Hote<TService>(TacheDeTest tache, JournalDeTest journal) where TService : class, IHostedService =>
            new HostBuilder().ConfigureServices(services => services
                .AddSingleton(tache)
                .AddSingleton<ILogger<ServicePeriodiqueDeTest>>(journal)
                .AddSingleton<ILogger<ServiceBatchDeTest>>(journal)
                .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build())
                .AddHostedService<TService>()).Build();

        private static void Attendre(Func<bool> condition)
        {
            var limite = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < limite) Thread.Sleep(10);
            // The condition is checked once more after the loop, so a timeout fails the assertion
            // instead of passing silently.
            Assert.True(condition());
        }

        [Fact]
        public async Task LeServiceExecuteSaTacheAChaquePeriodeEtSArrete()
        {
            var tache = new TacheDeTest();
            using (var hote = Hote<ServicePeriodiqueDeTest>(tache, new JournalDeTest()))
            {
                await hote.StartAsync();
                Attendre(() => tache.Executions >= 3);

                PeriodicBackgroundServiceCollection.Instance.StopAll(5000);
                int arrete = tache.Executions;
                // A 100 ms pause with an unchanged count shows that no run starts after StopAll
                // has returned.
                Thread.Sleep(100);
                Assert.Equal(arrete, tache.Executions);

                PeriodicBackgroundServiceCollection.Instance.StartAll();
                Attendre(() => tache.Executions > arrete);
                await hote.StopAsync();
            }
        }

        [Fact]
        public async Task UneTacheEnEchecEstJournalisee()
        {
            var tache = new TacheDeTest { Echouer = true };
            var journal = new JournalDeTest();
            using (var hote = Hote<ServicePeriodiqueDeTest>(tache, journal))
            {
                await hote.StartAsync();
                Attendre(() => journal.Erreurs.Count > 0);
                await hote.StopAsync();
            }

            Assert.Contains("tâche en échec", journal.Erreurs[0]);
        }

        [Fact]
        public async Task StopAllAuDelaDuDelaiEchoue()
        {
            var tache = new TacheDeTest { Bloquer = new ManualResetEventSlim() };
            using (var hote = Hote<ServicePeriodiqueDeTest>(tache, new JournalDeTest()))
            {
                await hote.StartAsync();
                Attendre(() => tache.Demarrages > 0);

                // The first run is held on Bloquer, so it cannot finish within 50 and StopAll is
                // expected to throw. Set then releases it so that StopAsync can end.
                Assert.Throws<ValvidexException>(() => PeriodicBackgroundServiceCollection.Instance.StopAll(50));
                tache.Bloquer.Set();
                await hote.StopAsync();
            }
        }

        [Fact]
        public async Task LeServiceBatchTravailleCommeUtilisateurBatch()
        {
            var tache = new TacheDeTest();
            using (var hote = Hote<ServiceBatchDeTest>(tache, new JournalDeTest()))
            {
                await hote.StartAsync();
                Attendre(() => tache.Executions >= 1);
                await hote.StopAsync();
            }

            // The name is read from the session accessor in the run's scope and carries the
            // service name Import passed in ServiceBatchDeTest.
            Assert.Equal("batch_user\\Import", tache.Utilisateur);
        }
    }
}
