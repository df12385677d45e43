/*
 * Prints the status, each error with its severity and, when Result is set, the names of the
 * executed scripts. IsOk then becomes exit code 0, and anything else becomes 1.
 */
using System;
using System.Linq;
using Framework.Data.Migrations;

namespace Exemples.Migration
{
    /// <summary>
    /// Passe ses arguments à MigrationTool.ExecutePathMigrations et affiche le ResultatMigration ;
    /// sans argument, affiche l'aide des arguments.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            ResultatMigration resultat = MigrationTool.ExecutePathMigrations(args.Length == 0 ? new[] { "--help" } : args);

            Console.WriteLine("Statut : " + resultat.Status);
            foreach (var erreur in resultat.Erreurs)
            {
                Console.WriteLine(erreur.Gravite + " : " + erreur.Message);
            }
            if (resultat.Result != null)
            {
                Console.WriteLine("Scripts exécutés : " + string.Join(", ", resultat.Result.Scripts.Select(s => s.Name)));
            }
            return resultat.IsOk ? 0 : 1;
        }
    }
}
