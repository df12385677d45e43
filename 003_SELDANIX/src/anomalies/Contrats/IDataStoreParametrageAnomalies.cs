/*
 * Data store contract, also an IStrategieMillesime, that returns the full list of anomaly settings
 * and a version string for the settings database, each wrapped in a BundleResult.
 */
using System.Collections.Generic;

using SELDANIX.Anomalies.Modeles;

using Framework.Commun;

using ParseurDicoDR;

namespace SELDANIX.Anomalies.Contrats
{
    public interface IDataStoreParametrageAnomalies : IStrategieMillesime
    {
        BundleResult<IEnumerable<ParametrageAnomalie>> ObtenirListeParametrage();
        BundleResult<string> ObtenirVersionBDDParametrage();
    }
}
