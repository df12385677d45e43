/*
 * Function node whose Parametre is typed as NoeudReference only.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionEstNonRempliAdresse : NoeudFonction
    {
        public NoeudReference Parametre { get; set; }
    }
}
