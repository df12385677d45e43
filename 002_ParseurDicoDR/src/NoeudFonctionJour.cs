/*
 * Function node holding one child node of any type in Expression.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionJour : NoeudFonction
    {
        public Noeud Expression { get; set; }
    }
}
