/*
 * Reads the monitoring settings from surveillance.json beside the assembly on every call, without
 * caching, so an edited file takes effect on the next call.
 */
using SELDANIX.Anomalies.Contrats;
using SELDANIX.IHMPAR;
using Microsoft.Extensions.Primitives;
using System.Reflection;
using System.IO;
using Newtonsoft.Json;

namespace SELDANIX.Anomalies.Implementations
{
    public class FournisseurConfigurationSurveillance : IFournisseurConfigurationSurveillance
    {

        public FournisseurConfigurationSurveillance() : base()
        { }

        public ConfigurationSurveillance ObtenirConfigurationSurveillance()
        {
            var chaineRetour = "surveillance.json";
            ConfigurationSurveillance configurationSurveillance = null;

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (File.Exists(Path.Combine(path, chaineRetour)))
            {
                configurationSurveillance = JsonConvert.DeserializeObject<ConfigurationSurveillance>(File.ReadAllText(Path.Combine(path, chaineRetour)));

            }

            // A missing file, or content that deserializes to null, yields settings with
            // non-strict version comparison.
            if (configurationSurveillance == null)
            {
                configurationSurveillance = new ConfigurationSurveillance() { ComparaisonVersionStricte = false };
            }

            return configurationSurveillance;
        }
    }
}
