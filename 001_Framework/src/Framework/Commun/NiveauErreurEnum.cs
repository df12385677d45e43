namespace Framework.Commun
{
    /// <summary>
    /// Gravité d'une erreur d'un BundleResult, de la moins grave à la plus grave.
    /// Erreur est le niveau le plus haut (BundleResult.Status s'arrête dessus) ;
    /// Warning, ERROR et Fatal sont les anciens noms de Avertissement et Erreur.
    /// </summary>
    public enum NiveauErreurEnum
    {
        Ok = 0,
        Information = 1,
        Avertissement = 2,
        Warning = Avertissement,
        Erreur = 3,
        ERROR = Erreur,
        Fatal = Erreur
    }
}
