// Stand-in for GOLD's grammar builder: reads the subset of the GOLD meta-language that dico1.grm
// uses (properties, character sets, regular terminals, case insensitivity, rules). Own code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GoldBuilder
{
    /// <summary>A set of characters as sorted, disjoint, inclusive ranges.</summary>
    internal class Plages
    {
        internal readonly List<(int Debut, int Fin)> Liste = new List<(int, int)>();

        internal static Plages De(IEnumerable<int> caracteres)
        {
            var plages = new Plages();
            foreach (int c in caracteres.Distinct().OrderBy(c => c))
            {
                if (plages.Liste.Count > 0 && plages.Liste[^1].Fin == c - 1)
                    plages.Liste[^1] = (plages.Liste[^1].Debut, c);
                else
                    plages.Liste.Add((c, c));
            }
            return plages;
        }

        internal IEnumerable<int> Caracteres() => Liste.SelectMany(p => Enumerable.Range(p.Debut, p.Fin - p.Debut + 1));

        internal Plages Union(Plages autre) => De(Caracteres().Concat(autre.Caracteres()));

        internal Plages Moins(Plages autre)
        {
            var retires = new HashSet<int>(autre.Caracteres());
            return De(Caracteres().Where(c => !retires.Contains(c)));
        }

        internal bool Contient(int c) => Liste.Any(p => c >= p.Debut && c <= p.Fin);
    }

    /// <summary>Regular expression tree of a terminal.</summary>
    internal abstract class Regex { }
    internal class RegexClasse : Regex { internal Plages Plages; }
    internal class RegexSuite : Regex { internal List<Regex> Elements = new List<Regex>(); }
    internal class RegexChoix : Regex { internal List<Regex> Choix = new List<Regex>(); }
    internal class RegexRepetition : Regex { internal Regex Element; internal char Quantite; }

    internal class Terminal
    {
        internal string Nom;
        internal Regex Definition;
        internal bool Litteral;
        internal bool Bruit;
        internal bool Implicite;
    }

    internal class Regle
    {
        internal string Tete;
        internal List<string> Corps;
    }

    internal class Grammaire
    {
        internal readonly Dictionary<string, string> Proprietes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, Plages> Ensembles = new Dictionary<string, Plages>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<Terminal> Terminaux = new List<Terminal>();
        internal readonly List<Regle> Regles = new List<Regle>();

        /// <summary>
        /// This is true unless the property says False, so a grammar with no Case Sensitive
        /// property is read case-sensitively here; GOLD's builder treats case insensitivity as the
        /// default.
        /// </summary>
        internal bool SensibleCasse => !Proprietes.TryGetValue("Case Sensitive", out var v) || !v.Equals("False", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Only six predefined sets are filled in, while GOLD's builder predefines many more, such
        /// as {HT}, {LF}, {CR}, {Letter Extended} and {All Valid}; a grammar that names one of
        /// those reaches the unknown-set error in Classe.
        /// </summary>
        internal Grammaire()
        {
            Ensembles["Digit"] = Plages.De(Enumerable.Range('0', 10));
            Ensembles["Letter"] = Plages.De(Enumerable.Range('A', 26).Concat(Enumerable.Range('a', 26)));
            Ensembles["AlphaNumeric"] = Ensembles["Digit"].Union(Ensembles["Letter"]);
            Ensembles["Printable"] = Plages.De(Enumerable.Range(32, 95).Append(160));
            Ensembles["Printable Extended"] = Plages.De(Enumerable.Range(161, 95));
            Ensembles["Whitespace"] = Plages.De(Enumerable.Range(9, 5).Append(32).Append(160));
        }

        /// <summary>Reads the grammar text: comments removed, a definition continued by lines that start with '|'.</summary>
        internal static Grammaire Lire(string texte)
        {
            var grammaire = new Grammaire();
            var lignes = new List<string>();
            foreach (var brute in SansCommentaires(texte).Split('\n'))
            {
                var ligne = brute.Trim();
                if (ligne.Length == 0) continue;
                if (ligne.StartsWith("|") && lignes.Count > 0) lignes[^1] += " " + ligne;
                else lignes.Add(ligne);
            }
            // Properties first: case sensitivity applies to every set and terminal.
            foreach (var ligne in lignes.Where(l => l.StartsWith("\"")))
            {
                var jetons = Decouper(ligne);
                grammaire.Proprietes[jetons[0].Trim('"')] = jetons[2].Trim('\'');
            }
            foreach (var ligne in lignes.Where(l => !l.StartsWith("\"")))
            {
                var jetons = Decouper(ligne);
                if (jetons.Count < 2) throw new FormatException("Ligne incomprise : " + ligne);
                if (jetons[1] == "::=")
                {
                    string tete = jetons[0];
                    var corps = new List<string>();
                    foreach (var jeton in jetons.Skip(2).Append("|"))
                    {
                        if (jeton == "|")
                        {
                            grammaire.Regles.Add(new Regle { Tete = tete, Corps = corps });
                            corps = new List<string>();
                        }
                        else corps.Add(jeton);
                    }
                }
                else if (jetons[1] == "=" && jetons[0].StartsWith("{"))
                {
                    grammaire.Ensembles[jetons[0].Trim('{', '}')] = grammaire.LireEnsemble(jetons.Skip(2).ToList());
                }
                else if (jetons[1] == "=")
                {
                    int i = 2;
                    var definition = grammaire.LireChoix(jetons, ref i);
                    bool litteral = jetons.Count == 3 && jetons[2].StartsWith("'");
                    // Only a Whitespace terminal written in the grammar becomes noise, and none is
                    // added when it is missing, whereas GOLD's builder defines Whitespace as
                    // {Whitespace}+ when the grammar leaves it out.
                    grammaire.Terminaux.Add(new Terminal
                    {
                        Nom = jetons[0],
                        Definition = definition,
                        Litteral = litteral,
                        Bruit = jetons[0].Equals("Whitespace", StringComparison.OrdinalIgnoreCase)
                    });
                }
                else throw new FormatException("Ligne incomprise : " + ligne);
            }
            // A symbol of a rule that is neither a nonterminal nor a defined terminal is a literal.
            foreach (var symbole in grammaire.Regles.SelectMany(r => r.Corps).Where(s => !s.StartsWith("<")).Distinct().ToList())
            {
                if (grammaire.Terminal(symbole) == null)
                {
                    string texteLitteral = symbole.StartsWith("'") ? Litteral(symbole) : symbole;
                    grammaire.Terminaux.Add(new Terminal { Nom = texteLitteral, Definition = grammaire.Chaine(texteLitteral), Litteral = true, Implicite = true });
                }
            }
            return grammaire;
        }

        /// <summary>The terminal a rule symbol names: a quoted literal, a defined name, or else a literal.</summary>
        internal Terminal Terminal(string symbole)
        {
            if (symbole.StartsWith("'")) return Terminaux.FirstOrDefault(t => t.Implicite && t.Nom == Litteral(symbole));
            return Terminaux.FirstOrDefault(t => !t.Implicite && t.Nom.Equals(symbole, StringComparison.OrdinalIgnoreCase))
                ?? Terminaux.FirstOrDefault(t => t.Implicite && t.Nom == symbole);
        }

        private Plages LireEnsemble(List<string> jetons)
        {
            Plages resultat = null;
            char operation = '+';
            foreach (var jeton in jetons)
            {
                if (jeton == "+" || jeton == "-") { operation = jeton[0]; continue; }
                Plages terme = Classe(jeton);
                resultat = resultat == null ? terme : operation == '+' ? resultat.Union(terme) : resultat.Moins(terme);
            }
            return resultat;
        }

        private Plages Classe(string jeton)
        {
            // Only named sets and bare characters in brackets are read, unlike GOLD's builder,
            // which also accepts numeric character codes such as {&41} or {#65} and ranges written
            // with '..'; such a code fails the lookup here as an unknown set.
            if (jeton.StartsWith("{"))
            {
                if (!Ensembles.TryGetValue(jeton.Trim('{', '}'), out var ensemble))
                    throw new FormatException("Ensemble inconnu : " + jeton);
                return ensemble;
            }
            // [abc] : the characters between the brackets.
            return Plages.De(jeton.Substring(1, jeton.Length - 2).Select(c => (int)c));
        }

        private Regex LireChoix(List<string> jetons, ref int i)
        {
            var choix = new RegexChoix();
            var suite = new RegexSuite();
            while (i < jetons.Count && jetons[i] != ")")
            {
                string jeton = jetons[i++];
                Regex element;
                if (jeton == "|") { choix.Choix.Add(suite); suite = new RegexSuite(); continue; }
                if (jeton == "(")
                {
                    element = LireChoix(jetons, ref i);
                    i++;
                }
                else if (jeton.StartsWith("{") || jeton.StartsWith("["))
                    element = new RegexClasse { Plages = Casse(Classe(jeton)) };
                else
                    element = Chaine(jeton.StartsWith("'") ? Litteral(jeton) : jeton);
                if (i < jetons.Count && (jetons[i] == "*" || jetons[i] == "+" || jetons[i] == "?"))
                    element = new RegexRepetition { Element = element, Quantite = jetons[i++][0] };
                suite.Elements.Add(element);
            }
            choix.Choix.Add(suite);
            return choix.Choix.Count == 1 ? suite : choix;
        }

        private Regex Chaine(string texte)
        {
            var suite = new RegexSuite();
            foreach (char c in texte)
                suite.Elements.Add(new RegexClasse { Plages = Casse(Plages.De(new[] { (int)c })) });
            return suite;
        }

        /// <summary>Without case sensitivity, a letter stands for both of its cases.</summary>
        private Plages Casse(Plages plages)
        {
            if (SensibleCasse) return plages;
            return Plages.De(plages.Caracteres().SelectMany(c => new[] { c, char.ToUpperInvariant((char)c), char.ToLowerInvariant((char)c) }.Select(x => (int)x)));
        }

        private static string Litteral(string jeton) => jeton.Length == 2 ? "'" : jeton.Substring(1, jeton.Length - 2).Replace("''", "'");

        private static string SansCommentaires(string texte)
        {
            var resultat = new StringBuilder();
            int i = 0;
            while (i < texte.Length)
            {
                char c = texte[i];
                if (c == '\'' || c == '"')
                {
                    int fin = texte.IndexOf(c, i + 1);
                    if (fin < 0) fin = texte.Length - 1;
                    resultat.Append(texte, i, fin - i + 1);
                    i = fin + 1;
                }
                else if (c == '!' && i + 1 < texte.Length && texte[i + 1] == '*')
                {
                    int fin = texte.IndexOf("*!", i + 2, StringComparison.Ordinal);
                    i = fin < 0 ? texte.Length : fin + 2;
                }
                else if (c == '!')
                {
                    while (i < texte.Length && texte[i] != '\n') i++;
                }
                else if (c == '[')
                {
                    int fin = texte.IndexOf(']', i + 2);
                    resultat.Append(texte, i, fin - i + 1);
                    i = fin + 1;
                }
                else
                {
                    resultat.Append(c);
                    i++;
                }
            }
            return resultat.ToString();
        }

        /// <summary>Splits one logical line into tokens: "x", 'x', {x}, [x], &lt;x&gt;, ::=, and single symbols.</summary>
        private static List<string> Decouper(string ligne)
        {
            var jetons = new List<string>();
            int i = 0;
            while (i < ligne.Length)
            {
                char c = ligne[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int fin;
                switch (c)
                {
                    case '"': fin = ligne.IndexOf('"', i + 1); break;
                    case '\'': fin = ligne.IndexOf('\'', i + 1); break;
                    case '{': fin = ligne.IndexOf('}', i + 1); break;
                    case '[': fin = ligne.IndexOf(']', i + 2); break;
                    case '<': fin = ligne.IndexOf('>', i + 1); break;
                    case ':' when ligne.Substring(i).StartsWith("::="): fin = i + 2; break;
                    default:
                        if (char.IsLetterOrDigit(c) || c == '_')
                        {
                            fin = i;
                            while (fin + 1 < ligne.Length && (char.IsLetterOrDigit(ligne[fin + 1]) || ligne[fin + 1] == '_')) fin++;
                        }
                        else fin = i;
                        break;
                }
                jetons.Add(ligne.Substring(i, fin - i + 1));
                i = fin + 1;
            }
            return jetons;
        }
    }
}
