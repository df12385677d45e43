/*
 * Supplies the Dossier and Commun connection strings and reports whether a given microservice
 * version is handled.
 */
namespace SELDANIX.Anomalies.Contrats
{
    public interface IFournisseurConfiguration
    {
        string ObtenirChaineConnnexionDossier();
        string ObtenirChaineConnnexionCommun();
        bool SaitTraiter(string versionMicroService);
    }
}
