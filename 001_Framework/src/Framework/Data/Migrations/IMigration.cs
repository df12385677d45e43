using System;
using System.Collections.Generic;
using DbUp.Engine.Output;

namespace Framework.Data.Migrations
{
    /// <summary>
    /// Lance une migration avec ses arguments et son log.
    /// </summary>
    public interface IProjetMigrateur<TArgumentsMigration>
    {
        ResultatMigration DepartMigration(TArgumentsMigration extraits, IUpgradeLog logs);
    }

    /// <summary>
    /// Migrateur DbUp, piloté par ArgumentsMigration.
    /// </summary>
    public interface IProjetDbupMigrateur : IProjetMigrateur<ArgumentsMigration>
    {
    }

    /// <summary>
    /// Construit le log DbUp d'une migration.
    /// </summary>
    public interface ILogBuilder<TLogMigration>
    {
        TLogMigration ConstructionDuLoggerConforme();
    }

    /// <summary>
    /// Regroupe ce que demande une migration : ses arguments lus de la ligne de commande, son log et son migrateur.
    /// </summary>
    public interface IRegroupementMigration<TProjetMigrateur, TLogMigration, TArgumentsMigration>
    {
        TArgumentsMigration ConstruireArguments(string[] args);

        TLogMigration ConstructionDuLoggerConforme();

        TProjetMigrateur ProjetMigrateur { get; }
    }

    /// <summary>
    /// Schéma et version sémantique portés par le nom d'un script, ou par une de ses contraintes.
    /// </summary>
    public interface ISchemaScript
    {
        string Nom { get; }

        Version VersionSementique { get; }
    }

    /// <summary>
    /// Nom d'un script de migration analysé : [schema] [version] [ordre] [contraintes] nom.sql.
    /// </summary>
    public interface INomScriptValvidex
    {
        string NomComplet { get; }

        ISchemaScript Schema { get; }

        int OrdreExecution { get; }

        IEnumerable<ISchemaScript> Contraintes { get; }

        /// <summary>
        /// Vrai si ce script est du schéma de la contrainte, dans une version qui ne la dépasse pas.
        /// </summary>
        bool RespecteLaContrainte(ISchemaScript contrainte);
    }

    /// <summary>
    /// Sévérité des contraintes : NotSet (strict) arrête la migration sur une contrainte non respectée,
    /// IgnorerScriptsNonConformes écarte le script, ExecuterTousLesScripts passe outre toute vérification.
    /// </summary>
    public enum SeuilDeToleranceEnum
    {
        NotSet = 0,
        IgnorerScriptsNonConformes = 1,
        ExecuterTousLesScripts = 2
    }
}
