/*
 * Reference node with no children; its extractor treats it as a leaf.
 */
namespace ParseurDicoDR
{
    public class NoeudReferenceSaisie : NoeudReference
    {
    }
}
