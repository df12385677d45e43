/*
 * Static helpers for a parser of declaration dictionaries. They cover regex clean-up of formula
 * text, a default value for each TypeReferenceEnum, string-to-date conversion, and lookup tables
 * that link declaration codes, names and flags. ObtenirDonneesMappees seeds a nested reference
 * dictionary with fixed address and civil-status fields, and its inner dictionaries are keyed by
 * (Ecran, Nom) tuples through the nested TupleEqualityComparer. Country names are read from enum
 * display attributes into a shared dictionary, which the first read fills under a lock. EstUnSiret
 * reuses EstUnSiren for its first nine digits before running its own checksum over all fourteen.
 */
using Framework.Commun;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ParseurDicoDR
{
    /// <summary>
    /// Stateless apart from the static lookup dictionaries below, so every member can be called
    /// without an instance.
    /// </summary>
    public static class BidouillesOutil
    {
        #region Fonctions miscellanéesBouillesRegexGenerees

        /// <summary>
        /// Strips a trailing run of letters or digits that follows the last double quote at the
        /// very end of a combo formula line, leaving the closing quote in place.
        /// </summary>
        public static string EliminerReferenceEDIFormuleCombo(string formuleLigneCombo)
        {
            // The $ anchor limits the match to the end of the string. For example, `Choix =
            // "OUI"X12` becomes `Choix = "OUI"`, while a line ending in a quote or a space is
            // returned unchanged.
            var nettoyer = Regex.Replace(formuleLigneCombo, "\"([a-zA-Z0-9]+)$", "\"");
            return nettoyer;
        }
        /// <summary>
        /// Normalises a raw formula into the form the expression compiler expects. It tightens the
        /// assignment, drops a trailing "fin", turns guillemets into double quotes, joins CRLF
        /// lines and then appends one " fin" for each "alors" that has no matching "fin".
        /// </summary>
        public static string RendreExpressionCompilable(string expressionBrute)
        {
            // Removes any spaces between Resultat and its equals sign, so "Resultat   =" becomes
            // "Resultat=". Spaces after the sign are kept.
            var sansAccolade = Regex.Replace(expressionBrute, "Resultat([ ]*)=", "Resultat=");
            // A final "fin" is removed only when whitespace or a line break precedes it. Any
            // closing "fin" it stood for is then restored by the counting loop below, so the
            // output always ends with exactly the number of fins the count requires.
            var finalIfFiniEnFin = Regex.Replace(sansAccolade, @"[\r\n\s]+fin[\r\n\s]*$", string.Empty, RegexOptions.IgnoreCase);
            // Both guillemet characters are mapped to the ASCII double quote, so strings typed
            // with French quotes compile as ordinary string literals.
            var chevronFermant = Regex.Replace(finalIfFiniEnFin, @"»", "\"");
            chevronFermant = Regex.Replace(chevronFermant, "«", "\"");
            // Only the CRLF pair is replaced. A lone LF stays in the text, which is why the fin
            // pattern below still accepts \r and \n before the keyword.
            chevronFermant = chevronFermant.Replace("\r\n", " ", StringComparison.OrdinalIgnoreCase);
            // The "alors" count is case-insensitive and has no word boundary, so the letters
            // inside a longer word are counted too.
            var countAlors = Regex.Matches(chevronFermant, "alors", RegexOptions.IgnoreCase).Count;
            // A "fin" counts only when at least one space, CR or LF comes before it, so a "fin" at
            // position zero is not counted.
            var countFin = Regex.Matches(chevronFermant, "([ \r\n]+)fin", RegexOptions.IgnoreCase).Count;
            var differenceNombreFinOuf = countAlors - countFin;
            // Example: "si A alors si B alors Resultat=1 fin" has two alors and one fin, so the
            // difference is 1 and a single " fin" is appended. When fins outnumber alors, the
            // difference is negative and the loop does nothing.
            for (int i = 0; i < differenceNombreFinOuf; i++)
            {
                chevronFermant += " fin";
            }
            return chevronFermant;
        }
        /// <summary>
        /// Appends one line per call to a fixed log file. The file is opened and closed on each
        /// call, and the folder must already exist or the call throws.
        /// </summary>
        public static void Tracer(string message)
        {
            // The using block disposes the writer, which flushes and releases the file even if
            // WriteLine throws.
            using (StreamWriter sw = File.AppendText(@"c:\evaluateurAnomalies\logs\MonLog.txt"))
            {
                sw.WriteLine(message);
            }
        }
       
        /// <summary>
        /// Maps a reference type to the value used when no data is present, wrapped in a
        /// BundleResult whose Result is the boxed default.
        /// </summary>
        public static BundleResult<object> ObtenirValeurParDefaut(TypeReferenceEnum type)
        {
            switch (type)
            {
                case TypeReferenceEnum.Chaine:
                case TypeReferenceEnum.Radio:
                case TypeReferenceEnum.Combo:
                case TypeReferenceEnum.Adresse:
                    return new BundleResult<object>() { Result = null };
                // Dates get one fixed calendar day, not DateTime.MinValue and not the marker that
                // EstDateVide tests for, so a defaulted date is not treated as empty by that
                // check.
                case TypeReferenceEnum.Date:
                    return new BundleResult<object>() { Result = new DateTime(2019, 12, 25) };
                case TypeReferenceEnum.Bool:
                case TypeReferenceEnum.Coche:
                    return new BundleResult<object>() { Result = false };
                // Entier and Valeur box an int zero, so callers that unbox must cast to int, not
                // long or double.
                case TypeReferenceEnum.Entier:
                case TypeReferenceEnum.Valeur:
                    return new BundleResult<object>() { Result = 0 };
                // Decimal boxes a double 0.0 literal, not a System.Decimal, so an unbox to decimal
                // would throw InvalidCastException.
                case TypeReferenceEnum.Decimal:
                    return new BundleResult<object>() { Result = 0.0 };
            }
            // Any enum value without a case above, including values added later to
            // TypeReferenceEnum, falls through to a null result.
            return new BundleResult<object>() { Result = null };
        }

        #endregion Fonctions miscellanéesBouillesRegexGenerees

        #region DatesetTimeClean

        /// <summary>
        /// Converts a DateTime, a day/month/year string or any other convertible object to a
        /// DateTime. A null argument yields the fixed default date string parsed below.
        /// </summary>
        public static DateTime ConertirObjetEnDateTime(object objetAConvertir)
        {
            // An existing DateTime is returned as is, so its Kind and time of day are preserved.
            if (objetAConvertir is DateTime)
            { 
                return (DateTime)objetAConvertir;
            }

            // The default is written month-first to match the invariant culture used in the parse.
            // It is only reached through the ?? below, when the argument is null.
            string dateParDefaut = "01/01/1892";
            var dateFinResult = dateParDefaut as object;
            // The first test is implied by the second, so this branch is taken for every non-null
            // string.
            if (objetAConvertir is object && objetAConvertir is string)
            {
                // The string is read as day/month/year separated by slashes. With fewer than two
                // slashes, the indexing into the split array throws IndexOutOfRangeException, and
                // any parts after the third are ignored.
                var combinaisonMois = ((string)objetAConvertir).Split('/');
                // Day and month are swapped so that the invariant culture, which reads month
                // first, sees the intended date: "a/b/c" becomes "b/a/c".
                dateFinResult = combinaisonMois[1] + "/" + combinaisonMois[0] + "/" + combinaisonMois[2];
            }
            else
            {
                // Other objects such as numbers or null pass straight to Convert.ToDateTime, which
                // applies its own rules for that type.
                dateFinResult = objetAConvertir;
            }

            // InvariantCulture fixes the month-first reading regardless of the machine's regional
            // settings. A string that still does not parse throws FormatException.
            var resultConversion = Convert.ToDateTime(dateFinResult ?? dateParDefaut, CultureInfo.InvariantCulture);
            return resultConversion;
        }

        #endregion DatesetTimeClean

        #region genere4Anomalie

        /// <summary>
        /// Liste de tuple (nomDeclarationPourCSharp + NomDeclarationDansClassePI + PositionIndex + FlagPource )
        /// </summary>
        private static Dictionary<int, Tuple<string, string, string, int?>> dicoCorrespondanceCodeDeclarationNomDeclaration = new Dictionary<int, Tuple<string, string, string, int?>>()
        {
                { 0, Tuple.Create("D2042", "D2042_SF_2019", "2042" ,(int?)32)},
                { 2, Tuple.Create("D3916", "D3916_2019", "3916" ,(int?)524288)},
                { 3, Tuple.Create("D2083", "D2083_2019", "2083" ,(int?)1048576)},
                { 4, Tuple.Create("D2041E", "D2041E_2019", "2041E" ,(int?)2097152)},
                { 5, Tuple.Create("DANX-ASCVIE", "DASCVIE_2019", "ASCVIE" ,(int?)4194304)},
                { 6, Tuple.Create("D2074I", "D2074I_2019", "2074I",null as int?)},
                { 7, Tuple.Create("D2042NR", "D2042NR_2019", "2042NR" ,(int?)4096)},
                { 8, Tuple.Create("D2047SUISSE", "D2047SUISSE_2019", "2047SUISSE" ,(int?)8388608)},
                { 9, Tuple.Create("D2074IMP", "D2074IMP_2019", "2074IMP",null as int?)},
                {10, Tuple.Create("D2074", "D2074_2019", "2074",(int?)4)},
                {11, Tuple.Create("D2074DIR", "D2074DIR_2019", "2074DIR",null as int?)},
                {12, Tuple.Create("D2042LE", "D2042LE_2019", "2042LE" ,(int?)32768)},
                {13, Tuple.Create("D2041GR", "D2041GR_2019", "2041GR" ,(int?)2048)},
                {14, Tuple.Create("DFICHEIOM", "DFICHEIOM_2019", "IOM",(int?)8)},
                {15, Tuple.Create("DPF", "PF_2019", "PF",(int?)16777216)},
                {16, Tuple.Create("D2044", "D2044_2019", "2044",(int?)1)},
                {17, Tuple.Create("D2047", "D2047_2019", "2047",(int?)2)},
                {18, Tuple.Create("DIFI", "DIFI_2019", "IFI", (int?)128)},
                {19, Tuple.Create("DAGRI", "DAGRI_2019", "AGRI", (int?)64)},
         };


        /// <summary>
        /// Starts empty and is filled on the first read of DicoPays. The instance also serves as
        /// the lock object, so it must never be replaced.
        /// </summary>
        private static Dictionary<ListePaysEnum, string> dicoPays = new Dictionary<ListePaysEnum, string>();
        /// <summary>
        /// Maps an integer category index to its display label for dependants. Keys run from 0 to 7
        /// with no gaps.
        /// </summary>
        private static Dictionary<int, string> dicoTypePersonneACharge = new Dictionary<int, string> {
            {0,"enfant mineur ou handicapé à charge (F)"},
            {1,"enfant mineur ou handicapé en résidence alternée (H)"},
            {2,"personne invalide vivant sous votre toit (R)"},
            {3,"enfant majeur célibataire sans enfant (J)"},
            {4,"enfant majeur marié ou chargé de famille (N)"},
            {5,"conjoint ou partenaire d'enfant (N)"},
            {6,"petit enfant(N)"},
            {7,"petit enfant en résidence alternée (P)"},
        };

        /// <summary>
        /// Exposes the same dictionary instance as the private field, so a caller that modifies it
        /// changes the table used by both lookup methods below.
        /// </summary>
        public static Dictionary<int, Tuple<string, string, string, int?>> DicoCorrespondanceCodeDeclarationNomDeclaration => dicoCorrespondanceCodeDeclarationNomDeclaration;
        /// <summary>
        /// Tests only year, month and day against one fixed day, so any time of day on that day
        /// still counts as empty.
        /// </summary>
        public static bool EstDateVide(DateTime date)
        {
            var estDateVide = date.Year == 1899 && date.Month == 12 && date.Day == 30;
            return estDateVide;
        }

        /// <summary>
        /// Returns the C# declaration name (Item1) stored under the given index, or an empty string
        /// when the index has no entry. Index 1 is one such case, so it yields an empty string.
        /// </summary>
        public static string ObtenirNomDeclarationDepuisCodeDeclarationPourAnomalies(int index)
        {
           
            // TryGetValue avoids a KeyNotFoundException for indexes outside the table.
            if (dicoCorrespondanceCodeDeclarationNomDeclaration.TryGetValue(index, out Tuple<string, string, string, int?> valeurDico))
            {
                return valeurDico.Item1;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the first entry whose short code (Item3), such as "2042" or "IFI", equals the
        /// argument exactly, with case mattering, and returns its integer flag (Item4).
        /// </summary>
        public static int ObtenirFlagDeclarationDepuisNomDeclarationPourAnomalies(string nomDeclaration)
        {
            // First throws InvalidOperationException when no code matches. The three entries whose
            // flag is null also throw InvalidOperationException on .Value, so callers must pass a
            // code that carries a flag.
            return dicoCorrespondanceCodeDeclarationNomDeclaration.Values.First(d => d.Item3.Equals(nomDeclaration, StringComparison.InvariantCulture)).Item4.Value;
        }
        #region maGestionVieux
        /// <summary>
        /// Compares two-item tuples component by component with a separate comparer for each item.
        /// This lets the inner dictionaries key on (Ecran, Nom) pairs case-insensitively.
        /// </summary>
        public class TupleEqualityComparer<T1, T2> : IEqualityComparer<Tuple<T1, T2>>
        {
            private IEqualityComparer<T1> comparer1;
            private IEqualityComparer<T2> comparer2;
            /// <summary>
            /// A null comparer falls back to the type's default equality, so either argument may be
            /// omitted.
            /// </summary>
            public TupleEqualityComparer(IEqualityComparer<T1> comparer1, IEqualityComparer<T2> comparer2)
            {
                this.comparer1 = comparer1 ?? EqualityComparer<T1>.Default;
                this.comparer2 = comparer2 ?? EqualityComparer<T2>.Default;
            }

            /// <summary>
            /// Both items must match under their own comparer, so ("NULL", "cp") equals ("null",
            /// "CP") when both comparers ignore case.
            /// </summary>
            public bool Equals(Tuple<T1, T2> lhs, Tuple<T1, T2> rhs)
            {
                return comparer1.Equals(lhs.Item1, rhs.Item1) && comparer2.Equals(lhs.Item2, rhs.Item2);
            }

            /// <summary>
            /// The hash must agree with Equals, so each item is hashed by the same comparer that
            /// compares it. Otherwise tuples differing only in case would land in different
            /// buckets.
            /// </summary>
            public int GetHashCode(Tuple<T1, T2> tuple)
            {
                // A null item contributes zero. XOR makes (x, y) and (y, x) hash alike, which only
                // causes a collision and does not affect equality.
                return (tuple.Item1 == null ? 0 : comparer1.GetHashCode(tuple.Item1))
                     ^ (tuple.Item2 == null ? 0 : comparer2.GetHashCode(tuple.Item2));
            }
        }

        #endregion
        /// <summary>
        /// Seeds the outer dictionary, keyed by declaration name, with fixed field definitions for
        /// address blocks, the two declarants and each dependant. Every field is keyed by the tuple
        /// ("null", field name), with Ecran set to "null".
        /// </summary>
        public static void ObtenirDonneesMappees(Dictionary<string, Dictionary<Tuple<string, string>, ParametrageReferenceComplet>> leDico)
        {
            // Address-bearing declarations: four top-level addresses plus one Adresse sub-block
            // for each of PAC1 through PAC9. Each one receives the same address field set.
            List<string> declarationsAvecAdresses = new List<string> { "ADRESSEN", "ADRESSENP1", "ADRESSEACTUELLE", "ADRESSESPECIALE"
                    ,"PAC1.Adresse","PAC2.Adresse","PAC3.Adresse","PAC4.Adresse","PAC5.Adresse","PAC6.Adresse","PAC7.Adresse","PAC8.Adresse","PAC9.Adresse"};

            // Declarations that receive the birth-identity fields added in the second loop.
            List<string> declarationsAvecPIetAV = new List<string> { "DECLARANT1", "DECLARANT2"};
            // Dependant declarations that receive the forced civil-status fields in the third
            // loop.
            List<string> declarationsAveEtatCivilForceDePacs = new List<string> { "PAC1", "PAC2", "PAC3", "PAC4", "PAC5", "PAC6", "PAC7", "PAC8", "PAC9" };

            // Each address declaration gets the full address field list. Only EstRemplie, EstVide
            // and DonneesObligatoiresRemplies carry a FormuleCalcul, and every other field is a
            // plain input with a null formula.
            foreach (var declaration in declarationsAvecAdresses)
            {
                // TryAdd keeps any inner dictionary already present for this key. Because the
                // following calls use Add, a key that already holds one of these field names, for
                // example after a second call on the same dictionary, makes Add throw
                // ArgumentException.
                leDico.TryAdd(declaration, new Dictionary<Tuple<string, string>, ParametrageReferenceComplet>(new TupleEqualityComparer<string, string>(StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase)));
                // The key tuple and the Declaration, Ecran and Nom properties are filled with the
                // same strings, so a lookup by ("null", Nom) returns the definition whose Nom
                // matches.
                leDico[declaration].Add(Tuple.Create("null", "AdresseFrance"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "AdresseFrance", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "AdresseMonde"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "AdresseMonde", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });

                leDico[declaration].Add(Tuple.Create("null", "AdressePAC"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "AdressePAC", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "AdresseNonTrouvee"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "AdresseNonTrouvee", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });

                leDico[declaration].Add(Tuple.Create("null", "Titre"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Titre", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Departement"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Departement", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Commune"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Commune", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "NomVoie"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "NomVoie", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Complement"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Complement", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "LieuDit"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "LieuDit", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Nature"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Nature", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "BP"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "BP", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "BureauDistributeur"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "BureauDistributeur", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Telephone"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Telephone", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                
                leDico[declaration].Add(Tuple.Create("null", "Fax"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Fax", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "EMail"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "EMail", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Pays"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Pays", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "DateDepart"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "DateDepart", Type = TypeReferenceEnum.Date, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "DateRetour"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "DateRetour", Type = TypeReferenceEnum.Date, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "DateDemenagement"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "DateDemenagement", Type = TypeReferenceEnum.Date, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Changement"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Changement", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });

                leDico[declaration].Add(Tuple.Create("null", "CP"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "CP", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Num"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Num", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "NumVoie"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "NumVoie", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "NomProprietaire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "NomProprietaire", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "PrenomProprietaire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "PrenomProprietaire", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "NomColocataire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "NomColocataire", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "PrenomColocataire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "PrenomColocataire", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });

                leDico[declaration].Add(Tuple.Create("null", "NomHebergeur"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "NomHebergeur", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "PrenomHebergeur"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "PrenomHebergeur", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "NomDestinataire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "NomDestinataire", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "PrenomDestinataire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "PrenomDestinataire", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "NumAppt"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "NumAppt", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "EtageAppt"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "EtageAppt", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "EscalierAppt"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "EscalierAppt", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "ResidenceAppt"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "ResidenceAppt", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                
                leDico[declaration].Add(Tuple.Create("null", "NbPiecesAppt"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "NbPiecesAppt", Type = TypeReferenceEnum.Entier, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Proprietaire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Proprietaire", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Locataire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Locataire", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Colocataire"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Colocataire", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });
                leDico[declaration].Add(Tuple.Create("null", "Heberge"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "Heberge", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });
                // This formula refers to the AdresseFrance and AdresseMonde fields by name, so
                // those two entries must stay in the same inner dictionary.
                leDico[declaration].Add(Tuple.Create("null", "EstRemplie"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "EstRemplie", Type = TypeReferenceEnum.Bool, FormuleCalcul = "EstRempli(AdresseFrance) OU EstRempli(AdresseMonde)" });
                // True when an address type is set but none of its detail fields is filled. A
                // Nature holding a single space also counts as not filled.
                leDico[declaration].Add(Tuple.Create("null", "EstVide"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "EstVide", Type = TypeReferenceEnum.Bool, FormuleCalcul = "(EstRempli(AdresseFrance) OU EstRempli(AdresseMonde)) ET ((EstCoche(AdresseFrance) ET non EstRempli(Departement) ET non EstRempli(NumVoie) ET non EstRempli(LieuDit) ET non EstRempli(Complement) ET non EstRempli(Num) ET (non EstRempli(Nature) OU (Nature = \" \")) ET non EstRempli(NomVoie) ET non EstRempli(BP) ET non EstRempli(CP)  ET non EstRempli(Commune) ET non EstRempli(BureauDistributeur) ET non EstRempli(Telephone)  ET non EstRempli(Fax) ET non EstRempli(EMail) ) OU (EstCoche(AdresseMonde) ET non EstRempli(Pays)))" });
                // A French address needs CP, Commune and either a street name or a lieu-dit. A
                // foreign address needs only Pays.
                leDico[declaration].Add(Tuple.Create("null", "DonneesObligatoiresRemplies"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "DonneesObligatoiresRemplies", Type = TypeReferenceEnum.Bool, FormuleCalcul = "(EstCoche(AdresseFrance) ET EstRempli(CP) ET EstRempli(Commune) ET (EstRempli(Nomvoie) OU (EstRempli(LieuDit)))) OU (EstCoche(AdresseMonde) ET EstRempli(Pays))" });
                leDico[declaration].Add(Tuple.Create("null", "BatimentAppt"), new ParametrageReferenceComplet() { Declaration = declaration, Ecran = "null", Nom = "BatimentAppt", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });

            }
            // Only DECLARANT1 and DECLARANT2 get the birth and identity fields.
            foreach (var declarationAvecPIetAV in declarationsAvecPIetAV)
            {
                // The same case-insensitive tuple comparer is used here, so keys differing only in
                // case would collide when added.
                leDico.TryAdd(declarationAvecPIetAV, new Dictionary<Tuple<string, string>, ParametrageReferenceComplet>(new TupleEqualityComparer<string, string>(StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase)));
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "Sexe"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "Sexe", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "NomNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "NomNaissance", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "NomUsageMarital"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "NomUsageMarital", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "Prenom"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "Prenom", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "PaysNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "PaysNaissance", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "DepartementNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "DepartementNaissance", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "CommuneNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "CommuneNaissance", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });

                // The key "DateNaissance" and the key "DateNaissancePI" are distinct entries. A
                // lookup by either key name returns a separate ParametrageReferenceComplet object.
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "DateNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "DateNaissancePI", Type = TypeReferenceEnum.Date, FormuleCalcul = null });
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "DateNaissancePI"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "DateNaissancePI", Type = TypeReferenceEnum.Date, FormuleCalcul = null });
                leDico[declarationAvecPIetAV].Add(Tuple.Create("null", "EtatCivilIdentiquePI"), new ParametrageReferenceComplet() { Declaration = declarationAvecPIetAV, Ecran = "null", Nom = "EtatCivilIdentiquePI", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });

            }
            // PAC1 through PAC9 are dependant entries distinct from the "PACn.Adresse" keys seeded
            // in the first loop.
            foreach (var declarationAvecEtatCivilForce in declarationsAveEtatCivilForceDePacs)
            {
                // As in the other loops, an existing inner dictionary for this key is reused, and
                // Add throws if any of these fields is already present in it.
                leDico.TryAdd(declarationAvecEtatCivilForce, new Dictionary<Tuple<string, string>, ParametrageReferenceComplet>(new TupleEqualityComparer<string, string>(StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase)));

                // Each dependant gets identity, birth, address, profession, housing-attachment and
                // family-name fields.
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "Nom"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "Nom", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "Prenom"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "Prenom", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "NomUsageMarital"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "Prenom", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "NomAutreParent"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "NomAutreParent", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "PrenomAutreParent"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "PrenomAutreParent", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });

                // This single field is typed Adresse, unlike the PACn.Adresse declarations, which
                // hold the detailed address fields.
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "Adresse"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "Adresse", Type = TypeReferenceEnum.Adresse, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "Qualite"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "Qualite", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "DateNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "DateNaissance", Type = TypeReferenceEnum.Date, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "CommuneNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "CommuneNaissance", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "DepartementNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "DepartementNaissance", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "PaysNaissance"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "PaysNaissance", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "TitulaireCICMI"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "TitulaireCICMI", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "Profession"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "Profession", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });


                // The Rattachement fields describe the dependant's attachment: a boolean, location
                // strings and an integer FoyerRattachement.
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "RattachementLogementPrivatif"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "RattachementLogementPrivatif", Type = TypeReferenceEnum.Bool, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "RattachementDepartement"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "RattachementDepartement", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "RattachementCodePostal"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "RattachementCodePostal", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "RattachementCommune"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "RattachementCommune", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "RattachementNomVoie"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "RattachementNomVoie", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "RattachementNatureVoie"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "RattachementNatureVoie", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "FoyerRattachement"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "FoyerRattachement", Type = TypeReferenceEnum.Entier, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "NomPrenomConjoint"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "NomPrenomConjoint", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "NomPrenomEnfant1"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "NomPrenomEnfant1", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "NomPrenomEnfant2"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "NomPrenomEnfant2", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });
                leDico[declarationAvecEtatCivilForce].Add(Tuple.Create("null", "NomPrenomEnfant3"), new ParametrageReferenceComplet() { Declaration = declarationAvecEtatCivilForce, Ecran = "null", Nom = "NomPrenomEnfant3", Type = TypeReferenceEnum.Chaine, FormuleCalcul = null });

            }

        }




        #endregion genere4Anomalie

        #region pays

        /// <summary>
        /// Builds the country-name table on first access and returns the shared instance on every
        /// later access.
        /// </summary>
        private static Dictionary<ListePaysEnum, string> DicoPays
        {
            get
            {
                // Locking on the dictionary itself makes concurrent first reads wait until one of
                // them has finished filling it, so no caller sees a half-filled table.
                lock (dicoPays)
                {
                    // The fill runs only while the table is empty, so later reads skip the loop
                    // entirely.
                    if (dicoPays.Count == 0)
                    {
                        // Walks every integer value from the first country member up to, but
                        // excluding, the ePAYS_DERNIER sentinel. Every value in that range must
                        // therefore be a declared member with a DisplayAttribute.
                        for (var codePays = ListePaysEnum.ePAYS_AFGHANISTAN; codePays < ListePaysEnum.ePAYS_DERNIER; codePays++)
                        {
                            // GetAttribute reads the DisplayAttribute on the enum value, and its
                            // Name becomes the country label stored in the table.
                            var name = codePays.GetAttribute<DisplayAttribute>();
                            dicoPays.TryAdd(codePays, name.Name);
                        }
                    }
                }
                // The reference is returned outside the lock. Reads that start after the first
                // fill see a table that is no longer written to.
                return dicoPays;
            }
        }

        /// <summary>
        /// Returns the display name for a country code, or null when no code is given or the code
        /// has no entry in the table.
        /// </summary>
        public static string ObtenirPays(ListePaysEnum? codePays)
        {
            // A null code returns early, so the table is not built just to answer a missing value.
            if (codePays == null)
            {
                return null;
            }
            else
            {
                // Reading DicoPays here is what triggers the one-time fill.
                if (DicoPays.TryGetValue(codePays.Value, out string pays))
                {
                    return pays;
                }
            }
            return null;
        }

        #endregion pays

        #region autreGenSen

        /// <summary>
        /// Exposes the same instance as the private dependant-label table, so changes made through
        /// it are visible to every caller.
        /// </summary>
        public static Dictionary<int, string> DicoTypePersonneACharge => dicoTypePersonneACharge;

        /// <summary>
        /// Vérifier que la chaine passee en parametre est un siren valide
        /// </summary>
        /// <param name="chaineAVerifier"></param>
        /// <param name="verificationComplete"></param>
        /// <returns></returns>
        public static bool EstUnSiren(string chaineAVerifier, bool verificationComplete)
        {
            // The result stays false unless the string has exactly nine digits and passes the Luhn
            // checksum. The string must not be null, or reading Length throws.
            bool estSiren = false;
            int intResult = 0;
            // Any length other than nine skips the whole check and returns false.
            if (chaineAVerifier.Length == 9)
            {
                // Each character is checked against the ten ASCII digits, so other Unicode digits
                // and signs are rejected before int.Parse is reached.
                if (chaineAVerifier.Any(c => !"0123456789".Contains(c, StringComparison.InvariantCulture)))
                {
                    //si la chaine ne contient pas que des chiffres on peut tout de suite sortir
                    return false;
                }
                else
                {
                    // The all-zero string sums to zero and would pass the checksum, so it is
                    // rejected only in complete mode. EstUnSiret calls with false after rejecting
                    // its own all-zero input.
                    if (verificationComplete && chaineAVerifier == "000000000")
                    {
                        return false;
                    }
                    // This is the Luhn sum. Characters at indexes 0, 2, 4, 6 and 8 are added as
                    // they are, and those at 1, 3, 5 and 7 are doubled, with a doubled value of
                    // ten or more reduced to the sum of its digits.
                    int i;
                    // Additionner la valeur des chiffres de rang 1,3,5,7 et 9
                    for (i = 0; i < 9; i += 2)
                    {
                        intResult = intResult + int.Parse(chaineAVerifier[i].ToString(), CultureInfo.InvariantCulture);
                    }
                    // Example with "123456782": the loop above gives 1+3+5+7+2 = 18, and this loop
                    // doubles 2, 4, 6 and 8 into 4, 8, 12 and 16, adding 4+8+3+7 = 22.
                    for (int j = 1; j < 9; j += 2)
                    {
                        int resultString = int.Parse(chaineAVerifier[j].ToString(), CultureInfo.InvariantCulture) * 2;
                        // A doubled digit is at most 18, so adding 1 plus the last digit equals
                        // the sum of its two digits: 16 adds 1+6 = 7.
                        if (resultString >= 10)
                        {
                            intResult = intResult + 1;
                            intResult = intResult + (resultString % 10);
                        }
                        else
                        {
                            intResult = intResult + resultString;
                        }
                    }
                    // The number is valid when the total is a multiple of ten: for "123456782" the
                    // total is 18+22 = 40, so the result is true.
                    estSiren = (intResult % 10 == 0);
                }
            }
            return estSiren;
        }

        /// <summary>
        /// Vérifier que la chaine passee en parametre est un siret valide
        /// </summary>
        /// <param name="chaineAVerifier"></param>
        /// <returns></returns>
        public static bool EstUnSiret(string chaineAVerifier)
        {
            // A SIRET is accepted only if it has fourteen digits, is not all zeros, its first nine
            // digits form a valid SIREN, and the full fourteen digits pass their own Luhn sum.
            bool estSiret = false;
            int intResult = 0;
            // Any length other than fourteen returns false, and a null string throws on Length.
            if (chaineAVerifier.Length == 14)
            {
                // Any non-digit character makes the method return false on the first pass of the
                // loop, so the checksum never reaches int.Parse with a non-digit.
                for (int i = 1; i <= chaineAVerifier.Length; i++)
                {
                    if (chaineAVerifier.Any(c => !"0123456789".Contains(c, StringComparison.InvariantCulture)))
                    {
                        return false;
                    }
                }

                // The all-zero string is rejected here, which is why the SIREN check below can run
                // in non-complete mode.
                if (chaineAVerifier == "00000000000000")
                {
                    return false;
                }
                // The first nine characters must pass the SIREN checksum on their own before the
                // full fourteen-digit sum is computed.
                if (!EstUnSiren(chaineAVerifier.Substring(0, 9), false))
                {
                    estSiret = false;
                }
                else
                {
                    // Additionner la valeur des chiffres de rang 2,4,6,8,10,12 et 14
                    //Les calculs sont les mêmes que pour le siren
                    for (int i = 1; i <= 13; i += 2)
                    {
                        // Over fourteen digits the parity flips relative to the SIREN: odd indexes
                        // 1 to 13 are added as they are, while even indexes 0 to 12 are doubled in
                        // the next loop.
                        intResult = intResult + int.Parse(chaineAVerifier[i].ToString(), CultureInfo.InvariantCulture);
                    }

                    // Example with "12345678200002": the odd indexes give 2+4+6+8+0+0+2 = 22, and
                    // the doubled even indexes give 2+6+1+5+4+0+0 = 18.
                    for (int j = 0; j <= 13; j += 2)
                    {
                        int resultString = int.Parse(chaineAVerifier[j].ToString(), CultureInfo.InvariantCulture) * 2;
                        // As for the SIREN, a doubled digit of ten or more contributes 1 plus its
                        // last digit, so 14 adds 5.
                        if (resultString >= 10)
                        {
                            intResult = intResult + 1;
                            intResult = intResult + (resultString % 10);
                        }
                        else
                        {
                            intResult = intResult + resultString;
                        }
                    }

                    // For "12345678200002" the total is 22+18 = 40, a multiple of ten, so the
                    // SIRET is valid. Ending it in 1 instead gives 39 and fails.
                    if (intResult % 10 != 0)
                    {
                        estSiret = false;
                    }
                    else
                    {
                        estSiret = true;
                    }
                }
            }
            return estSiret;
        }

        #endregion autreGenSen
    }
}
