/*
 * Holds the naming rule for migration scripts as a regular expression, plus helpers that read the
 * capture groups out of a script name. It also keeps the schema priority table, in which TECH
 * ranks before GIS and before any other schema. The journal table name and the technical schema
 * used by the migration runner are defined here too.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Framework.Data.Migrations
{
   public static class ScriptsRules
    {
        internal const string NomTablejournal = "SchemaVersion";
        internal const string SchemaTech = "TECH";
        private const string SchemaGis = "GIS";
        /// <summary>
        /// Case-insensitive, so tech and TECH share priority 1.
        /// </summary>
        private static readonly Dictionary<string, int> DicoSchemaValue = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase) {{SchemaTech, 1}, {SchemaGis, 2}};
        private const string _version = @"\d+\.\d+\.\d+";

        internal const string SCHEMA = "schema";
        internal const string VERSION = "version";
        internal const string ORDRE = "ordre";
        internal const string CONTRAINTES = "contraintes";
        internal const string CONTRAINTE = "contrainte";
        internal const string SCHEMACONTRAINTE = "schemaContrainte";
        internal const string VERSIONCONTRAINTE = "versionContrainte";

        /// <summary>
        /// Zero or more spaces, allowed after each bracketed part.
        /// </summary>
        private const string WHITE = @"[ ]*";
        /// <summary>
        /// The descriptive name starts with a word character and has at least two characters. For
        /// example, [TECH] [1.2.3] [1] Create table.sql gives schema TECH, version 1.2.3, ordre 1
        /// and no contraintes, matched case-insensitively from start to end.
        /// </summary>
        private const string NOM = @"\w[\w ]+";
        /// <summary>
        /// An optional run of one or more [SCHEMA=x.y.z] blocks, such as [GIS=2.0.0], placed before
        /// the name. Each block is kept as a separate capture of the contrainte group.
        /// </summary>
        private static string CavenaContraintes => $@"(?<{CONTRAINTES}>(?<{CONTRAINTE}>{CavenaContrainte})+)?";
        private static string CavenaContrainte => $@"\[(?<{SCHEMACONTRAINTE}>\w+)=(?<{VERSIONCONTRAINTE}>\d+\.\d+\.\d+)\]" + WHITE;

        //RG001                               racine  [Name]                                   [Version]                      [Ordre]                       [contraintes]   Nom        ".sql"
        internal static string RG001CavenaNomScript => "^" + $@"\[(?<{SCHEMA}>\w+)\]" + WHITE + $@"\[(?<{VERSION}>{_version})\]" + WHITE+$@"\[(?<{ORDRE}>\d+)\]" + WHITE + CavenaContraintes + NOM + @"\.sql" +"$";

        internal static Dictionary<string, int> DicoSchema => DicoSchemaValue;

        /// <summary>
        ///     RG002 - Le schema Tech est prioritaire
        /// </summary>
        internal static int RT001PrioriteSchema(string schema)
        {
            // An unknown schema gets one more than the highest known priority: with TECH at 1 and
            // GIS at 2, app gets 3.
            if (!DicoSchema.TryGetValue(schema, out var ordreSchema))
                ordreSchema = DicoSchema.Values.Max() + 1;
            return ordreSchema;
        }


        /// <summary>
        /// Obtient le nom d'un schema.
        /// </summary>
        internal static string GetSchema(GroupCollection scriptMatchCapture)
        {
            // A null group set comes from a name that failed the rule, and yields an empty schema
            // name.
            if (scriptMatchCapture == null) return string.Empty;
            if (scriptMatchCapture[SCHEMA].Captures.Count == 0) return string.Empty;
            return scriptMatchCapture[SCHEMA].Value;
        }
        /// <summary>
        /// Obtient le nom d'un schema.
        /// </summary>
        internal static string GetSchema(string nomComplet) => GetSchema(RG0001CaptureNom(nomComplet));
        

        /// <summary>
        ///     RG001 - seul les scripts respectant la nomenclature [Name] [Version] [Ordre] Nom.sql sont acceptés.
        /// </summary>
        internal static bool RG0001NommageConforme(string nomComplet) => CaptureRegex(nomComplet).Success;
        /// <summary>
        /// Obtient les groupes de capture d'un nomScript.
        /// </summary>
        internal static GroupCollection RG0001CaptureNom(string nomComplet)
        {
            var result = CaptureRegex(nomComplet);
            // Returns null when the name does not match, which GetSchema turns into an empty
            // string.
            return result.Success ? result.Groups : null;
        }
        private static Match CaptureRegex(string nomComplet)
            => Regex.Match(nomComplet, RG001CavenaNomScript,RegexOptions.IgnoreCase);

    }

}
