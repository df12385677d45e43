/*
 * Data store contract, also an IStrategieMillesime, that reads the valued references and the
 * address-type references of one declaration, each list wrapped in a BundleResult.
 */
using System.Collections.Generic;

using Framework.Commun;

using ParseurDicoDR;
using ParseurDicoDR.TypesComplexes;

namespace SELDANIX.Anomalies.Contrats
{
    public interface IDataStoreValeurs : IStrategieMillesime
    {
        BundleResult<IEnumerable<ReferenceValorisee>> ObtenirListeValeurReference(string declaration);
        BundleResult<IEnumerable<ReferenceDeTypeAdresse>> ObtenirListeReferenceDeTypeAdresse(string declaration);
    }
}
