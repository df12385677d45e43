using SELDANIX.Anomalies.Contrats;

namespace SELDANIX.Anomalies.Implementations
{
    /// <summary>
    /// Contexte d'exécution d'une requête
    /// </summary>
    public class ContexteExecution : IContexteExecution
    {
        /// <summary>
        /// Millesime traité
        /// </summary>
        public string Millesime { get; set; }
    }
}
