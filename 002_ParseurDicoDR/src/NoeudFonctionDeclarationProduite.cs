/*
 * Function node taking a string Parametre rather than a child node.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionDeclarationProduite : NoeudFonction
    {
        public string Parametre { get; set; }
    }
}
