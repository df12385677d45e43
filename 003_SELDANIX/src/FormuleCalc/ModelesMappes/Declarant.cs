/*
 * Property-only record for one declarant: identity, sex and birth details, with no behaviour of
 * its own. The numeric birth country and the short identity-match flag are nullable, so either can
 * stay unset when the source has no value.
 */
namespace FormuleCalc.ModelesMappes
{
    public class Declarant
    {
        public int Indice { get; set; }
        public string NomNaissance { get; set; }
        public string NomUsageMarital { get; set; }
        public string Prenom { get; set; }
        public string Sexe { get; set; }
        // doit être nullable pour accueillir des dates vides
        public string DateNaissance { get; set; }
        public string DateNaissancePI { get; set; }
        public int? PaysNaissance { get; set; }
        public string CommuneNaissance { get; set; }
        public string DepartementNaissance { get; set; }
        public short? EtatCivilIdentiquePI { get; set; }
    }
}
