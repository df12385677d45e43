/*
 * Registers the default Valvidex services, singleton accessors for the current user and
 * application context, and the session accessor over them. Batch services resolve these to set and
 * read their session. Singleton here means one instance per built provider, so each task provider
 * gets its own.
 */
using Valvidex.Framework.System.Threading;
using Framework.Security;
using Framework.Security.Base;
using Framework.Session;
using Framework.WebApi;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Valvidex.Framework.System.Hosting
{
    public static class BatchBackgroundServiceCollectionExtension
    {
        public static IServiceCollection AddBackgroundServiceSessionServices(this IServiceCollection serviceCollection,
            IConfiguration configuration)
        {
            return serviceCollection.AddDefaultValvidexServices(configuration)
                .AddSingleton<IGenericAmbientContextAccessor<Utilisateur>, DefaultUtilisateurAccessor>()
                .AddSingleton<IGenericAmbientContextAccessor<ContexteApplicatif>, DefaultContexteApplicatifAccessor>()
                .AddSingleton<IValvidexSessionAccessor, ValvidexSessionAccessor>();
        }
    }
}
