using System.Collections.Generic;

namespace SELDANIX.IHMPAR.DONNEES.Modeles
{
    /// <summary>
    /// Modele donnée anomalies
    /// </summary>
    public class AnomalieData
    {
        #region Propriétés
        /// <summary>
        /// Dossier associé à l'anomalie
        /// </summary>
        public string Dossier { get; set; }
        /// <summary>
        /// Déclaration associée à l'anomalie
        /// </summary>
        public string Declaration { get; set; }
        /// <summary>
        /// Anomalies
        /// </summary>
        public List<int> Anomalies { get; set; }
        /// <summary>
        /// Valeurs fournies au moteur d'analyse
        /// </summary>
        public List<ValeurFournie> Valeurs { get; set; }
        #endregion
    }

    /// <summary>
    /// Format de données des valeur envoyées au moteur d'analyse
    /// </summary>
    public class ValeurFournie
    {
        /// <summary>
        /// La classe concernée
        /// </summary>
        public string Classe { get; set; }

        /// <summary>
        /// Les propriétés et valeurs attachées à la classe
        /// </summary>
        public List<Propriete> Proprietes { get; set; }
    }

    /// <summary>
    /// Format de données des propriétés transmises
    /// </summary>
    public class Propriete
    {
        /// <summary>
        /// Nom de la propriété
        /// </summary>
        public string Nom { get; set; }

        /// <summary>
        /// Valeur de la propriété
        /// </summary>
        public object Valeur { get; set; }
    }
}
