/*
 * Abstract base shared by NoeudReferenceSaisie and NoeudReferenceCalculee.
 */
namespace ParseurDicoDR
{
    public abstract class NoeudReference : Noeud
    {
    }
}
