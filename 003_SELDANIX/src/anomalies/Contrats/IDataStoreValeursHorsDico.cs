using System.Collections.Generic;
using FormuleCalc.ModelesMappes;

using Framework.Commun;

using ParseurDicoDR;
using ParseurDicoDR.TypesComplexes;

namespace SELDANIX.Anomalies.Contrats
{
    /// <summary>
    /// Reads declaration data that sits outside the dictionary: declarants, addresses, dependants
    /// and general information.
    /// </summary>
    public interface IDataStoreValeursHorsDico : IStrategieMillesime
    {
        BundleResult<IEnumerable<Declarant>> ObtenirListeDeclarants(string declaration);

        /// <summary>
        /// Retourne la liste des adresses d'une déclaration
        /// </summary>
        /// <param name="declaration">l'identifiant de declarationxml</param>
        /// <returns>la liste des adresses pour ceste déclaration</returns>
        BundleResult<IEnumerable<Adresse>> ObtenirListeAdresses(string declaration);

        /// <summary>
        /// Dependants of the declaration; their addresses come from
        /// ObtenirListeAdressesPersonnesACharge, not from ObtenirListeAdresses.
        /// </summary>
        BundleResult<IEnumerable<PersonneACharge>> ObtenirListePersonneACharge(string declaration);

        BundleResult<IEnumerable<Adresse>> ObtenirListeAdressesPersonnesACharge(string declaration);

        /// <summary>
        /// General information for the whole declaration, as a single value rather than a list.
        /// </summary>
        BundleResult<InformationsDeclaration> ObtenirInformationsGeneralesDeclaration(string declaration);
    }
}
