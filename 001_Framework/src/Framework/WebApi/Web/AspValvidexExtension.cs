/*
 * Extends the web host builder so the host registers a file-based configuration service and then
 * the framework's telemetry setup.
 */
using System.IO;
using Valvidex.Framework.Commun.Monitoring;
using Framework.Commun.Config;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Framework.WebApi.Web
{
    public static class AspValvidexExtension
    {
        public static IWebHostBuilder UseValvidex(this IWebHostBuilder webHostBuilder)
        {
            return webHostBuilder
                .ConfigureServices(services =>
                {
                    // One registration: the configuration service reads appSettings.json of the
                    // current directory.
                    services.Add(new ServiceDescriptor(typeof(IValvidexConfigurationService), provider =>
                    {
                        // This configuration is built separately from the host's configuration;
                        // the file is required, so a missing appSettings.json throws when the
                        // singleton is first resolved, and changes to the file are reloaded.
                        return new ValvidexConfigurationServiceFile(new ConfigurationBuilder()
                            .SetBasePath(Directory.GetCurrentDirectory())
                            .AddJsonFile("appSettings.json", false, true)
                            .Build());
                    }, ServiceLifetime.Singleton));
                })
                .UseValvidexTelemetry();
        }
    }
}
