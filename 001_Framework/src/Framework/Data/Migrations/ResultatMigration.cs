/*
 * Wraps a DatabaseUpgradeResult with the errors and warnings it implies. IntegrerResultat stores
 * the result, records its error, and adds a warning when the upgrade failed or ran no scripts. An
 * exception becomes an error message plus the exception attached under that message.
 */
using System;
using System.Linq;
using DbUp.Engine;

namespace Framework.Data.Migrations
{
    
    public class ResultatMigration : Framework.Commun.BundleResult<DatabaseUpgradeResult>
    {
        public ResultatMigration() { }

        public ResultatMigration(Exception exception)
        {
            AjouterUneException(exception);
        }

        public void IntegrerResultat(DatabaseUpgradeResult resultatDeMigration)
        {
            Result = resultatDeMigration;

            AjouterUneException(resultatDeMigration?.Error);
            
            if (!resultatDeMigration.Successful) AjouterAvertissement("Echec de la migration.");
            if (!resultatDeMigration.Scripts.Any()) AjouterAvertissement("Aucun script n'a été exécuté.");
        }     

        internal void AjouterUneException(Exception exception)
        {
            // A null exception adds nothing.
            if (exception == null) return;
            AjouterErreur(exception.Message);
            AjouterPieceJointe(exception.Message, exception);
        }    
    }
}
