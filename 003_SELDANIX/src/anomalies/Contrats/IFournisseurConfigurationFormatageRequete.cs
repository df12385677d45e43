/*
 * Supplies a map from each unknown symbol character to its associated string.
 */
using System.Collections.Generic;

namespace SELDANIX.Anomalies.Contrats
{
    public interface IFournisseurConfigurationFormatageRequete
    {
        Dictionary<char, string> ObtenirDictionaireSymbolesInconnus();
    }
}
