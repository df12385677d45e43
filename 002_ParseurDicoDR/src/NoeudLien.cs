/*
 * Node adding no members to Noeud; it has no children.
 */
namespace ParseurDicoDR
{
    public class NoeudLien : Noeud
    {
    }
}
