// Stand-in for GOLD's grammar builder: GoldBuilder <grammar.grm> <table.egt> writes the EGT 5.0 table
// (properties, symbols, character sets, rules in source order, DFA, LALR states) of a grammar. Own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GoldBuilder
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: GoldBuilder <grammar.grm> <table.egt>");
                return 1;
            }
            try
            {
                var grammaire = Grammaire.Lire(File.ReadAllText(args[0], Encoding.UTF8));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(args[1])));
                using (var sortie = new BinaryWriter(File.Create(args[1])))
                {
                    foreach (var conflit in Ecrire(grammaire, sortie)) Console.WriteLine("GoldBuilder: " + conflit);
                }
                return 0;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException)
            {
                Console.Error.WriteLine("GoldBuilder: error: " + ex.Message);
                return 2;
            }
        }

        private static List<string> Ecrire(Grammaire grammaire, BinaryWriter sortie)
        {
            // Symbols: end, error, terminals, then the nonterminals in the order of their first rule.
            var noms = new List<(string Nom, int Type)> { ("EOF", 3), ("Error", 7) };
            noms.AddRange(grammaire.Terminaux.Select(t => (t.Nom, t.Bruit ? 2 : 1)));
            int premierNonTerminal = noms.Count;
            var nonTerminaux = grammaire.Regles.Select(r => r.Tete).Distinct().ToList();
            noms.AddRange(nonTerminaux.Select(n => (n.Trim('<', '>'), 0)));
            int Symbole(string s)
            {
                if (s.StartsWith("<"))
                {
                    int i = nonTerminaux.IndexOf(s);
                    if (i < 0) throw new FormatException("Non-terminal sans règle : " + s);
                    return premierNonTerminal + i;
                }
                return 2 + grammaire.Terminaux.IndexOf(grammaire.Terminal(s));
            }

            string debut = grammaire.Proprietes.TryGetValue("Start Symbol", out var d) ? d : grammaire.Regles[0].Tete;
            int augmente = noms.Count;
            var productions = new List<(int, int[])> { (augmente, new[] { Symbole(debut) }) };
            productions.AddRange(grammaire.Regles.Select(r => (Symbole(r.Tete), r.Corps.Select(Symbole).ToArray())));
            var lalr = new Lalr(productions, noms.Count + 1, s => s < premierNonTerminal, 0);
            lalr.Construire();

            var dfa = Lexique.Construire(grammaire.Terminaux, t => 2 + grammaire.Terminaux.IndexOf(t));
            var ensembles = new List<Plages>();
            var indexEnsembles = new Dictionary<string, int>();
            int Ensemble(Plages plages)
            {
                string cle = string.Join(",", plages.Liste);
                if (!indexEnsembles.TryGetValue(cle, out int i))
                {
                    indexEnsembles[cle] = i = ensembles.Count;
                    ensembles.Add(plages);
                }
                return i;
            }
            var aretes = dfa.Select(e => e.Transitions.Select(t => (Ensemble(t.Classe), t.Cible)).ToList()).ToList();

            EcrireChaine(sortie, "GOLD Parser Tables/v5.0");
            int n = 0;
            foreach (var propriete in grammaire.Proprietes)
                Enregistrement(sortie, 'p', I(n++), S(propriete.Key), S(propriete.Value));
            // The group count is always written as zero and no group ('g') records follow, so
            // lexical groups such as block comments never reach this table, whereas GOLD's builder
            // writes one group record for each group a grammar defines.
            Enregistrement(sortie, 't', I(noms.Count), I(ensembles.Count), I(grammaire.Regles.Count), I(dfa.Count), I(lalr.Etats.Count), I(0));
            for (int i = 0; i < ensembles.Count; i++)
                Enregistrement(sortie, 'c', new object[] { I(i), I(0), I(ensembles[i].Liste.Count), null }
                    .Concat(ensembles[i].Liste.SelectMany(p => new object[] { I(p.Debut), I(p.Fin) })).ToArray());
            for (int i = 0; i < noms.Count; i++)
                Enregistrement(sortie, 'S', I(i), S(noms[i].Nom), I(noms[i].Type));
            for (int i = 0; i < grammaire.Regles.Count; i++)
                Enregistrement(sortie, 'R', new object[] { I(i), I(productions[i + 1].Item1), null }
                    .Concat(productions[i + 1].Item2.Select(s => (object)I(s))).ToArray());
            Enregistrement(sortie, 'I', I(0), I(0));
            for (int i = 0; i < dfa.Count; i++)
                Enregistrement(sortie, 'D', new object[] { I(i), dfa[i].Accepte >= 0, I(Math.Max(dfa[i].Accepte, 0)), null }
                    .Concat(aretes[i].SelectMany(a => new object[] { I(a.Item1), I(a.Cible), null })).ToArray());
            for (int i = 0; i < lalr.Etats.Count; i++)
                Enregistrement(sortie, 'L', new object[] { I(i), null }
                    .Concat(lalr.Etats[i].OrderBy(a => a.Key).SelectMany(a => new object[] { I(a.Key), I((int)a.Value.Type), I(a.Value.Cible), null })).ToArray());
            return lalr.Conflits;
        }

        private static ushort I(int valeur) => checked((ushort)valeur);

        private static string S(string valeur) => valeur;

        private static void Enregistrement(BinaryWriter sortie, char type, params object[] entrees)
        {
            sortie.Write((byte)'M');
            sortie.Write(I(entrees.Length + 1));
            sortie.Write((byte)'b');
            sortie.Write((byte)type);
            foreach (var entree in entrees)
            {
                switch (entree)
                {
                    case null: sortie.Write((byte)'E'); break;
                    case bool b: sortie.Write((byte)'B'); sortie.Write((byte)(b ? 1 : 0)); break;
                    case ushort u: sortie.Write((byte)'I'); sortie.Write(u); break;
                    case string s: sortie.Write((byte)'S'); EcrireChaine(sortie, s); break;
                }
            }
        }

        private static void EcrireChaine(BinaryWriter sortie, string texte)
        {
            foreach (char c in texte) sortie.Write((ushort)c);
            sortie.Write((ushort)0);
        }
    }
}
