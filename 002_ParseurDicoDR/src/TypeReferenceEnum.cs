using System;
using Framework;

namespace ParseurDicoDR
{
    public enum TypeReferenceEnum
    {
        ///<remarks>       Le format de la référence matricielle est le suivant : </remarks>
        ///<remarks>                       1  14  20  23  25         </remarks>
        ///<remarks>                       0101110110100100100000000  </remarks>
        ///<remarks>       1er chiffre à 0 ou 1... T,D . Si deux blancs ou non renseigné : aucune règle de type particulière sinon référence à un type…</remarks>
        ///<remarks>       2eme et 3eme chiffre  : pas de règle particulière de traitement             </remarks>
        ///<remarks>       Si 2 : cette référence est obligatoire pour le déclenchement de certains traitements liés à l’enregistrement              </remarks>
        ///<remarks>       Si 3 et 4 :               </remarks>
        ///<remarks>               33 : Libéllé écran d’entrée d’un groupe multiple</remarks>
        ///<remarks>               34 : Affichage possible en mode consultation du libéllé si référence non renseignée</remarks>
        ///<remarks>               43 : Affichage du groupe multiple en mode masqué possible</remarks>
        ///<remarks>               44 : Affichage du groupe multiple en mode réordonnancement possible</remarks>
        ///<remarks>               45 : Affichage du groupe multiple en mode bloqué possible </remarks>
        ///<remarks>       23 Mot réservé haut  (Découlage du 26 pour compatibilité)</remarks>
        ///<remarks>       24 Mot réservé haut  </remarks>
        ///<remarks>       25 Si 1  </remarks>
        ///<remarks>               : référence calculée non contrôlée </remarks>
        ///<remarks>       Si 2 </remarks>
        ///<remarks>               :référence calculée non consolidée en Base … </remarks>
        ///<remarks>       Si blanc </remarks>
        ///<remarks>               : référence  calculée contrôlée et consolidée en Base.</remarks>

        Chaine = 1 << 3,

        /// <summary>
        /// Radio is 10, Combo 12 and Date 9, so all three contain the Chaine bit 8, and a mask test
        /// for Chaine also matches them.
        /// </summary>
        Radio = 0b00001010, // O P

        Combo = 0b00001100, // c

        Date = 0b00001001,

        /// <summary>
        /// Coche is 48, which contains the Bool bit 32.
        /// </summary>
        Coche = 0b00110000,

        Bool = 1 << 5, // x chiffré

        /// <summary>
        /// Valeur is 448 (bits 64, 128, 256). Entier (384) and Decimal (256) fall entirely inside
        /// it, so a Valeur mask test matches both.
        /// </summary>
        Valeur = 0b00000111 << 6, // n ou g

        Entier = 0b00000011 << 7, // N ou G

        Decimal = 0b00000010 << 7, // n ou g

        /// <summary>
        /// Adresse is 512, outside every other pattern here.
        /// </summary>
        Adresse = 0b00000100 << 7, // a

        /// <summary>
        /// Zero has no bits set, so a HasFlag(NonDefini) test is true for every value.
        /// </summary>
        NonDefini = 0, // vide

        /// <summary>
        /// Genre de la référence dans le dictionnaire (FournisseurParametrageReferences.Convertir) :
        /// des bits au-dessus de ceux du type de donnée, qu'une opération (&amp;) entre deux types ignore.
        /// </summary>
        Different = 1 << 10,

        NonDemarrage = 1 << 11,

        ReferenceLiaisonHorsTableau = 1 << 12,

        Nominative = 1 << 13,

        Deprecie = 1 << 14,

        Tableau = 1 << 15,

        TypeSaisie = 1 << 16,

        DependantCalcules = 1 << 17,

        /// <summary>
        /// Booléen produit par un calcul (formule d'anomalie) : garde le bit de Bool.
        /// </summary>
        BooleenCalcule = Bool | 1 << 18,

        /// <summary>
        /// Référence d'une adresse dont la valeur lue est le pays (FournisseurValeursDR).
        /// </summary>
        TypeAdresse = 1 << 19,
    }

    public enum TypeReferenceReelEnum
    {
        Valeur,
        Nombre,
        Annee,
        Coche,
        Age,
        Date,
        Taux,
        Taux100,
        Forcage,
        Chaine,
        AdresseFrancaise,
        Combo,
        Memo,
        AdresseMondiale,
        Pays,
        Commune,
        Decimal ,
        Libelle,
        RadioBoutons,
        /// <summary>
        /// Set to -1, so default(TypeReferenceReelEnum) is Valeur (0), not this member.
        /// </summary>
        NoOnDefini = -1, // par défaut

        /// <summary>
        /// Genre de la référence dans le dictionnaire, converti par FournisseurParametrageReferences.Convertir.
        /// Les valeurs évitent celles des types (0 à 18).
        /// </summary>
        Calcule = 100,
        DependantCalculEtEcran,
        DependantCalcule,
        DependantCalcules,
        DependantEcran,
        DependantEcranEtDeclaration,
        DependanteDeclaration,
        DependantNonCalcule,
        EnErreur,
        NonApplicable,
        NonValue,
        NonValueEcran,
        ReferenceLien,
        ReferenceLienGenere
    }
}
