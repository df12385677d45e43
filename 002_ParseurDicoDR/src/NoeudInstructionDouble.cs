/*
 * Instruction node adding a second child, Instruction2, to the inherited Instruction.
 */
namespace ParseurDicoDR
{
    public class NoeudInstructionDouble : NoeudInstructionSimple
    {
        public Noeud Instruction2 { get; set; }
    }
}
