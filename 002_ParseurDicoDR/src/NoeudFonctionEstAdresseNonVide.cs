/*
 * Function node whose Parametre must be a NoeudReference, of either subtype.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionEstAdresseNonVide : NoeudFonction
    {
        public NoeudReference Parametre { get; set; }
    }
}
