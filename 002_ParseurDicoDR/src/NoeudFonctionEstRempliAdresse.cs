/*
 * Function node accepting only a NoeudReference as its Parametre.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionEstRempliAdresse : NoeudFonction
    {
        public NoeudReference Parametre { get; set; }
    }
}
