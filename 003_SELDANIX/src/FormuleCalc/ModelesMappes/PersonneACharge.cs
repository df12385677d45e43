/*
 * Property-only record for one dependent person: identity and birth data, profession, the other
 * parent's names, a block of Rattachement address fields, and four nullable integers. Unlike
 * Declarant, the birth date here is a non-nullable DateTime, so a record built without one holds
 * default(DateTime), which is DateTime.MinValue, rather than null.
 */
using System;

namespace FormuleCalc.ModelesMappes
{
    public class PersonneACharge
    {
        public string Cle { get; set; }
        public string Nom { get; set; }
        public string NomUsageMarital { get; set; }
        public string Prenom { get; set; }
        public int Qualite { get; set; }
        public DateTime DateNaissance { get; set; }
        public int? PaysNaissance { get; set; }
        public string CommuneNaissance { get; set; }
        public string DepartementNaissance { get; set; }
        public short TitulaireCICMI { get; set; }
        public string Profession { get; set; }
        public string NomAutreParent { get; set; }
        public string PrenomAutreParent { get; set; }
        
        /// <summary>
        /// Address fields of the household the person is attached to; the short flag and the
        /// nullable FoyerRattachement sit beside the text parts of the address.
        /// </summary>
        public short RattachementLogementPrivatif { get; set; }
        public string RattachementDepartement { get; set; }
        public string RattachementCodePostal { get; set; }
        public string RattachementCommune { get; set; }
        public string RattachementNomVoie { get; set;}
        public string RattachementNatureVoie { get; set; }
        public short? FoyerRattachement { get; set; }

        /// <summary>
        /// Integers rather than strings despite the name-like property names; each can stay null.
        /// </summary>
        public int? NomPrenomConjoint { get; set; }
        public int? NomPrenomEnfant1 { get; set; }
        public int? NomPrenomEnfant2 { get; set; }
        public int? NomPrenomEnfant3 { get; set; }
    }
}
