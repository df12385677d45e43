namespace Framework.Commun.Config
{
    /// <summary>
    /// Chaîne de connexion et SGBD des DataStores de l'application.
    /// </summary>
    public interface IValvidexConfigurationService
    {
        string ObtientConnectionString();

        SgbdEnum ObtientSgbd();
    }
}
