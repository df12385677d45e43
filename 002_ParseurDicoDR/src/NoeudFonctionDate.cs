/*
 * Function node wrapping one child node, held in Expression.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionDate : NoeudFonction
    {
        public Noeud Expression { get; set; }
    }
}
