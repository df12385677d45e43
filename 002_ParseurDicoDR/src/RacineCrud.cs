/*
 * Record pairing a key, declaration and reference with an occurrence count.
 */
namespace ParseurDicoDR
{
    public class RacineCrud
    {
        public string Cle { get; set; }

        public string Declaration { get; set; }

        public string Reference { get; set; }

        public int Occurrences { get; set; }
    }
}
