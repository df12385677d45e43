/*
 * Tree node holding a condition node and one node for each branch.
 */
namespace ParseurDicoDR
{
    public class NoeudSiAlorsResultatSinonResultat : Noeud
    {
        public Noeud Condition { get; set; }
        public Noeud InstructionAlors { get; set; }
        public Noeud InstructionSinon { get; set; }
    }
}
