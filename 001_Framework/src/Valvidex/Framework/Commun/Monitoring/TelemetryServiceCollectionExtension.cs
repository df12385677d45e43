/*
 * Registers DefaultTelemetryInitializer as a singleton ITelemetryInitializer, then enables
 * Application Insights from the configuration, so tracked items carry the session properties.
 */
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Valvidex.Framework.Commun.Monitoring
{
    public static class TelemetryServiceCollectionExtension
    {
        public static IServiceCollection AddTelemetryServices(this IServiceCollection serviceCollection, IConfiguration configuration) =>
            serviceCollection.AddSingleton<ITelemetryInitializer, DefaultTelemetryInitializer>()
                .AddApplicationInsightsTelemetry(configuration);
    }
}
