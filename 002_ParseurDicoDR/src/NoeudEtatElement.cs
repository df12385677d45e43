/*
 * Node carrying a single string, Etat, and no child nodes.
 */
namespace ParseurDicoDR
{
    public class NoeudEtatElement : Noeud
    {
        public string Etat { get; set; }
    }
}
