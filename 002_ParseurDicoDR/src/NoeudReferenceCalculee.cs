/*
 * Reference node holding a compiled formula as its child, FormuleCalculCompilee.
 */
namespace ParseurDicoDR
{
    public class NoeudReferenceCalculee : NoeudReference
    {
        public Noeud FormuleCalculCompilee { get; set; }
    }
}
