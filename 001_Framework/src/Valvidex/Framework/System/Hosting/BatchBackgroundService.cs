/*
 * Runs a periodic background service under a batch identity. It adds the session services to the
 * collection that every task provider is built from. Before the timer starts, it writes an empty
 * context and a batch user named after the service into the session. ExecuteAsync must do this
 * setup before calling the base, because the base call is what creates and starts the timer that
 * spawns tasks.
 */
using System.Threading;
using System.Threading.Tasks;
using Framework.Session;
using Framework.WebApi;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Valvidex.Framework.System.Hosting
{
    public abstract class BatchBackgroundService<TPeriodicTaskFactory> : PeriodicBackgroundService<TPeriodicTaskFactory> 
        where TPeriodicTaskFactory : class, IPeriodicTaskFactory
    {
        private readonly string nameBackgroundService;

        private readonly IConfiguration configuration;

        protected BatchBackgroundService(string nameBackgroundService,
            OptionsPeriodicBackgroundService options, 
            TPeriodicTaskFactory taskFactory, 
            IConfiguration configuration,
            ILogger logger) 
            : base(options, taskFactory, logger)
        {
            this.nameBackgroundService = nameBackgroundService;
            this.configuration = configuration;
        }

        /// <summary>
        /// ServicesCollection calls this once, on first access, and every task's provider is then
        /// built from the result.
        /// </summary>
        public override void ConfigureServices(IServiceCollection services)
        {
            /*Permet d'avoir la configuraton injecté dans le constructeur de ValvidexSessionAccessor*/
            services.AddSingleton<IConfiguration>((serviceProvider) => configuration)
                .AddBackgroundServiceSessionServices(configuration);
        }

        private void InitSessionBackgroudService()
        {
            // This provider is disposed at the end of the block, so only what the accessor keeps
            // outside it survives; each task later builds a fresh provider from the same
            // collection.
            using (var serviceProvider = ServicesCollection.BuildServiceProvider())
            {
                var valvidexSessionAccessor = serviceProvider.GetRequiredService<IValvidexSessionAccessor>();
                valvidexSessionAccessor.ContexteCourant = ContexteApplicatif.Empty;
                valvidexSessionAccessor.UtilisateurCourant = Valvidex.Framework.Security.UtilisateurFactoryHelper.CreateBatchUser(nameBackgroundService);
            }
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The session must be set before the base call creates the timer, otherwise early
            // ticks could run without a user.
            InitSessionBackgroudService();
            return base.ExecuteAsync(stoppingToken);
        }
    }
}
