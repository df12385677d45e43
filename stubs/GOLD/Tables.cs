// Stand-in for the GOLD Parser Engine 5 (namespace GOLD): the table types and the reader of an
// EGT 5.0 file (Enhanced Grammar Table). Own code, written from the project's callers and the
// publicly documented EGT record layout; only what ParseurDicoDR needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GOLD
{
    /// <summary>
    /// Value 6 has no member in this stub, while GOLD's own SymbolType enum defines one.
    /// </summary>
    public enum SymbolType
    {
        Nonterminal = 0,
        Content = 1,
        Noise = 2,
        End = 3,
        GroupStart = 4,
        GroupEnd = 5,
        Error = 7
    }

    public class Symbol
    {
        internal short Index;

        public string Name { get; internal set; }

        public SymbolType Type { get; internal set; }

        public short TableIndex() => Index;

        public override string ToString() => Type == SymbolType.Nonterminal ? "<" + Name + ">" : Name;
    }

    public class Production
    {
        internal short Index;

        public Symbol Head { get; internal set; }

        /// <summary>
        /// This is a plain array of symbols here, whereas GOLD's Production gives its handle as a
        /// SymbolList.
        /// </summary>
        public Symbol[] Handle { get; internal set; }

        public short TableIndex() => Index;
    }

    internal class CharSet
    {
        internal readonly List<(int Debut, int Fin)> Plages = new List<(int, int)>();

        internal bool Contient(int c)
        {
            foreach (var plage in Plages)
            {
                if (c >= plage.Debut && c <= plage.Fin) return true;
            }
            return false;
        }
    }

    internal class DfaState
    {
        internal int Accept = -1;
        internal readonly List<(int CharSet, int Cible)> Edges = new List<(int, int)>();
    }

    internal enum LalrActionType
    {
        Shift = 1,
        Reduce = 2,
        Goto = 3,
        Accept = 4
    }

    internal class EgtTables
    {
        internal const string Entete = "GOLD Parser Tables/v5.0";

        internal readonly Dictionary<string, string> Properties = new Dictionary<string, string>();
        internal Symbol[] Symbols;
        internal CharSet[] CharSets;
        internal Production[] Productions;
        internal DfaState[] Dfa;
        internal Dictionary<int, (LalrActionType Type, int Cible)>[] Lalr;
        internal int DfaInitial;
        internal int LalrInitial;

        /// <summary>
        /// Reads the records of an EGT 5.0 file: each record is 'M', an entry count, then typed entries.
        /// </summary>
        internal static EgtTables Lire(BinaryReader reader)
        {
            var tables = new EgtTables();
            // Only the EGT 5.0 header is accepted, and any other header throws a ParserException;
            // GOLD's Engine 5 also loads tables in the older CGT 1.0 format.
            if (LireChaine(reader) != Entete)
            {
                throw new ParserException("Not an EGT 5.0 table");
            }
            var productions = new List<(int Index, int Head, List<int> Handle)>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                if (reader.ReadByte() != (byte)'M')
                {
                    throw new ParserException("Bad record in the EGT table");
                }
                int nombre = reader.ReadUInt16();
                var entrees = new object[nombre];
                for (int i = 0; i < nombre; i++)
                {
                    entrees[i] = LireEntree(reader);
                }
                int n = 1;
                int Entier() => (ushort)entrees[n++];
                switch ((char)(byte)entrees[0])
                {
                    case 'p':
                        n++;
                        tables.Properties[(string)entrees[2]] = (string)entrees[3];
                        break;
                    case 't':
                        tables.Symbols = new Symbol[Entier()];
                        tables.CharSets = new CharSet[Entier()];
                        tables.Productions = new Production[Entier()];
                        tables.Dfa = new DfaState[Entier()];
                        tables.Lalr = new Dictionary<int, (LalrActionType, int)>[Entier()];
                        break;
                    case 'c':
                        {
                            var charSet = new CharSet();
                            int index = Entier();
                            n++; // plan Unicode
                            int plages = Entier();
                            n++; // réservé
                            for (int i = 0; i < plages; i++)
                            {
                                charSet.Plages.Add((Entier(), Entier()));
                            }
                            tables.CharSets[index] = charSet;
                            break;
                        }
                    case 'S':
                        {
                            int index = Entier();
                            string nom = (string)entrees[n++];
                            tables.Symbols[index] = new Symbol { Index = (short)index, Name = nom, Type = (SymbolType)Entier() };
                            break;
                        }
                    case 'R':
                        {
                            int index = Entier();
                            int head = Entier();
                            n++;
                            var handle = new List<int>();
                            while (n < nombre) handle.Add(Entier());
                            productions.Add((index, head, handle));
                            break;
                        }
                    case 'I':
                        tables.DfaInitial = Entier();
                        tables.LalrInitial = Entier();
                        break;
                    case 'D':
                        {
                            var etat = new DfaState();
                            int index = Entier();
                            bool accepte = (bool)entrees[n++];
                            int symbole = Entier();
                            n++;
                            etat.Accept = accepte ? symbole : -1;
                            while (n < nombre)
                            {
                                etat.Edges.Add((Entier(), Entier()));
                                n++;
                            }
                            tables.Dfa[index] = etat;
                            break;
                        }
                    case 'L':
                        {
                            var actions = new Dictionary<int, (LalrActionType, int)>();
                            int index = Entier();
                            n++;
                            while (n < nombre)
                            {
                                int symbole = Entier();
                                var type = (LalrActionType)Entier();
                                actions[symbole] = (type, Entier());
                                n++;
                            }
                            tables.Lalr[index] = actions;
                            break;
                        }
                    default:
                        // Groups and unknown records are not used by this grammar.
                        break;
                }
            }
            foreach (var p in productions)
            {
                tables.Productions[p.Index] = new Production
                {
                    Index = (short)p.Index,
                    Head = tables.Symbols[p.Head],
                    Handle = p.Handle.ConvertAll(s => tables.Symbols[s]).ToArray()
                };
            }
            return tables;
        }

        private static object LireEntree(BinaryReader reader)
        {
            char type = (char)reader.ReadByte();
            switch (type)
            {
                case 'E': return null;
                case 'b': return reader.ReadByte();
                case 'B': return reader.ReadByte() != 0;
                case 'I': return reader.ReadUInt16();
                case 'S': return LireChaine(reader);
                default: throw new ParserException("Bad entry type in the EGT table: " + type);
            }
        }

        private static string LireChaine(BinaryReader reader)
        {
            var texte = new StringBuilder();
            for (ushort c = reader.ReadUInt16(); c != 0; c = reader.ReadUInt16())
            {
                texte.Append((char)c);
            }
            return texte.ToString();
        }
    }

    public class ParserException : Exception
    {
        public ParserException(string message) : base(message) { }
    }
}
