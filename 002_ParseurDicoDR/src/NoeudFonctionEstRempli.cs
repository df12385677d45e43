/*
 * Function node; its extractor follows Parametre and ignores the ValeurDefautSignificative flag.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionEstRempli : NoeudFonction
    {
        public Noeud Parametre { get; set; }
        public bool ValeurDefautSignificative { get; set; }
    }
}
