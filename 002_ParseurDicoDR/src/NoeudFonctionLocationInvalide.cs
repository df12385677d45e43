/*
 * Function node wrapping a single child node of any node type.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionLocationInvalide : NoeudFonction
    {
        public Noeud Expression { get; set; }
    }
}
