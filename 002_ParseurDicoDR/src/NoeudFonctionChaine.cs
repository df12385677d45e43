/*
 * Function node whose one argument is an arbitrary child node, Expression.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionChaine : NoeudFonction
    {
        public Noeud Expression { get; set; }
    }
}
