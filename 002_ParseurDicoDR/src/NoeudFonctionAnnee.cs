/*
 * Function node with one child node, Expression, of any type.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionAnnee : NoeudFonction
    {
        public Noeud Expression { get; set; }
    }
}
