/*
 * Conditional node with Condition, InstructionAlors and ExpressionSinon child nodes.
 */
namespace ParseurDicoDR
{
    public class NoeudSiAlorsResultatSinonExpression : Noeud
    {
        public Noeud Condition { get; set; }
        public Noeud InstructionAlors { get; set; }
        public Noeud ExpressionSinon { get; set; }
    }
}
