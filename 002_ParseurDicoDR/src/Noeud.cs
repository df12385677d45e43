/*
 * Base of every tree node; extractors copy its Declaration, Ecran and Reference.
 */
namespace ParseurDicoDR
{
    public abstract class Noeud
    {
        public string Declaration { get; set; }
        public string Ecran { get; set; }
        public string Reference { get; set; }
        public TypeReferenceEnum Type { get; set; }
    }
}
