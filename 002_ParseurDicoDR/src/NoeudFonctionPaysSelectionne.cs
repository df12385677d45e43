/*
 * Function node taking a NoeudReference of either subtype as Parametre.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionPaysSelectionne : NoeudFonction
    {
        public NoeudReference Parametre { get; set; }
    }
}
