/*
 * Data store contract, also an IStrategieMillesime, returning one declaration's RacineCrud entries
 * as a BundleResult.
 */
using System.Collections.Generic;

using Framework.Commun;

using ParseurDicoDR;

namespace SELDANIX.Anomalies.Contrats
{
    public interface IDataStoreCrud : IStrategieMillesime
    {
        BundleResult<IEnumerable<RacineCrud>> ObtenirListeRacineCrud(string declaration);
    }
}
