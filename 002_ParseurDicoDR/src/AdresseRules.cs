/*
 * Static checks on an Adresse: one tells whether every field is empty, the other whether the data
 * needed for a usable address is present. Both read the fields directly, so a null adresse throws
 * NullReferenceException.
 */
using ParseurDicoDR.TypesComplexes;
using System;

namespace ParseurDicoDR
{
    public static class AdresseRules
    {
        /// <summary>
        /// True only when every field is null or empty. Nature is trimmed first, so whitespace
        /// counts as empty.
        /// </summary>
        public static Boolean EstVide(Adresse adresse)
        {
            return string.IsNullOrEmpty(adresse.Departement) &&
                   string.IsNullOrEmpty(adresse.NumVoie) &&
                   string.IsNullOrEmpty(adresse.LieuDit) &&
                   string.IsNullOrEmpty(adresse.Complement) &&
                   string.IsNullOrEmpty(adresse.Num) &&
                   string.IsNullOrEmpty(adresse.Nature?.Trim()) &&
                   string.IsNullOrEmpty(adresse.NomVoie) &&
                   string.IsNullOrEmpty(adresse.BP) &&
                   string.IsNullOrEmpty(adresse.CP) &&
                   string.IsNullOrEmpty(adresse.Commune) &&
                   string.IsNullOrEmpty(adresse.BureauDistributeur) &&
                   string.IsNullOrEmpty(adresse.Telephone) &&
                   string.IsNullOrEmpty(adresse.Fax) &&
                   string.IsNullOrEmpty(adresse.EMail);
        }

        public static Boolean DonneesObligatoireSontRemplies(Adresse adresse)
        {
            // True only when there is a street name or a place name (one is enough), plus both CP
            // and Commune. Example: NomVoie empty, LieuDit "X", CP "75001", Commune "Paris" gives
            // true, while an empty CP gives false. Nothing is trimmed here, so " " counts as
            // filled.
            return ((!(string.IsNullOrEmpty(adresse.NomVoie) && string.IsNullOrEmpty(adresse.LieuDit)) &&
              !string.IsNullOrEmpty(adresse.CP)) && !string.IsNullOrEmpty(adresse.Commune));
        }
    }
}
