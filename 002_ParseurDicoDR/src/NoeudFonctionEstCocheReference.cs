/*
 * Function node with one Parametre that may be any node.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionEstCocheReference : NoeudFonction
    {
        public Noeud Parametre { get; set; }
    }
}
