/*
 * Property-only record pairing a declaration key and name with a count of produced declarations.
 */
namespace FormuleCalc.ModelesMappes
{
    public class InformationsDeclaration
    {
        public string Cle { get; set; }
        public string Nom { get; set; }
        public int DeclarationsProduites { get; set; }
    }
}
