namespace Framework.Commun
{
    /// <summary>
    /// Classe mère pour ID de type long
    /// </summary>
    public abstract class WithID : ModeleBase
    {
        /// <summary>
        /// Propriété ID supplémentaire de type long
        /// </summary>
        public long Id { get; set; }
    }
}
