/*
 * Checks how the migration tooling parses, orders and filters script names, then runs the
 * command-line migration entry point. As the constants show, a name holds a bracketed schema, a
 * three-part version, an execution order, optional SCHEMA=version constraints and a description.
 * Filtrer wraps names as empty SqlScript objects and returns the names that
 * FiltreNomScriptValvidex keeps, so the filter tests compare plain strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DbUp.Engine;
using DbUp.Support;
using Framework.Data.Migrations;
using Xunit;

namespace Framework.Tests
{
    public class MigrationTests
    {
        private const string Tech = "[TECH] [1.0.0] [1] Creation journal.sql";
        private const string Vente1 = "[VENTE] [1.2.0] [2] [TECH=1.0.0] Ventes index.sql";
        private const string Vente0 = "[VENTE] [1.2.0] [1] Ventes tables.sql";
        private const string VenteAncienne = "[VENTE] [0.9.0] [1] Ventes anciennes.sql";
        private const string Gis = "[GIS] [2.0.0] [1] Cartes.sql";
        private const string Contraint = "[STOCK] [1.0.0] [1] [ACHAT=1.0.0] Stocks.sql";

        [Fact]
        public void LeNomDUnScriptPorteSchemaVersionOrdreEtContraintes()
        {
            var nom = NomScriptValvidexHelper.FabriqueNomScriptValvidex(Vente1);

            Assert.Equal("VENTE", nom.Schema.Nom);
            Assert.Equal(new Version(1, 2, 0), nom.Schema.VersionSementique);
            Assert.Equal(2, nom.OrdreExecution);
            var contrainte = Assert.Single(nom.Contraintes);
            Assert.Equal("TECH", contrainte.Nom);
            // The TECH=1.0.0 constraint is met by a TECH script at 1.0.0 but not by one at 1.1.0.
            Assert.True(NomScriptValvidexHelper.FabriqueNomScriptValvidex(Tech).RespecteLaContrainte(contrainte));
            Assert.False(NomScriptValvidexHelper.FabriqueNomScriptValvidex("[TECH] [1.1.0] [1] Suite.sql").RespecteLaContrainte(contrainte));

            // A name without the bracketed parts, or with a two-part version, yields null rather
            // than throwing.
            Assert.Null(NomScriptValvidexHelper.FabriqueNomScriptValvidex("script libre.sql"));
            Assert.Null(NomScriptValvidexHelper.FabriqueNomScriptValvidex("[VENTE] [1.2] [1] Version courte.sql"));
        }

        [Fact]
        public void LesScriptsSontOrdonnesParSchemaVersionEtOrdre()
        {
            // Within VENTE, the expected order puts 0.9.0 before 1.2.0, and at the same version
            // order 1 before order 2. The TECH and GIS scripts come ahead of the VENTE ones.
            var tries = new[] { Vente1, Gis, VenteAncienne, Vente0, Tech }.OrderBy(n => n, new NomStringScriptComparer());

            Assert.Equal(new[] { Tech, Gis, VenteAncienne, Vente0, Vente1 }, tries);
        }

        private static IEnumerable<string> Filtrer(SeuilDeToleranceEnum seuil, Version versionMinimale, IEnumerable<string> candidats, params string[] executes)
        {
            // The scripts have empty contents, so only their names matter. The executed set,
            // compared ordinally, decides which names count as already run.
            return new FiltreNomScriptValvidex(versionMinimale, seuil)
                .Filter(candidats.Select(n => new SqlScript(n, "")), new HashSet<string>(executes), new ScriptNameComparer(StringComparer.Ordinal))
                .Select(s => s.Name);
        }

        [Fact]
        public void LeFiltreEcarteLesScriptsExecutesAnciensOuMalNommes()
        {
            // Tech is dropped as already executed, VenteAncienne as below the 1.0.0 minimum, and
            // libre.sql as not matching the pattern. Vente1 still passes because the executed Tech
            // meets its TECH=1.0.0 constraint.
            var elus = Filtrer(SeuilDeToleranceEnum.NotSet, new Version(1, 0, 0), new[] { Tech, VenteAncienne, Vente0, Vente1, "libre.sql" }, Tech);

            Assert.Equal(new[] { Vente0, Vente1 }, elus);
        }

        [Fact]
        public void UneContrainteNonRespecteeSuitLeSeuilDeTolerance()
        {
            var candidats = new[] { Vente0, Contraint };

            // Contraint needs ACHAT=1.0.0, which no candidate or executed script provides. ToList
            // forces enumeration, so an exception raised while results are produced surfaces
            // inside the lambda.
            Assert.Throws<InvalidOperationException>(() => Filtrer(SeuilDeToleranceEnum.NotSet, null, candidats).ToList());
            Assert.Equal(new[] { Vente0 }, Filtrer(SeuilDeToleranceEnum.IgnorerScriptsNonConformes, null, candidats));
            // With ExecuterTousLesScripts both scripts come back, even though Vente0 is listed as
            // executed.
            Assert.Equal(new[] { Vente0, Contraint }, Filtrer(SeuilDeToleranceEnum.ExecuterTousLesScripts, null, candidats, Vente0));
            // The constraint is met by a script elected before it.
            Assert.Equal(new[] { Tech, Vente1 }, Filtrer(SeuilDeToleranceEnum.NotSet, null, new[] { Tech, Vente1 }));
        }

        [Fact]
        public void LaMigrationRendUnResultatEnErreurSansServeur()
        {
            // Each run gets its own temporary folder. The finally block removes it and its
            // contents even when an assertion fails.
            var dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "migration-" + Guid.NewGuid())).FullName;
            try
            {
                File.WriteAllText(Path.Combine(dossier, Tech), "CREATE TABLE A (ID INT)");

                // The connection string targets port 1 on loopback with a 2-second timeout, so the
                // connection is expected to fail. The result then carries the server error instead
                // of throwing. Without -s, the SQL Server path is taken.
                var sqlServer = MigrationTool.ExecutePathMigrations(new[] { "-c", "Server=127.0.0.1,1;Database=X;User Id=sa;Password=x;Connect Timeout=2", "-p", dossier });
                Assert.False(sqlServer.IsOk);
                Assert.Contains("SQL Server", sqlServer.Erreurs[0].Message);

                // -s selects the engine. The Oracle path's error message carries the ORA- prefix.
                var oracle = MigrationTool.ExecutePathMigrations(new[] { "-c", "User Id=x;Password=y;Data Source=127.0.0.1:1/XE;Connection Timeout=2", "-p", dossier, "-s", "oracle" });
                Assert.Contains("ORA-", oracle.Erreurs[0].Message);

                // A bare "x" connection string is enough here, because the error on the MySql path
                // names MySql.
                var mySql = MigrationTool.ExecutePathMigrations(new[] { "-c", "x", "-p", dossier, "-s", "MySql" });
                Assert.Contains("MySql", mySql.Erreurs[0].Message);
            }
            finally
            {
                Directory.Delete(dossier, true);
            }
        }

        [Fact]
        public void DesArgumentsAbsentsOuIncompletsDonnentUneErreur()
        {
            // Missing arguments are reported in the result's errors rather than thrown. With only
            // -p given, the message names the missing connection string option.
            Assert.Contains("Commande sans arguments", MigrationTool.ExecutePathMigrations(new string[0]).Erreurs[0].Message);
            Assert.Contains("conexionString", MigrationTool.ExecutePathMigrations(new[] { "-p", "scripts" }).Erreurs[0].Message);
        }
    }
}
