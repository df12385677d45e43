namespace SELDANIX.Anomalies.Modeles
{
    /// <summary>
    /// Résultat de l'évaluation d'une anomalie
    /// </summary>
    public class ResultatAnomalie
    {
        /// <summary>
        /// Identifiant de l'anomalie
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Vrai si l'anomalie est levée
        /// </summary>
        public bool Valeur { get; set; }
    }

    /// <summary>
    /// Résultat de l'évaluation d'une anomalie, avec sa formule
    /// </summary>
    public class ResultatAnomalieAvecInfos : ResultatAnomalie
    {
        /// <summary>
        /// Formule évaluée
        /// </summary>
        public string Formule { get; set; }
    }
}
