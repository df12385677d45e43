namespace ParseurDicoDR.TypesComplexes
{
    // une classe pour décrire une référence ou calcul mais de type adresse
    public class ReferenceDeTypeAdresse : Adresse
    {
        /// <summary>
        /// Declaration and Reference identify which reference or calculation holds this address
        /// value.
        /// </summary>
        public string Declaration { get; set; }

        public string Reference { get; set; }
    }
}
