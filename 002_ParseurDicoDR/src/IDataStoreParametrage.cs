/*
 * Data-store contract for ParametrageReference records that is chosen per millesime through
 * SaitTraiter, with every result wrapped in a BundleResult.
 */
using System.Collections.Generic;
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IDataStoreParametrage : IStrategieMillesime
    {
        BundleResult<IEnumerable<ParametrageReference>> ObtenirListeParametrage();
        /// <summary>
        /// This overload limits the list to one declaration name.
        /// </summary>
        BundleResult<IEnumerable<ParametrageReference>> ObtenirListeParametrage(string declaration);
        /// <summary>
        /// Returns the DependanceReference entries for the given references inside one declaration.
        /// </summary>
        BundleResult<IEnumerable<DependanceReference>> ObtenirDependances(List<string> listeReferences, string nomDeclaration);
    }
}
