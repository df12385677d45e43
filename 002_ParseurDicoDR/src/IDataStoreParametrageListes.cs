/*
 * Store contract that returns every ParametrageListe as a BundleResult and is selected per
 * millesime through SaitTraiter.
 */
using System.Collections.Generic;
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IDataStoreParametrageListes : IStrategieMillesime
    {
        BundleResult<IEnumerable<ParametrageListe>> ObtenirTousLesParametrageListe();
    }
}
