/*
 * Stamps each telemetry item with the user and context values that TelemetryClientStateHelper
 * reads from the session accessor, as global properties.
 */
using System.Collections.Generic;
using Framework.Session;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Valvidex.Framework.Commun.Monitoring
{
    public class DefaultTelemetryInitializer : ITelemetryInitializer
    {
        private readonly IValvidexSessionAccessor valvidexSessionAccessor;

        public DefaultTelemetryInitializer(IValvidexSessionAccessor valvidexSessionAccessor)
        {
            this.valvidexSessionAccessor = valvidexSessionAccessor;
        }

        public void Initialize(ITelemetry telemetry)
        {
            if (telemetry == null)
            {
                return;
            }

            foreach (var item in TelemetryClientStateHelper.GetState(valvidexSessionAccessor))
            {
                // TryAdd leaves a property already set under the same key untouched, values are
                // turned into strings, and a null value stays null.
                telemetry.Context.GlobalProperties.TryAdd(item.Key, item.Value?.ToString());
            }
        }
    }
}
