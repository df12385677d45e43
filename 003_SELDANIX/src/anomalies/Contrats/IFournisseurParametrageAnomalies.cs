/*
 * Serves anomaly settings, either one by id or all together, through out parameters paired with a
 * bool result, and also exposes a millesime check, two version strings and a reset.
 */
using System.Collections.Generic;

using SELDANIX.Anomalies.Modeles;

using Framework.Commun;

namespace SELDANIX.Anomalies.Contrats
{
    public interface IFournisseurParametrageAnomalies
    {
        bool SaitTraiter(int millesime);
        bool ObtenirParametragePourAnomalie(int anomalieId, out ParametrageAnomalie parametrage);
        bool ObtenirParametragePourToutesLesAnomalies(out IEnumerable<ParametrageAnomalie> parametrage);
        /// <summary>
        /// This is separate from ObtenirVersionParametrage below, which gives the version of the
        /// service's database state.
        /// </summary>
        string ObtenirVersionParametrageCourante();

        /// <summary>
        /// Obtient la version de l'état de la BDD du service
        /// </summary>
        string ObtenirVersionParametrage();
        void Reinitialiser();
    }
}
