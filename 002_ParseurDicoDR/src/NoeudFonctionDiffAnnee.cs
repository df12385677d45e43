/*
 * Function node with two child nodes, Date1 and Date2, of any type.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionDiffAnnee : NoeudFonction
    {
        public Noeud Date1 { get; set; }
        public Noeud Date2 { get; set; }
    }
}
