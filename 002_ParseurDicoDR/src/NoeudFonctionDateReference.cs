/*
 * Function node with no child nodes, only the fields it inherits.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionDateReference : NoeudFonction
    {
    }
}
