/*
 * Node wrapping one child Instruction; also the base of NoeudInstructionDouble.
 */
namespace ParseurDicoDR
{
    public class NoeudInstructionSimple : Noeud
    {
        public Noeud Instruction { get; set; }
    }
}
