/*
 * Function node whose Parametre must be a NoeudReferenceSaisie.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionNombreDetailCrud : NoeudFonction
    {
        public NoeudReferenceSaisie Parametre { get; set; }
    }
}
