/*
 * Entry of a named list: a reference key and its name.
 */
namespace ParseurDicoDR
{
    public class ReferenceDansListe
    {
        public string Cle { get; set; }

        public string Nom { get; set; }
    }
}
