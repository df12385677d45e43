using Newtonsoft.Json;
using System;

namespace ParseurDicoDR.TypesComplexes
{
    /// <summary>
    /// Le type Adresse décrit les différents champs de codes adresse qui peuvent être utilisés dans les XMLS.
    /// </summary>
    public class Adresse
    {
        /// <summary>
        /// Clé de l'adresse
        /// - minOccurs = "1" maxOccurs = "1"
        /// </summary>
        public string Cle { get; set; }

        /// <summary>
        /// Code du pays de destination. Pour l'expression check-box si la case d'adresse est cochée la valeur est fixée = 2 (France).
        /// - minOccurs = "0" maxOccurs = "1".
        /// - Attention : "iIndexPays" dans le DR
        /// </summary>
        [JsonProperty("iIndexPays")]
        public int? Pays { get; set; }

        /// <summary>
        /// Nom de la commune = Ville -> Local Admin. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// 
        /// ACCES POUR FRANCE :
        /// - Attention : "aVille" dans le DR
        /// </summary>
        [JsonProperty("aVille")]
        public string Commune { get; set; }

        /// <summary>
        /// minOccurs = "0" maxOccurs = "1".
        /// </summary>
        public string Departement { get; set; }

        /// <summary>
        /// Code postal. Cadre de saisie: 10 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// 
        /// ACCES POUR FRANCE :
        /// - Attention : "aCodePostal" dans le DR
        /// </summary>
        [JsonProperty("aCodePostal")]
        public string CP { get; set; }

        /// <summary>
        /// Nom de la voie. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// 
        /// ACCES POUR FRANCE :
        /// - Attention : "aNomVoie" dans le DR
        /// </summary>
        [JsonProperty("aNomVoie")]
        public string NomVoie { get; set; }

        /// <summary>
        /// minOccurs = "0" maxOccurs = "1".
        /// </summary>
        public string NumVoie { get; set; }

        /// <summary>
        /// Indice de répétition. Cadre de saisie: 3 caractères.
        /// - minOccurs = "0" maxOccurs = "1"
        /// - mandatory pour "adresse(s) du / des appartement(s) en France"
        /// 
        /// ACCES POUR FRANCE :
        /// - Attention : "aNum" dans le DR
        /// </summary>

        [JsonProperty("aNum")]
        public string Num { get; set; }

        /// <summary>
        /// Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory pour "adresse(s) de votre entreprise en France"
        /// - Attention : "aComplement" dans le DR
        /// </summary>
        [JsonProperty("aComplement")]
        public string Complement { get; set; }

        /// <summary>
        /// Désigne le lieu-dit lorsque la voie n'est pas connue. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory pour "adresse(s) de votre entreprise en France"
        /// 
        /// ACCES POUR FRANCE :
        /// - Attention : "aLieuDit" dans le DR
        /// </summary>
        [JsonProperty("aLieuDit")]
        public string LieuDit { get; set; }

        /// <summary>
        /// Flag de Saisie Changement d'adresse déclarés dans le 2041-BCD : valeurs possibles {0,1}
        /// - minOccurs = "0" maxOccurs = "1".
        /// </summary>
        public int Changement { get; set; }

        /// <summary>
        /// Numéro de porte de l'appartement = N° de Porte -> Immeuble. Cadre de saisie: 10 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-NumeroAppartement est utilisé
        /// </summary>
        public string NumAppt { get; set; }

        /// <summary>
        /// Etage de l'appartement = Niveau = Niveau. Cadre de saisie: 10 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-NumeroAppartement est utilisé
        /// </summary>
        public string EtageAppt { get; set; }

        /// <summary>
        /// Escalier de l'appartement = Escalier. Cadre de saisie: 10 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-NumeroAppartement est utilisé
        /// </summary>
        public string EscalierAppt { get; set; }

        /// <summary>
        /// Bâtiment de l'appartement = Bloc/Bâtiment. Cadre de saisie: 10 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-NumeroAppartement est utilisé
        /// </summary>
        public string BatimentAppt { get; set; }

        /// <summary>
        /// Lieu-dit de l'appartement = Lieu-dit. Cadre de saisie: 10 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-NumeroAppartement est utilisé
        /// </summary>
        public string ResidenceAppt { get; set; }

        /// <summary>
        /// Nombre de pièces de l'appartement = Nombre de pièces. Cadre de saisie: 10 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-NumeroAppartement est utilisé
        /// </summary>
        public int NbPiecesAppt { get; set; }

        /// <summary>
        /// - minOccurs = "0" maxOccurs = "1".
        /// - Valeurs possibles {0,1}
        /// </summary>
        public int Proprietaire { get; set; }

        /// <summary>
        /// - minOccurs = "0" maxOccurs = "1".
        /// - Valeurs possibles {0,1}
        /// </summary>
        public int Locataire { get; set; }

