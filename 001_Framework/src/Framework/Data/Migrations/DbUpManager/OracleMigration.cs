/*
 * Oracle driver for the migration chain. It connects DbUp to Oracle, creates missing schemas as
 * Oracle users and runs SQL through an Oracle executor. Database creation does nothing here, and
 * the journal is DbUp's NullJournal.
 */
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
        /// Builds one PL/SQL block: an Oracle schema is a user, created without authentication
        /// when no user of that name exists.
        /// </summary>
        protected override string CommandTextCreateSchemaIfNotExists(IEnumerable<string> schemas) =>
            $"DECLARE n NUMBER;{System.Environment.NewLine}BEGIN{System.Environment.NewLine}{string.Join(System.Environment.NewLine, schemas.Select(s => $"SELECT COUNT(*) INTO n FROM all_users WHERE username = UPPER('{EchapperLitteral(s)}');" + System.Environment.NewLine + $"IF n = 0 THEN EXECUTE IMMEDIATE 'CREATE USER ' || DBMS_ASSERT.SIMPLE_SQL_NAME('{EchapperLitteral(s)}') || ' NO AUTHENTICATION'; END IF;"))}{System.Environment.NewLine}END;";
            
        

        /// <summary>
        /// Left empty, so EtAssurerLExistanceBdd has no effect on Oracle.
        /// </summary>
        protected override void CreateDbIfNotExists()
        {
         
        }
        
        /// <summary>
        /// Called lazily through Executeur to run the schema-creation block.
        /// </summary>
        protected override DataStoreExecution GetExecuteur(string connexionString) => new DataStoreExecution(connexionString,SgbdEnum.Oracle);

        protected override void Journaliser(string schemaTech, string nomTablejournal)
        {
            // schemaTech and nomTablejournal are ignored here. NullJournal records no executed
            // scripts, so every matching script is treated as new on each run.
            EngineBuilder.JournalTo(new NullJournal());
        }

        /// <summary>
        /// Starts the DbUp builder for Oracle from the stored connection string.
        /// </summary>
        protected override UpgradeEngineBuilder SeConnecter() => To.OracleDatabase(ConnectionString);
    }
}
