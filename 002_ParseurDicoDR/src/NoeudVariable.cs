/*
 * Tree node whose Valeur is a variable name, such as "$PersACharg".
 */
namespace ParseurDicoDR
{
    public class NoeudVariable : Noeud
    {
        public string Valeur { get; set; }
    }
}
