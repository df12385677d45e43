/*
 * Entry point that runs a whole migration from ArgumentsMigration. It picks the DbUp driver for
 * the configured database, walks the fluent chain and returns its ResultatMigration. Exceptions
 * not captured inside the chain, such as one for an unsupported database, come back as a
 * ResultatMigration built from the exception instead of being thrown.
 */
using System;
using DbUp.Builder;
using DbUp.Engine.Output;
using Framework.Commun.Config;
using Framework.Data.Migrations.DbUpManager;

namespace Framework.Data.Migrations
{
    public static class MigrationRunnerOutil
    {
        public static ResultatMigration ExecutePathMigration(ArgumentsMigration argumentMigration, IUpgradeLog logs)
        {
            try
            {
                return AppliquerMiseAJour(argumentMigration, logs);
            }
            catch (Exception e)
            {
                return new ResultatMigration(e);
            }
        }

        /// <summary>
        /// Maps the enum to a driver. NotSet, MySql and any other unlisted value throw, and
        /// ExecutePathMigration turns that into a failed result.
        /// </summary>
        internal static DbUpAction ChoisirUnSgbd(SgbdEnum sgbd, string connexionString)
        {
            switch (sgbd)
            {
                case SgbdEnum.NotSet:
                    throw new InvalidOperationException("Aucun sgbd n'est précisé.");
                case SgbdEnum.SqlServer:
                    return new SqlServerMigration(connexionString);
                case SgbdEnum.Oracle:
                    return new OracleMigration(connexionString);
                case SgbdEnum.MySql:
                    throw new NotImplementedException("Outil non developpé pour le sgbd MySql.");
                default:
                    throw new YouHaveForgotImplementationException("Outil non developpé pour le sgbd Inconnu.");
            }
        }

        /// <summary>
        /// The order matters here. Database and schema checks execute SQL immediately, while the
        /// builder steps only register settings until FinaliserMigration builds the engine.
        /// FinaliserMigration must therefore follow every builder step and precede
        /// EffectuerLaMiseAJour. The schemas to create are gathered from the script folders.
        /// </summary>
        private static ResultatMigration AppliquerMiseAJour(ArgumentsMigration argumentMigration, IUpgradeLog logs)
            => ChoisirUnSgbd(argumentMigration.Sgbd, argumentMigration.ConnexionString)
                             .PuisSeConnecter()
                             .EtAssurerLExistanceBdd(argumentMigration.BootStrap)
                             .EtPreparerLeJournal(ScriptsRules.SchemaTech, ScriptsRules.NomTablejournal)
                             .AvantDAssurerLexistanceDesSchema(SchemaHelper.ObtenirTousLesSchemas(argumentMigration.Paths),argumentMigration.CederGestionSchema)
                             .EnfinExecuterLesScript(argumentMigration.Paths)
                             .EtSeLoggerA(logs)
                             .PourCompareOnUtilise(new NomStringScriptComparer())
                             .FiltrerAvec(new FiltreNomScriptValvidex(argumentMigration.VersionMinimale,argumentMigration.SeuilDeTolerance))
                             .UneTransactionParScript(argumentMigration.UneTransactionParScript)
                             .ActiverRemplacementDesVariables(argumentMigration.RemplacerlesVariables)
                             .AppliquerUnDelai(argumentMigration.TimeOut)
                             .FinaliserMigration()
                             .EffectuerLaMiseAJour(argumentMigration.EffacerLesScripts)
                             .Result;
    }
}
