/*
 * Supplies a ConfigurationSurveillance instance on request.
 */
namespace SELDANIX.Anomalies.Contrats
{
    public interface IFournisseurConfigurationSurveillance
    {
        ConfigurationSurveillance ObtenirConfigurationSurveillance();
    }
}
