/*
 * Supplies a table mapping characters to replacement text. The table is read once from
 * substitutions.json beside the assembly and kept for later calls, or is a built-in two-entry
 * table when that file is absent.
 */
using System.Collections.Generic;
using SELDANIX.Anomalies.Contrats;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using System.Globalization;

namespace SELDANIX.Anomalies.Implementations
{
    public class FournisseurConfigurationFormatageRequete : IFournisseurConfigurationFormatageRequete
    {
        private Dictionary<char, string> memoireCorrespondances;

        public Dictionary<char, string> ObtenirDictionaireSymbolesInconnus()
        {

            // Built on the first call only, so later edits to the file are not seen by this
            // instance.
            if (memoireCorrespondances == null)
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (File.Exists(Path.Combine(path, "substitutions.json")))
                {
                    {
                        var substitutionsFichier = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(path, "substitutions.json")));
                        memoireCorrespondances = new Dictionary<char, string>();
                        foreach (var laSubstitutionTexte in substitutionsFichier)
                        {
                            // Each key is a hexadecimal character code, e.g. "41" parses to 0x41,
                            // the character 'A'; two keys giving the same code make Add throw.
                            memoireCorrespondances.Add((char)int.Parse(laSubstitutionTexte.Key, System.Globalization.NumberStyles.HexNumber, new CultureInfo("fr-FR")), laSubstitutionTexte.Value);
                        }
                    }
                }
                else
                {
                    memoireCorrespondances = new Dictionary<char, string>() { { '€', "ASCII_CHAR(128)" }, { '£', "ASCII_CHAR(163)" } };
                }
            }
            return memoireCorrespondances;
        }
    }

}
