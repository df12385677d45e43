/*
 * Drives a DbUp migration as a fluent chain: each public step returns the same instance, so the
 * calls can be strung together. Each step body runs through FluentAction, which catches any
 * exception into Result instead of letting it escape. Once Result reaches the Erreur level, every
 * later wrapped step is skipped, so one failure turns the rest of the chain into no-ops. Builder
 * steps need the EngineBuilder set by PuisSeConnecter, and EffectuerLaMiseAJour needs the engine
 * built by FinaliserMigration. Subclasses supply the database-specific parts: connection, database
 * and schema creation, journaling and the SQL executor.
 */
using System.Collections.Generic;
using System.Linq;
using DbUp.Builder;
using DbUp.Engine;
using DbUp.Engine.Output;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Data.DAL;
using static System.IO.Path;
using static System.IO.File;
using static DbUp.DeployChanges;
using static DbUp.EnsureDatabase;

namespace Framework.Data.Migrations.DbUpManager
{
    internal abstract class DbUpAction: IDbUpAction
    {
        UpgradeEngineBuilder _engineBuilder;
        string _connectionString;
        /// <summary>
        /// Null until FinaliserMigration builds it, and EffectuerLaMiseAJour runs the upgrade on
        /// it.
        /// </summary>
        UpgradeEngine _engine;
        /// <summary>
        /// Folder list remembered by EnfinExecuterLesScript, so that EffectuerLaMiseAJour can find
        /// the script files to delete after the upgrade.
        /// </summary>
        IEnumerable<string> _paths = null;
        /// <summary>
        /// Created lazily by the Executeur property.
        /// </summary>
        DataStoreBase _executeur;

        #region méthodes abstraites

        protected abstract DataStoreExecution GetExecuteur(string connexionString);
        protected abstract string CommandTextCreateSchemaIfNotExists(IEnumerable<string> schemas);
        protected abstract void CreateDbIfNotExists();
        /// <summary>
        /// Its result becomes EngineBuilder, which every builder step below depends on.
        /// </summary>
        protected abstract UpgradeEngineBuilder SeConnecter();
        protected abstract void Journaliser(string schemaTech, string nomTablejournal);
        #endregion

        /// <summary>
        /// Collects the exceptions caught by FluentAction and the merged outcome of the upgrade.
        /// </summary>
        private ResultatMigration result = new ResultatMigration();

        #region Propriete
        /// <summary>
        /// The public setter lets a caller swap the result object. Later steps and FluentAction's
        /// error check read whichever object is set.
        /// </summary>
        public ResultatMigration Result { get => result; set => result = value; }

        protected DataStoreBase Executeur
        {
            get
            {
                // Built on first access from the connection string held at that moment, then
                // reused for every later SQL call.
                if (_executeur == null)
                    _executeur = GetExecuteur(ConnectionString);
                return _executeur;
            }
        }

        protected string ConnectionString { get => _connectionString; set => _connectionString = value; }

        protected UpgradeEngineBuilder EngineBuilder { get => _engineBuilder; set => _engineBuilder = value; }
        #endregion

        #region Fluent Calls

