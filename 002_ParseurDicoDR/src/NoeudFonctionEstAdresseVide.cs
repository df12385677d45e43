/*
 * Function node whose Parametre is restricted to a NoeudReference rather than any node.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionEstAdresseVide : NoeudFonction
    {
        public NoeudReference Parametre { get; set; }
    }
}
