namespace Framework.Commun
{
    /// <summary>
    /// Etat d'un modèle par rapport à sa source de données.
    /// </summary>
    public enum EtatModeleEnum
    {
        NotSet = 0,
        Nouveau,
        Modifie,
        Supprime,
        Inchange
    }
}
