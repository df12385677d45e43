/*
 * Function node applied to one child node held in Expression.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionVal : NoeudFonction
    {
        public Noeud Expression { get; set; }
    }
}
