/*
 * Node whose arguments are kept as a single string, Arguments.
 */
namespace ParseurDicoDR
{
    public class NoeudArgumentVariable : Noeud
    {
        public string Arguments { get; set; }
    }
}
