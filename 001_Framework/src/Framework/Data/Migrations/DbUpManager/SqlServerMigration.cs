/*
 * SQL Server driver for the migration chain. It can create the database, records executed scripts
 * in a journal table, and creates missing schemas with one batch of conditional statements.
 */
using System.Collections.Generic;
using System.Linq;
using DbUp.Builder;
using DbUp.SqlServer;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Data.DAL;
using static DbUp.DeployChanges;
using static DbUp.EnsureDatabase;
namespace Framework.Data.Migrations.DbUpManager
{
    internal class SqlServerMigration : DbUpAction
    {
        public SqlServerMigration(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Uses DbUp's EnsureDatabase to create the database named in the connection string if it
        /// is missing.
        /// </summary>
        protected override void CreateDbIfNotExists() => For.SqlDatabase(ConnectionString);

        protected override void Journaliser(string schemaTech, string nomTablejournal)
        {
            // Journals into nomTablejournal inside schemaTech, which lets DbUp skip scripts
            // already recorded there.
            EngineBuilder.JournalToSqlTable(schemaTech, nomTablejournal);
        }

        protected override UpgradeEngineBuilder SeConnecter() =>To.SqlDatabase(ConnectionString);

        /// <summary>
        /// For schema ab, each entry reads IF NOT EXISTS(... name like 'ab') EXEC('CREATE SCHEMA
        /// [ab]'). The name is bracket-quoted and then quote-escaped, because it sits inside the
        /// EXEC string.
        /// </summary>
        protected override string CommandTextCreateSchemaIfNotExists(IEnumerable<string> schemas) => $"{string.Join(System.Environment.NewLine, schemas.Select(s=>$"IF NOT EXISTS(SELECT name FROM sys.schemas WHERE name like '{EchapperLitteral(s)}')" + System.Environment.NewLine + $"EXEC('CREATE SCHEMA {EchapperLitteral(QuoterIdentifiant(s))}')"))};";

        protected override DataStoreExecution GetExecuteur(string connexionString)=> new DataStoreExecution(connexionString,SgbdEnum.SqlServer);

    }
}
