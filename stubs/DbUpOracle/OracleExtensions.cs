// Stand-in for the dbup-oracle package (namespace DbUp.Oracle): what OracleMigration calls,
// To.OracleDatabase(connectionString), over dbup-core and Oracle.ManagedDataAccess.Core. Own code.
using System;
using System.Collections.Generic;
using System.Linq;
using DbUp.Builder;
using DbUp.Engine;
using DbUp.Engine.Transactions;
using DbUp.Support;
using Oracle.ManagedDataAccess.Client;

namespace DbUp.Oracle
{
    public static class OracleExtensions
    {
        /// <summary>
        /// An upgrade engine builder that runs the scripts on an Oracle database.
        /// </summary>
        public static UpgradeEngineBuilder OracleDatabase(this SupportedDatabases supported, string connectionString)
        {
            var builder = new UpgradeEngineBuilder();
            builder.Configure(c => c.ConnectionManager = new OracleConnectionManager(connectionString));
            builder.Configure(c => c.ScriptExecutor = new OracleScriptExecutor(() => c.ConnectionManager, () => c.Log, () => c.VariablesEnabled, c.ScriptPreprocessors, () => c.Journal));
            return builder;
        }
    }

    /// <summary>
    /// Oracle connections; a script is split into commands on lines holding a single "/".
    /// </summary>
    public class OracleConnectionManager : DatabaseConnectionManager
    {
        public OracleConnectionManager(string connectionString) : base(log => new OracleConnection(connectionString))
        {
        }

        public override IEnumerable<string> SplitScriptIntoCommands(string scriptContents)
        {
            return scriptContents.Replace("\r\n", "\n").Split('\n')
                .Aggregate(new List<List<string>> { new List<string>() }, (commandes, ligne) =>
                {
                    if (ligne.Trim() == "/") commandes.Add(new List<string>());
                    else commandes[commandes.Count - 1].Add(ligne);
                    return commandes;
                })
                .Select(lignes => string.Join("\n", lignes).Trim())
                .Where(commande => commande.Length > 0);
        }
    }

    /// <summary>
    /// Runs each command; an Oracle error is logged with the script and command, then rethrown.
    /// </summary>
    public class OracleScriptExecutor : ScriptExecutor
    {
        public OracleScriptExecutor(Func<IConnectionManager> connectionManagerFactory, Func<DbUp.Engine.Output.IUpgradeLog> log,
            Func<bool> variablesEnabled, IEnumerable<IScriptPreprocessor> scriptPreprocessors, Func<IJournal> journalFactory)
            : base(connectionManagerFactory, new OracleObjectParser(), log, null, variablesEnabled, scriptPreprocessors, journalFactory)
        {
        }

        protected override string GetVerifySchemaSql(string schema)
        {
            throw new NotSupportedException("An Oracle schema is a user: it is not created by the migration");
        }

        protected override void ExecuteCommandsWithinExceptionHandler(int index, SqlScript script, Action executeCommand)
        {
            try
            {
                executeCommand();
            }
            catch (OracleException exception)
            {
                Log().LogError(exception, "Oracle exception in script {0}, command {1}: {2}", script.Name, index, exception.Message);
                throw;
            }
        }
    }

    /// <summary>
    /// Oracle quotes identifiers with double quotes.
    /// </summary>
    public class OracleObjectParser : SqlObjectParser
    {
        public OracleObjectParser() : base("\"", "\"")
        {
        }
    }
}
