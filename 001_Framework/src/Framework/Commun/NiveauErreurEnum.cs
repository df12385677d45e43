namespace Framework.Commun
{
    /// <summary>
    /// Gravité d'une erreur d'un BundleResult, de la moins grave à la plus grave.
    /// Une Information (sous Ok) ne dégrade pas le statut ; Erreur est le niveau le plus haut
    /// (BundleResult.Status s'arrête dessus) ; Warning, ERROR et Fatal sont les anciens noms de
    /// Avertissement et Erreur.
    /// </summary>
    public enum NiveauErreurEnum
    {
        Information = -1,
        Ok = 0,
        Avertissement = 2,
        Warning = Avertissement,
        Erreur = 3,
        ERROR = Erreur,
        Fatal = Erreur
    }
}
