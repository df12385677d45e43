/*
 * Function node with one child node stored in Expression.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionMois : NoeudFonction
    {
        public Noeud Expression { get; set; }
    }
}
