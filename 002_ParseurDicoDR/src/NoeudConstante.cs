/*
 * Leaf node holding a constant value of any type, as object.
 */
namespace ParseurDicoDR
{
    public class NoeudConstante : Noeud
    {
        public object Valeur { get; set; }
    }
}
