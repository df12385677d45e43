/*
 * Conditional node with three children: Condition, ExpressionAlors and ExpressionSinon.
 */
namespace ParseurDicoDR
{
    public class NoeudSiAlorsExpressionSinonExpression : Noeud
    {
        public Noeud Condition { get; set; }
        public Noeud ExpressionAlors { get; set; }
        public Noeud ExpressionSinon { get; set; }
    }
}
