/*
 * Function node adding no members to NoeudFonction; it has no child.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionAnneeReference : NoeudFonction
    {
    }
}
