namespace ParseurDicoDR
{
    /// <summary>
    /// A field needed to trigger a calculation, with the CRUD screen it uses.
    /// </summary>
    public class ReferenceUtilisee
    {
        public string Declaration { get; set; }
        //Reference necessaire pour declancher le calcul d'une reference donnée
        public string ReferenceNecessaire { get; set; }
        //Ecran crud associé à l'ecran du DR
        public string EcranCrudUtilise { get; set; }
    }
}
