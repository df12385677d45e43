namespace SELDANIX.Anomalies.Modeles
{
    /// <summary>
    /// Paramétrage d'une anomalie
    /// </summary>
    public class ParametrageAnomalie
    {
        /// <summary>
        /// Identifiant de l'anomalie
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Code métier de l'anomalie
        /// </summary>
        public string CodeMetier { get; set; }

        /// <summary>
        /// Code de la déclaration (clé de BidouillesOutil.DicoCorrespondanceCodeDeclarationNomDeclaration)
        /// </summary>
        public int DeclarationId { get; set; }

        /// <summary>
        /// Formule de l'anomalie
        /// </summary>
        public string Formule { get; set; }

        /// <summary>
        /// Ecran sur lequel l'anomalie est signalée
        /// </summary>
        public string EcranSource { get; set; }
    }
}
