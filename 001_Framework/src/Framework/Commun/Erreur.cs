namespace Framework.Commun
{
    /// <summary>
    /// Status du résultat
    /// </summary>
    public class Erreur
    {
        /// <summary>
        /// Niveau de l'avertissement par rapport au résultat
        /// </summary>
        public NiveauErreurEnum Gravite { get; set; }

        /// <summary>
        /// Message à remonter en cas d'avertissement
        /// </summary>
        public string Message { get; set; }
    }
}
