namespace SELDANIX.Anomalies
{
    /// <summary>
    /// Connection settings for the reference server. Port and Mono are kept as strings, so they are
    /// not parsed or checked here.
    /// </summary>
    public class ConnexionCommunReference
    {
        /// <summary>
        /// Connexion au serveur du référentiel
        /// </summary>
        public string Serveur { get; set; }
        /// <summary>
        /// Répertoire dans lequel se trouve le référentiel
        /// </summary>
        public string Repertoire { get; set; }
        /// <summary>
        /// Port sur lequel rechercher le serveur de référentiel
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// Type de référentiel à utiliser (bi ou mono)
        /// </summary>
        public string Mono { get; set; }
    }
}
