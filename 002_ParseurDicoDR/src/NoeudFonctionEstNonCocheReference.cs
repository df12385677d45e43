/*
 * Function node with a single Parametre of any node type.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionEstNonCocheReference : NoeudFonction
    {
        public Noeud Parametre { get; set; }
    }
}
