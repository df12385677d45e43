/*
 * Function node whose Parametre is a string, so it has no children.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionInstanceExiste : NoeudFonction
    {
        public string Parametre { get; set; }
    }
}
