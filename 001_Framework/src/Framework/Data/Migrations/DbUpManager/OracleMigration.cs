using System.Collections.Generic;
using System.Linq;
using DbUp.Builder;
using DbUp.Oracle;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Data.DAL;
using static DbUp.DeployChanges;
using DbUp.Helpers;

namespace Framework.Data.Migrations.DbUpManager
{
    internal class OracleMigration : DbUpAction
    {
        public OracleMigration(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Builds one IF NOT EXISTS / CREATE SCHEMA block per schema, joined by new lines.
        /// </summary>
        protected override string CommandTextCreateSchemaIfNotExists(IEnumerable<string> schemas) =>
            $"{string.Join(System.Environment.NewLine, schemas.Select(s => $"IF NOT EXISTS(SELECT name FROM sys.schemas WHERE name like '{EchapperLitteral(s)}')" + System.Environment.NewLine + $"EXEC('CREATE SCHEMA {EchapperLitteral(QuoterIdentifiant(s))}')"))};";
            
        

        /// <summary>
        /// Does nothing: creating the database is not handled for this engine.
        /// </summary>
        protected override void CreateDbIfNotExists()
        {
         
        }
        
        protected override DataStoreExecution GetExecuteur(string connexionString) => new DataStoreExecution(connexionString,SgbdEnum.Oracle);

        protected override void Journaliser(string schemaTech, string nomTablejournal)
        {
            // With a null journal, no record of applied scripts is kept, so the version filter is
            // the only guard against running a script again.
            EngineBuilder.JournalTo(new NullJournal());
        }

        protected override UpgradeEngineBuilder SeConnecter() => To.OracleDatabase(ConnectionString);
    }
}
