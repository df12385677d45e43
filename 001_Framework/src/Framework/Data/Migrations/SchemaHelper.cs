/*
 * Extracts schema names from script file names, given as a list of names, one folder, or several
 * folders.
 */
using Framework.Commun.Tools;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Framework.Data.Migrations

{
    internal static class SchemaHelper
    {
        internal static IEnumerable<string> GetSchemas(IEnumerable<string> scripts)
        {
            if (scripts == null || !scripts.Any()) yield break;
            foreach (string script in scripts)
            {
                string schema = ScriptsRules.GetSchema(script);
                // Names without a schema are skipped; duplicates are kept, one entry per script.
                if (string.IsNullOrEmpty(schema)) continue;
                yield return schema;
            }
        }

        internal static IEnumerable<string> GetSchemas(string dossierScripts) => 
            GetSchemas(Directory.GetFiles(dossierScripts).Select(f => Path.GetFileName(f)));

        internal static IEnumerable<string> ObtenirTousLesSchemas(IEnumerable<string> paths) => paths.SelectMany(p => GetSchemas(p));

        
    }
}
