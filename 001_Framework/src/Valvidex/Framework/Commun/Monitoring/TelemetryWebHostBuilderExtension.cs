/*
 * Adds the Application Insights logger provider to the host's logging, so ILogger output goes out
 * as telemetry; a null builder comes back as null.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace Valvidex.Framework.Commun.Monitoring
{
    public static class TelemetryWebHostBuilderExtension
    {
        public static IWebHostBuilder UseValvidexTelemetry(this IWebHostBuilder webHostBuilder)
        {
            if (webHostBuilder == null)
            {
                return null;
            }

            return webHostBuilder.ConfigureLogging(builder =>
            {
                builder.AddApplicationInsights();
            });
        }
    }
}
