/*
 * Function node with an any-node Parametre plus a ValeurDefautSignificative flag.
 */
namespace ParseurDicoDR
{
    public class NoeudFonctionEstNonRempli : NoeudFonction
    {
        public Noeud Parametre { get; set; }
        public bool ValeurDefautSignificative { get; set; }
    }
}