        /// <summary>
        /// - minOccurs = "0" maxOccurs = "1".
        /// - Valeurs possibles {0,1}
        /// </summary>
        public int Colocataire { get; set; }

        /// <summary>
        /// - minOccurs = "0" maxOccurs = "1".
        /// - Valeurs possibles {0,1}
        /// </summary>
        public int Heberge { get; set; }

        /// <summary>
        /// Nom du propriétaire / locataire. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-ProprietaireLocataire est utilisé
        /// </summary>
        public string NomProprietaire { get; set; }

        /// <summary>
        /// Prénom du propriétaire/locataire. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-ProprietaireLocataire est utilisé
        /// </summary>
        public string PrenomProprietaire { get; set; }

        /// <summary>
        /// Nom du colocataire. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-ProprietaireLocataire est utilisé
        /// </summary>
        public string NomColocataire { get; set; }

        /// <summary>
        /// Prénom du colocataire. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-ProprietaireLocataire est utilisé
        /// </summary>
        public string PrenomColocataire { get; set; }

        /// <summary>
        /// Nom de l'hébergeur. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-ProprietaireLocataire est utilisé
        /// </summary>
        public string NomHebergeur { get; set; }

        /// <summary>
        /// Prénom de l'hébergeur. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-ProprietaireLocataire est utilisé
        /// </summary>
        public string PrenomHebergeur { get; set; }

        /// <summary>
        /// Nom du destinataire. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-ProprietaireLocataire est utilisé
        /// </summary>
        public string NomDestinataire { get; set; }

        /// <summary>
        /// Prénom du destinataire. Cadre de saisie: 32 caractères.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - mandatory si l'élément IBI-ProprietaireLocataire est utilisé
        /// </summary>
        public string PrenomDestinataire { get; set; }

        /// <summary>
        /// Flag de Saisie Confirmation que l'adresse est en France valeurs possibles {0,1}
        /// - minOccurs = "0" maxOccurs = "1".
        /// </summary>
        public int? AdresseFrance { get; set; }

        /// <summary>
        /// Date de départ à l'étranger
        /// - minOccurs = "0" maxOccurs = "1".
        /// </summary>
        public DateTime DateDepart { get; set; }

        /// <summary>
        /// Date de retour de l'étranger 
        /// - minOccurs = "0" maxOccurs = "1".
        /// </summary>
        public DateTime DateRetour { get; set; }

        /// <summary>
        /// Code Pays pour la répartition des revenus - minOccurs = "0" maxOccurs = "unbounded".
        /// - Fonctionne en sync avec WS 46 - Zone 2047BIS
        /// </summary>
        public string RepartitionRevenus { get; set; }

        /// <summary>
        /// Erreur Synchro GeofiP.
        /// 0 : adresse trouvée
        /// 1 : adresse non trouvée dans le référentiel
        /// 2 : erreur Geofip pour établir le lien EI <-> EE
        /// 3 : pays non trouvé
        /// </summary>
        public short AdresseNonTrouvee { get; set; }

        /// <summary>
        /// Civilité du propriétaire / locataire.
        /// Attention: zone texte 10 caractères.
        /// Accepté: "M." ou "Mme" ou "M. et Mme"
        /// </summary>
        public string Titre { get; set; }

        /// <summary>
        /// Date de demenagement - Nouvelle adresse (mandatory)
        /// </summary>
        public DateTime DateDemenagement { get; set; }
        /// <summary>
        /// Nature de la voie.
        /// - minOccurs = "0" maxOccurs = "1".
        /// - Attention : "aNature" dans le DR
        /// </summary>
        [JsonProperty("aNature")]
        public string Nature { get; set; }

        /// <summary>
        /// minOccurs = "0" maxOccurs = "1".
        /// </summary>
        public string BP { get; set; }

        /// <summary>
        /// minOccurs = "0" maxOccurs = "1".
        /// - Attention : "aBureauDistributeur" dans le DR
        /// </summary>
        [JsonProperty("aBureauDistributeur")]
        public string BureauDistributeur { get; set; }

        /// <summary>
        /// minOccurs = "0" maxOccurs = "1".
        /// - Attention : "aTelephone" dans le DR
        /// </summary>
        [JsonProperty("aTelephone")]
        public string Telephone { get; set; }

        /// <summary>
        /// minOccurs = "0" maxOccurs = "1".
        /// - Attention : "aFax" dans le DR
        /// </summary>
        [JsonProperty("aFax")]
        public string Fax { get; set; }

        /// <summary>
        /// minOccurs = "0" maxOccurs = "1".
        /// - Attention : "aEMail" dans le DR
        /// </summary>
        [JsonProperty("aEMail")]
        public string EMail { get; set; }


    }
}
