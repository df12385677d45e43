/*
 * Provides the compiled formula, as a Noeud, for an anomaly id, with Initialiser and Reinitialiser
 * for setup and reset.
 */
using Framework.Commun;

using ParseurDicoDR;

namespace SELDANIX.Anomalies.Contrats
{
    public interface IFournisseurFormulesCompileesAnomalies : IStrategieMillesime
    {
        Noeud ObtenirFormuleCompileePourAnomalie(int anomalieId);
        void Initialiser();
        void Reinitialiser();
    }
}
