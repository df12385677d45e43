/*
 * Base of the function nodes below; it adds a Nom string.
 */
namespace ParseurDicoDR
{
    public class NoeudFonction : Noeud
    {
        public string Nom { get; set; }
    }
}
