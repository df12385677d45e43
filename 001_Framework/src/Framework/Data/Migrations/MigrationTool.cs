/*
 * Runs migrations from command-line arguments. The generic method first validates its inputs. It
 * then asks the grouping object for parsed arguments, a logger and the migration project, and
 * hands the first two to the project. Each failure along the way is returned inside a
 * ResultatMigration rather than thrown.
 */
using DbUp.Builder;
using DbUp.Engine.Output;
using System;

namespace Framework.Data.Migrations
{
    public static class MigrationTool
    {

        /// <summary>
        /// Wires the default DbUp grouping: ArgumentsMigration parsed from the command line,
        /// LogMigration and ProjetDbupMigrateur.
        /// </summary>
        public static ResultatMigration ExecutePathMigrations(string[] args) => ExecuterMigrations<ProjetDbupMigrateur, LogMigration, ArgumentsMigration>(args, new RegroupementDbupMigration());

        public static ResultatMigration ExecuterMigrations<TProjetMigrateur, TLogMigration, TArgumentsMigration>(string[] args, IRegroupementMigration<TProjetMigrateur, TLogMigration, TArgumentsMigration> regroupementMigration)
            where TProjetMigrateur : IProjetMigrateur<TArgumentsMigration>, new()
            where TLogMigration : IUpgradeLog
            where TArgumentsMigration : new()
        {
            // Missing input is reported as an error inside the result, not thrown.
            if (args == null || args.Length == 0)
                    return new ResultatMigration(new ArgumentNullException(nameof(args), "Commande sans arguments"));
            if (regroupementMigration == null)
                return new ResultatMigration(new ArgumentNullException(nameof(regroupementMigration), "migration nulle"));

            try
            {

                TArgumentsMigration arguments = regroupementMigration.ConstruireArguments(args);

                IUpgradeLog logs = regroupementMigration.ConstructionDuLoggerConforme();

                TProjetMigrateur projetMigrateur = regroupementMigration.ProjetMigrateur;

                return projetMigrateur.DepartMigration(arguments, logs);
            }
            catch (Exception ex)
            {   return new ResultatMigration(ex);
            }
        }
    }

   

    public class ProjetDbupMigrateur : IProjetDbupMigrateur, IProjetMigrateur<ArgumentsMigration>
    {
        /// <summary>
        /// Virtual so a derived project can change how the run starts; the base delegates to
        /// MigrationRunnerOutil.
        /// </summary>
        public virtual ResultatMigration DepartMigration(ArgumentsMigration extraits, IUpgradeLog logs)
        {
            return MigrationRunnerOutil.ExecutePathMigration(extraits, logs);
        }
    }
    
}
