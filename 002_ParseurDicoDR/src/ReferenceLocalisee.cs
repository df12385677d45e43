/*
 * Holds where a reference lives: declaration, reference name and screen.
 * ReferenceLocaliseeComparer ignores the screen.
 */
namespace ParseurDicoDR
{
    public class ReferenceLocalisee
    {
        public string Declaration { get; set; }
        public string Reference { get; set; }
        public string Ecran { get; set; }

        public ReferenceLocalisee()
        {
            
        }


    }
}