        protected DbUpAction(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Must run before any step that touches EngineBuilder, because the builder stays null
        /// until then.
        /// </summary>
        public DbUpAction PuisSeConnecter() => FluentAction(() => EngineBuilder = SeConnecter());

        /// <summary>
        /// True runs the subclass's database creation. False skips the step and returns this
        /// unchanged.
        /// </summary>
        public DbUpAction EtAssurerLExistanceBdd(bool createIfExist = true) => createIfExist ? FluentAction(CreateDbIfNotExists) : this;

        public DbUpAction EtPreparerLeJournal(string schemaTech, string nomTablejournal) 
            => FluentAction(() =>
            {
                // The technical schema is created first, so that a journal table placed in
                // schemaTech finds its schema ready.
                AssurerLesSchemas(new List<string> { schemaTech });
                Journaliser(schemaTech, nomTablejournal);
            });

        /// <summary>
        /// Schemas are created only when cederGestionSchema is true.
        /// </summary>
        public DbUpAction AvantDAssurerLexistanceDesSchema(IEnumerable<string> schemas, bool cederGestionSchema) => cederGestionSchema ? FluentAction(() => AssurerLesSchemas(schemas)) : this;
        
        /// <summary>
        /// Builds the engine from the configuration registered so far, so it must come after every
        /// builder step.
        /// </summary>
        public DbUpAction FinaliserMigration() => FluentAction(() => _engine = EngineBuilder.Build());

        public DbUpAction EtSeLoggerA(DbUp.Engine.Output.IUpgradeLog logger) => FluentAction(() => EngineBuilder.LogTo(logger));

        public DbUpAction PourCompareOnUtilise(IComparer<string> comparer) => FluentAction(() => EngineBuilder.WithScriptNameComparer(comparer));

        public DbUpAction FiltrerAvec(IScriptFilter filter) => FluentAction(() => EngineBuilder.WithFilter(filter));

        /// <summary>
        /// The flag is inverted: false disables DbUp's variable substitution, while true leaves the
        /// builder default in place.
        /// </summary>
        public DbUpAction ActiverRemplacementDesVariables(bool replaceVariable) => !replaceVariable ? FluentAction(() => EngineBuilder.WithVariablesDisabled()) : this;

        public DbUpAction UneTransactionParScript(bool uneTransacParScript) => FluentAction(() =>
                                                                                    {
                                                                                        // True asks DbUp for one transaction per script.
                                                                                        // False asks for a single transaction around the
                                                                                        // whole run.
                                                                                        if(uneTransacParScript)
                                                                                            EngineBuilder.WithTransactionPerScript();
                                                                                        else
                                                                                            EngineBuilder.WithTransaction();
                                                                                    });
        /// <summary>
        /// The timeout is in seconds; for example, 90 gives an execution timeout of one and a half
        /// minutes.
        /// </summary>
        public DbUpAction AppliquerUnDelai(int timeout) => FluentAction(() => EngineBuilder.WithExecutionTimeout(System.TimeSpan.FromSeconds(timeout)));

        /// <summary>
        /// This method is not itself wrapped in FluentAction, so an exception from enumerating
        /// paths reaches the caller. Each folder registration inside it is wrapped.
        /// </summary>
        public DbUpAction EnfinExecuterLesScript(IEnumerable<string> paths)
        {
            _paths = paths;
            // The lambda always returns true, so All visits every folder and registers each one as
            // a script source.
            paths.All(p =>
                        {
                            ExecuterScriptsDeCeDossier(p);
                            return true;
                        });
            return this;
        }

        private DbUpAction ExecuterScriptsDeCeDossier(string path) => FluentAction(() => EngineBuilder.WithScriptsFromFileSystem(path));


        public DbUpAction EffectuerLaMiseAJour(bool effacerLesScripts) => FluentAction(() =>
                                                                                           {
                                                                                               // Runs the upgrade and merges DbUp's result into
                                                                                               // Result before any deletion is considered.
                                                                                               var resultatMigration = _engine.PerformUpgrade();
                                                                                               Result.IntegrerResultat(resultatMigration);
                                                                                               // Scripts are deleted only when the merged status is
                                                                                               // no worse than Warning and deletion was requested.
                                                                                               if (result.Status <= NiveauErreurEnum.Warning && effacerLesScripts)
                                                                                               {
                                                                                                   resultatMigration.Scripts.All(r =>
                                                                                                                                     {
                                                                                                                                         // For each executed script, the folders are probed
                                                                                                                                         // in order and only the first existing file is
                                                                                                                                         // deleted, because returning false stops All. With
                                                                                                                                         // folders A and B both holding x.sql, only A/x.sql
                                                                                                                                         // is removed.
                                                                                                                                         _paths.All(p =>
                                                                                                                                                        {
                                                                                                                                                            var combinedPath = Combine(p, r.Name);
                                                                                                                                                            if (System.IO.File.Exists(combinedPath))
                                                                                                                                                            {
                                                                                                                                                                Delete(combinedPath);
                                                                                                                                                                return false;
                                                                                                                                                            }
                                                                                                                                                            return true;
                                                                                                                                                        });
                                                                                                                                         return true;
                                                                                                                                     });
                                                                                               }
                                                                                           });

        // Action Fluent hors interface
        protected void AssurerLesSchemas(IEnumerable<string> schemas) => Executeur.ExecuterRequeteSql(CommandTextCreateSchemaIfNotExists(schemas));

        /// <summary>
        /// Doubles single quotes for SQL string literals, so a'b becomes a''b. A null value stays
        /// null.
        /// </summary>
        protected static string EchapperLitteral(string valeur) => valeur?.Replace("'", "''");

        /// <summary>
        /// Wraps the name in square brackets and doubles any closing bracket, so a]b becomes
        /// [a]]b]. A null name gives [].
        /// </summary>
        protected static string QuoterIdentifiant(string nom) => $"[{nom?.Replace("]", "]]")}]";


        private void EnregistrerErreur(System.Exception exeption) => result.AjouterUneException(exeption);

        /// <summary>
        /// Every exception thrown by act is recorded in result rather than rethrown, so the chain
        /// keeps returning this.
        /// </summary>
        private void SecuriteExecution(System.Action act)
        {
            try
            {
                act();
            }
            catch(System.Exception e)
            {
                EnregistrerErreur(e);
            }
        }
        private DbUpAction FluentAction(System.Action act)
        {
            // Once Result is at Erreur, the step is skipped and the chain passes through
            // unchanged.
            if (Result.Status == NiveauErreurEnum.Erreur) return this;
            SecuriteExecution(() => act());
            return this;
        }
        #endregion
    }
}
