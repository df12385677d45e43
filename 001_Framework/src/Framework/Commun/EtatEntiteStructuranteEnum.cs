namespace Framework.Commun
{
    /// <summary>
    /// Etat métier d'une entité structurante.
    /// </summary>
    public enum EtatEntiteStructuranteEnum
    {
        NotSet = 0,
        Actif,
        Inactif
    }
}
