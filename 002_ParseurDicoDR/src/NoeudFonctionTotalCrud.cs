/*
 * Function node with two child nodes; its extractor requires both to be NoeudReferenceSaisie.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionTotalCrud : NoeudFonction
    {
        public Noeud Parametre1 { get; set; }
        public Noeud Parametre2 { get; set; }
    }
}
