/*
 * Conditional node with a Condition child and one Instruction child.
 */
namespace ParseurDicoDR
{
    public class NoeudSiAlorsResultat : Noeud
    {
        public Noeud Condition { get; set; }
        public Noeud Instruction { get; set; }
    }
}
