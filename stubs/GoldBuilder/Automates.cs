// Stand-in for GOLD's grammar builder: builds the lexer DFA (subset construction over a Thompson NFA)
// and the LALR(1) states (LR(0) items, lookaheads by spontaneous generation and propagation).
// A shift/reduce conflict is resolved by shifting; a reduce/reduce conflict stops the build. Own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GoldBuilder
{
    internal class EtatDfa
    {
        internal int Accepte = -1;
        internal List<(Plages Classe, int Cible)> Transitions = new List<(Plages, int)>();
    }

    internal static class Lexique
    {
        private class Noeud
        {
            internal List<(Plages Classe, Noeud Cible)> Transitions = new List<(Plages, Noeud)>();
            internal List<Noeud> Vides = new List<Noeud>();
            internal int Accepte = -1;
            internal int Id;
        }

        /// <summary>
        /// One DFA for all terminals; when a state accepts several, a literal wins over a pattern.
        /// </summary>
        internal static List<EtatDfa> Construire(IList<Terminal> terminaux, Func<Terminal, int> indexSymbole)
        {
            var noeuds = new List<Noeud>();
            Noeud Nouveau() { var n = new Noeud { Id = noeuds.Count }; noeuds.Add(n); return n; }
            var depart = Nouveau();
            foreach (var terminal in terminaux)
            {
                var (debut, fin) = Thompson(terminal.Definition, Nouveau);
                fin.Accepte = terminaux.IndexOf(terminal);
                depart.Vides.Add(debut);
            }

            var etats = new List<EtatDfa>();
            var index = new Dictionary<string, int>();
            var aTraiter = new Queue<SortedSet<int>>();
            int Etat(SortedSet<int> ensemble)
            {
                string cle = string.Join(",", ensemble);
                if (index.TryGetValue(cle, out int i)) return i;
                index[cle] = etats.Count;
                var candidats = ensemble.Select(id => noeuds[id].Accepte).Where(a => a >= 0).Select(a => terminaux[a]).ToList();
                var etat = new EtatDfa();
                if (candidats.Count > 0)
                {
                    var prioritaires = candidats.Where(t => t.Litteral).ToList();
                    if (prioritaires.Count == 0) prioritaires = candidats;
                    if (prioritaires.Select(t => t.Nom).Distinct().Count() > 1)
                        throw new InvalidOperationException("Conflit lexical entre " + string.Join(", ", prioritaires.Select(t => t.Nom)));
                    etat.Accepte = indexSymbole(prioritaires[0]);
                }
                etats.Add(etat);
                aTraiter.Enqueue(ensemble);
                return etats.Count - 1;
            }

            Etat(Fermeture(new[] { depart.Id }, noeuds));
            while (aTraiter.Count > 0)
            {
                var ensemble = aTraiter.Dequeue();
                int source = index[string.Join(",", ensemble)];
                var sorties = ensemble.SelectMany(id => noeuds[id].Transitions).ToList();
                // Partition the characters of the outgoing edges into classes with the same targets.
                var bornes = new SortedSet<int>();
                foreach (var (classe, _) in sorties)
                    foreach (var (d, f) in classe.Liste) { bornes.Add(d); bornes.Add(f + 1); }
                var parCible = new Dictionary<int, List<int>>();
                var liste = bornes.ToList();
                for (int k = 0; k + 1 < liste.Count; k++)
                {
                    int c = liste[k];
                    var cibles = new SortedSet<int>(sorties.Where(s => s.Classe.Contient(c)).Select(s => s.Cible.Id));
                    if (cibles.Count == 0) continue;
                    int cible = Etat(Fermeture(cibles, noeuds));
                    if (!parCible.TryGetValue(cible, out var caracteres)) parCible[cible] = caracteres = new List<int>();
                    caracteres.AddRange(Enumerable.Range(c, liste[k + 1] - c));
                }
                foreach (var paire in parCible)
                    etats[source].Transitions.Add((Plages.De(paire.Value), paire.Key));
            }
            return etats;
        }

        private static SortedSet<int> Fermeture(IEnumerable<int> depart, List<Noeud> noeuds)
        {
            var ensemble = new SortedSet<int>(depart);
            var pile = new Stack<int>(ensemble);
            while (pile.Count > 0)
                foreach (var vide in noeuds[pile.Pop()].Vides)
                    if (ensemble.Add(vide.Id)) pile.Push(vide.Id);
            return ensemble;
        }

        private static (Noeud, Noeud) Thompson(Regex regex, Func<Noeud> nouveau)
        {
            var debut = nouveau();
            var fin = nouveau();
            switch (regex)
            {
                case RegexClasse classe:
                    debut.Transitions.Add((classe.Plages, fin));
                    break;
                case RegexSuite suite:
                    var courant = debut;
                    foreach (var element in suite.Elements)
                    {
                        var (d, f) = Thompson(element, nouveau);
                        courant.Vides.Add(d);
                        courant = f;
                    }
                    courant.Vides.Add(fin);
                    break;
                case RegexChoix choix:
                    foreach (var element in choix.Choix)
                    {
                        var (d, f) = Thompson(element, nouveau);
                        debut.Vides.Add(d);
                        f.Vides.Add(fin);
                    }
                    break;
                case RegexRepetition repetition:
                    {
                        var (d, f) = Thompson(repetition.Element, nouveau);
                        debut.Vides.Add(d);
                        f.Vides.Add(fin);
                        if (repetition.Quantite != '+') debut.Vides.Add(fin);
                        if (repetition.Quantite != '?') f.Vides.Add(d);
                        break;
                    }
            }
            return (debut, fin);
        }
    }

    internal enum TypeAction { Shift = 1, Reduce = 2, Goto = 3, Accept = 4 }

    /// <summary>
    /// LALR(1) over symbols numbered 0..n-1; productions[0] is the augmented start S' -> S, not written.
    /// </summary>
    internal class Lalr
    {
        private readonly List<(int Tete, int[] Corps)> productions;
        private readonly Func<int, bool> estTerminal;
        private readonly int nombreSymboles;
        private readonly int fin;
        private readonly bool[] vide;
        private readonly HashSet<int>[] premiers;
        internal readonly List<Dictionary<int, (TypeAction Type, int Cible)>> Etats = new List<Dictionary<int, (TypeAction, int)>>();
        internal readonly List<string> Conflits = new List<string>();

        internal Lalr(List<(int, int[])> productions, int nombreSymboles, Func<int, bool> estTerminal, int fin)
        {
            this.productions = productions;
            this.nombreSymboles = nombreSymboles;
            this.estTerminal = estTerminal;
            this.fin = fin;
            vide = new bool[nombreSymboles];
            premiers = Enumerable.Range(0, nombreSymboles).Select(s => estTerminal(s) ? new HashSet<int> { s } : new HashSet<int>()).ToArray();
            for (bool change = true; change;)
            {
                change = false;
                foreach (var (tete, corps) in productions)
                {
                    foreach (int s in corps)
                    {
                        foreach (int p in premiers[s]) change |= premiers[tete].Add(p);
                        if (!vide[s]) break;
                    }
                    if (!vide[tete] && corps.All(s => vide[s])) { vide[tete] = true; change = true; }
                }
            }
        }

        private List<(int Prod, int Point)> Fermeture0(IEnumerable<(int, int)> noyau)
        {
            var items = new List<(int Prod, int Point)>(noyau);
            var vus = new HashSet<(int, int)>(items);
            for (int i = 0; i < items.Count; i++)
            {
                var (p, point) = items[i];
                var corps = productions[p].Corps;
                if (point < corps.Length && !estTerminal(corps[point]))
                    for (int q = 0; q < productions.Count; q++)
                        if (productions[q].Tete == corps[point] && vus.Add((q, 0))) items.Add((q, 0));
            }
            return items;
        }

        /// <summary>LR(1) closure with lookahead sets; -1 is the propagation marker.</summary>
        private Dictionary<(int Prod, int Point), HashSet<int>> Fermeture1(Dictionary<(int, int), HashSet<int>> noyau)
        {
            var items = noyau.ToDictionary(k => k.Key, k => new HashSet<int>(k.Value));
            var pile = new Stack<(int, int)>(items.Keys);
            while (pile.Count > 0)
            {
                var (p, point) = pile.Pop();
                var corps = productions[p].Corps;
                if (point >= corps.Length || estTerminal(corps[point])) continue;
                var suivants = new HashSet<int>();
                bool toutVide = true;
                for (int k = point + 1; k < corps.Length && toutVide; k++)
                {
                    suivants.UnionWith(premiers[corps[k]]);
                    toutVide = vide[corps[k]];
                }
                if (toutVide) suivants.UnionWith(items[(p, point)]);
                for (int q = 0; q < productions.Count; q++)
                {
                    if (productions[q].Tete != corps[point]) continue;
                    bool nouveau = !items.TryGetValue((q, 0), out var la);
                    if (nouveau) items[(q, 0)] = la = new HashSet<int>();
                    int avant = la.Count;
                    la.UnionWith(suivants);
                    if (nouveau || la.Count != avant) pile.Push((q, 0));
                }
            }
            return items;
        }

        internal void Construire()
        {
            // LR(0) states, identified by their kernels.
            var noyaux = new List<List<(int Prod, int Point)>>();
            var index = new Dictionary<string, int>();
            var transitions = new List<Dictionary<int, int>>();
            int Etat(List<(int, int)> noyau)
            {
                noyau.Sort();
                string cle = string.Join(";", noyau);
                if (index.TryGetValue(cle, out int i)) return i;
                index[cle] = noyaux.Count;
                noyaux.Add(noyau);
                transitions.Add(new Dictionary<int, int>());
                return noyaux.Count - 1;
            }
            Etat(new List<(int, int)> { (0, 0) });
            for (int e = 0; e < noyaux.Count; e++)
            {
                var parSymbole = new SortedDictionary<int, List<(int, int)>>();
                foreach (var (p, point) in Fermeture0(noyaux[e]))
                {
                    var corps = productions[p].Corps;
                    if (point >= corps.Length) continue;
                    if (!parSymbole.TryGetValue(corps[point], out var liste)) parSymbole[corps[point]] = liste = new List<(int, int)>();
                    liste.Add((p, point + 1));
                }
                foreach (var paire in parSymbole) transitions[e][paire.Key] = Etat(paire.Value);
            }

            // Lookaheads of the kernel items: spontaneous ones, then propagation to a fixed point.
            var anticipations = noyaux.Select(n => n.ToDictionary(i => i, i => new HashSet<int>())).ToList();
            anticipations[0][(0, 0)].Add(fin);
            var propagation = new List<(int, (int, int), int, (int, int))>();
            for (int e = 0; e < noyaux.Count; e++)
            {
                foreach (var item in noyaux[e])
                {
                    var fermeture = Fermeture1(new Dictionary<(int, int), HashSet<int>> { [item] = new HashSet<int> { -1 } });
                    foreach (var paire in fermeture)
                    {
                        var (p, point) = paire.Key;
                        var corps = productions[p].Corps;
                        if (point >= corps.Length) continue;
                        int cible = transitions[e][corps[point]];
                        foreach (int a in paire.Value)
                        {
                            if (a == -1) propagation.Add((e, item, cible, (p, point + 1)));
                            else anticipations[cible][(p, point + 1)].Add(a);
                        }
                    }
                }
            }
            for (bool change = true; change;)
            {
                change = false;
                foreach (var (e, item, cible, suivant) in propagation)
                    foreach (int a in anticipations[e][item].ToList())
                        change |= anticipations[cible][suivant].Add(a);
            }

            // Actions.
            for (int e = 0; e < noyaux.Count; e++)
            {
                var actions = new Dictionary<int, (TypeAction, int)>();
                foreach (var paire in transitions[e])
                    actions[paire.Key] = (estTerminal(paire.Key) ? TypeAction.Shift : TypeAction.Goto, paire.Value);
                var fermeture = Fermeture1(anticipations[e]);
                foreach (var paire in fermeture.OrderBy(p => p.Key.Prod))
                {
                    var (p, point) = paire.Key;
                    if (point < productions[p].Corps.Length) continue;
                    foreach (int a in paire.Value)
                    {
                        var action = p == 0 ? (TypeAction.Accept, 0) : (TypeAction.Reduce, p - 1);
                        if (!actions.TryGetValue(a, out var existante)) { actions[a] = action; continue; }
                        if (existante.Item1 == TypeAction.Shift)
                        {
                            Conflits.Add($"shift/reduce dans l'état {e} sur le symbole {a} : shift gardé (règle {p - 1})");
                            continue;
                        }
                        throw new InvalidOperationException($"reduce/reduce dans l'état {e} sur le symbole {a} : règles {existante.Item2} et {p - 1}");
                    }
                }
                Etats.Add(actions);
            }
        }
    }
}
