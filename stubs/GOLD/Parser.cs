// Stand-in for the GOLD Parser Engine 5 (namespace GOLD): the parser the project drives (Parser,
// ParseMessage, Reduction, Token, Position). Own code, written from ParseurDicoDR's callers: a DFA
// lexer (longest match) and an LALR(1) driver over the tables of an EGT 5.0 file.
using System.Collections.Generic;
using System.IO;

namespace GOLD
{
    public enum ParseMessage
    {
        TokenRead = 0,
        Reduction = 1,
        Accept = 2,
        NotLoadedError = 3,
        LexicalError = 4,
        SyntaxError = 5,
        /// <summary>
        /// This stub has no lexical groups and never returns this value; the GOLD engine returns it
        /// when a group, such as a block comment, is still open at the end of the input.
        /// </summary>
        GroupError = 6,
        InternalError = 7
    }

    public class Position
    {
        public int Line { get; internal set; }

        public int Column { get; internal set; }
    }

    public class Token
    {
        internal int State;

        public Symbol Parent { get; internal set; }

        /// <summary>
        /// The lexeme of a terminal, or the Reduction of a nonterminal.
        /// </summary>
        public object Data { get; set; }

        public Position Position { get; internal set; }
    }

    public class Reduction
    {
        private readonly Token[] tokens;

        internal Reduction(Production parent, Token[] tokens)
        {
            Parent = parent;
            this.tokens = tokens;
            Data = new DataIndex(this);
        }

        public Production Parent { get; }

        /// <summary>
        /// Free slot for the caller.
        /// </summary>
        public object Tag { get; set; }

        public Token this[int index] => tokens[index];

        public int Count() => tokens.Length;

        /// <summary>
        /// Data of the child token at index, in the two forms the callers use: Data[i] and get_Data(i).
        /// </summary>
        public DataIndex Data { get; }

        public object get_Data(int index) => tokens[index].Data;

        public class DataIndex
        {
            private readonly Reduction reduction;

            internal DataIndex(Reduction reduction)
            {
                this.reduction = reduction;
            }

            public object this[int index] => reduction.tokens[index].Data;
        }
    }

    public class Parser
    {
        private EgtTables tables;
        private string source;
        private int curseur;
        private int ligne;
        private int colonne;
        private readonly Stack<Token> pile = new Stack<Token>();
        private Token lecture;
        private Position position = new Position();
        private bool reductionCourante;

        /// <summary>
        /// When true, a rule whose right side is a single nonterminal makes no Reduction: the child
        /// token is kept as it is.
        /// </summary>
        public bool TrimReductions { get; set; }

        public void LoadTables(BinaryReader reader)
        {
            tables = EgtTables.Lire(reader);
        }

        public void Open(ref string text)
        {
            source = text ?? string.Empty;
            curseur = 0;
            ligne = 0;
            colonne = 0;
            lecture = null;
            reductionCourante = false;
            position = new Position();
            pile.Clear();
            if (tables != null)
            {
                pile.Push(new Token { State = tables.LalrInitial });
            }
        }

        public Position CurrentPosition() => position;

        /// <summary>
        /// Data of the stack top after a Reduction or Accept, else null.
        /// </summary>
        public object CurrentReduction => reductionCourante && pile.Count > 0 ? pile.Peek().Data : null;

        /// <summary>
        /// Does one step: reads a token, or performs the parse actions up to the next reduction,
        /// acceptance or error.
        /// </summary>
        public ParseMessage Parse()
        {
            if (tables == null || source == null)
            {
                return ParseMessage.NotLoadedError;
            }
            while (true)
            {
                if (lecture == null)
                {
                    reductionCourante = false;
                    lecture = LireToken();
                    position = lecture.Position;
                    return ParseMessage.TokenRead;
                }
                if (lecture.Parent.Type == SymbolType.Error)
                {
                    reductionCourante = false;
                    return ParseMessage.LexicalError;
                }
                if (!tables.Lalr[pile.Peek().State].TryGetValue(lecture.Parent.Index, out var action))
                {
                    reductionCourante = false;
                    return ParseMessage.SyntaxError;
                }
                switch (action.Type)
                {
                    case LalrActionType.Shift:
                        lecture.State = action.Cible;
                        pile.Push(lecture);
                        lecture = null;
                        break;
                    case LalrActionType.Accept:
                        reductionCourante = true;
                        return ParseMessage.Accept;
                    case LalrActionType.Reduce:
                        {
                            var production = tables.Productions[action.Cible];
                            int taille = production.Handle.Length;
                            Token tete;
                            bool silencieuse = TrimReductions && taille == 1 && production.Handle[0].Type == SymbolType.Nonterminal;
                            if (silencieuse)
                            {
                                tete = pile.Pop();
                                tete.Parent = production.Head;
                            }
                            else
                            {
                                var enfants = new Token[taille];
                                for (int i = taille - 1; i >= 0; i--)
                                {
                                    enfants[i] = pile.Pop();
                                }
                                tete = new Token { Parent = production.Head, Position = taille > 0 ? enfants[0].Position : position };
                                tete.Data = new Reduction(production, enfants);
                            }
                            if (!tables.Lalr[pile.Peek().State].TryGetValue(production.Head.Index, out var aller))
                            {
                                return ParseMessage.InternalError;
                            }
                            tete.State = aller.Cible;
                            pile.Push(tete);
                            if (!silencieuse)
                            {
                                reductionCourante = true;
                                return ParseMessage.Reduction;
                            }
                            break;
                        }
                    default:
                        return ParseMessage.InternalError;
                }
            }
        }

        /// <summary>
        /// Longest match through the DFA, skipping noise; an unknown character gives an Error token.
        /// </summary>
        private Token LireToken()
        {
            while (true)
            {
                var debut = new Position { Line = ligne, Column = colonne };
                if (curseur >= source.Length)
                {
                    return new Token { Parent = SymboleDeType(SymbolType.End), Data = string.Empty, Position = debut };
                }
                int etat = tables.DfaInitial;
                int accepte = -1;
                int longueur = 0;
                for (int i = curseur; i < source.Length; i++)
                {
                    int suivant = -1;
                    foreach (var edge in tables.Dfa[etat].Edges)
                    {
                        if (tables.CharSets[edge.CharSet].Contient(source[i]))
                        {
                            suivant = edge.Cible;
                            break;
                        }
                    }
                    if (suivant < 0) break;
                    etat = suivant;
                    if (tables.Dfa[etat].Accept >= 0)
                    {
                        accepte = tables.Dfa[etat].Accept;
                        longueur = i - curseur + 1;
                    }
                }
                Symbol symbole = accepte >= 0 ? tables.Symbols[accepte] : SymboleDeType(SymbolType.Error);
                if (accepte < 0) longueur = 1;
                string texte = source.Substring(curseur, longueur);
                Avancer(texte);
                if (symbole.Type != SymbolType.Noise)
                {
                    return new Token { Parent = symbole, Data = texte, Position = debut };
                }
            }
        }

        private void Avancer(string texte)
        {
            curseur += texte.Length;
            foreach (char c in texte)
            {
                if (c == '\n') { ligne++; colonne = 0; }
                else colonne++;
            }
        }

        private Symbol SymboleDeType(SymbolType type)
        {
            foreach (var symbole in tables.Symbols)
            {
                if (symbole.Type == type) return symbole;
            }
            return new Symbol { Index = -1, Name = type.ToString(), Type = type };
        }
    }
}
