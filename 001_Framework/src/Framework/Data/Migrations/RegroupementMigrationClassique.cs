/*
 * Assembles the parts a migration run needs. The generic base creates the migration project and
 * the log builder with their parameterless constructors and exposes the logger. The parser layer
 * fixes the argument type and reads it from the command line. RegroupementDbupMigration fixes the
 * concrete DbUp project and logger.
 */
using Framework.Commun.Tools;

namespace Framework.Data.Migrations
{
    internal class RegroupementDbupMigration : RegroupementMigrationArgumentsParser<ProjetDbupMigrateur, LogMigration, LogBuilder>
    {
    }

    internal class RegroupementMigrationArgumentsParser<TProjetMigrateur, TLogMigration, TLogBuilder> : RegroupementMigrationGenerique<TProjetMigrateur, TLogMigration, TLogBuilder, ArgumentsMigration>
        where TProjetMigrateur : IProjetMigrateur<ArgumentsMigration>, new()
        where TLogMigration : DbUp.Engine.Output.IUpgradeLog
        where TLogBuilder : ILogBuilder<TLogMigration>, new()
    {
        /// <summary>
        /// A new ConsoleArgParser is created for each call.
        /// </summary>
        public override ArgumentsMigration ConstruireArguments(string[] args) => new ConsoleArgParser<ArgumentsMigration>().ConstruireArguments(args);
    }

    internal abstract class RegroupementMigrationGenerique<TProjetMigrateur, TLogMigration, TLogBuilder, TArgumentsMigration> : IRegroupementMigration<TProjetMigrateur, TLogMigration, TArgumentsMigration>
        where TProjetMigrateur : IProjetMigrateur<TArgumentsMigration>, new()
        where TLogMigration : DbUp.Engine.Output.IUpgradeLog
        where TLogBuilder : ILogBuilder<TLogMigration>, new()
        where TArgumentsMigration : new()
    {
        private TLogBuilder logBuilder;
        private TProjetMigrateur projetMigrateur;

        /// <summary>
        /// Settable so another project can replace the one created in the constructor.
        /// </summary>
        public TProjetMigrateur ProjetMigrateur { get => projetMigrateur; set => projetMigrateur = value; }

        public abstract TArgumentsMigration ConstruireArguments(string[] args);


        public RegroupementMigrationGenerique()
        {
            projetMigrateur = new TProjetMigrateur();
            logBuilder = new TLogBuilder();
        }




        /// <summary>
        /// Calls the builder's parameterless overload, so no service is ever passed in from here.
        /// </summary>
        public TLogMigration ConstructionDuLoggerConforme() => logBuilder.ConstructionDuLoggerConforme();
    }
}
