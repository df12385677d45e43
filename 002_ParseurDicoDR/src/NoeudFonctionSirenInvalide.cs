/*
 * Function node holding one child node as Expression.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionSirenInvalide : NoeudFonction
    {
        public Noeud Expression { get; set; }
    }
}
