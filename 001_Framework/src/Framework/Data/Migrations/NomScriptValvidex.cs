/*
 * Turns a script file name into a NomScriptValvidex and compares names. The helper matches the
 * name with ScriptsRules and builds the script's schema and version, its execution order and its
 * list of schema-version constraints. The comparer and the migration filter use these parsed names
 * to sort and elect scripts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Framework.Data.Migrations

{

    internal static class NomScriptValvidexHelper
        {
            public static NomScriptValvidex FabriqueNomScriptValvidex(string nomComplet)
            {
                GroupCollection captureNom = ScriptsRules.RG0001CaptureNom(nomComplet);

                // Names that do not match return null; the filter drops them and the comparer
                // sorts them last.
                if (captureNom == null) return null;
                SchemaScript schema = new SchemaScript(ScriptsRules.GetSchema(captureNom), new Version(captureNom["version"].Value));
                int ordre = int.Parse(captureNom["ordre"].Value, System.Globalization.CultureInfo.CurrentCulture);
                // Each schemaContrainte capture is paired with the versionContrainte capture at
                // the same position; extra captures on the longer side are dropped, and the
                // sequence is rebuilt each time it is enumerated.
                IEnumerable<SchemaScript> contraintes = captureNom["schemaContrainte"].Captures.Cast<Capture>()
                    .Zip(captureNom["versionContrainte"].Captures.Cast<Capture>(),
                        (sch, v) => new SchemaScript(sch.Value, new Version(v.Value)));
                // Group 0 is the whole match, which becomes NomComplet.
                string nom = captureNom[0].Value;
                return new NomScriptValvidex(schema, ordre, contraintes, nom);
            }
        }

    internal class NomStringScriptComparer : IComparer<string>
    {

        public int Compare(string x, string y)
        {
            // Both names are parsed again on every comparison.
            return new NomScriptComparer().Compare(NomScriptValvidexHelper.FabriqueNomScriptValvidex(x), NomScriptValvidexHelper.FabriqueNomScriptValvidex(y));
        }
    }

    
        internal class NomScriptValvidex : INomScriptValvidex
        {
            private readonly ISchemaScript _schema;
            private readonly int _ordreExecution;
            private readonly IEnumerable<ISchemaScript> _contraintes;
            private readonly string _nomComplet;

            public NomScriptValvidex(ISchemaScript schema, int ordreExecution, IEnumerable<ISchemaScript> contraintes,
                string nomComplet)
            {
                _schema = schema;
                _ordreExecution = ordreExecution;
                _contraintes = contraintes;
                _nomComplet = nomComplet;
            }

            public string NomComplet => _nomComplet;

            public ISchemaScript Schema => _schema;

            public int OrdreExecution => _ordreExecution;

            public IEnumerable<ISchemaScript> Contraintes => _contraintes;

            /// <summary>
            /// A constraint is met by a script of the same schema whose version is at or below the
            /// constraint's, e.g. a 1.2 script meets a 1.3 constraint but not a 1.1 one.
            /// </summary>
            public bool RespecteLaContrainte(ISchemaScript contrainte) => Schema.Nom.EstEquivalent(contrainte.Nom)
                                                                          && Schema.VersionSementique <= contrainte.VersionSementique;

            /// <summary>
            /// True when y meets at least one of this script's constraints; null or empty
            /// constraints give false.
            /// </summary>
            public bool EstContraintPar(INomScriptValvidex y) => Contraintes?.Any(c => y.RespecteLaContrainte(c) ) == true;
        }
}
