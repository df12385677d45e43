/*
 * Data store contract, also an IStrategieMillesime, that returns the list of programmed anomaly
 * settings as ParametrageAnomalie items in a BundleResult.
 */
using System.Collections.Generic;

using SELDANIX.Anomalies.Modeles;

using Framework.Commun;

using ParseurDicoDR;

namespace SELDANIX.Anomalies.Contrats
{
    public interface IDataStoreParametrageAnomaliesProgrammees : IStrategieMillesime
    {
        BundleResult<IEnumerable<ParametrageAnomalie>> ObtenirListeParametrageAnomaliesProgrammees();
    }
}
