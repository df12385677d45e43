/*
 * Reads the stored values of one named declaration for a single millesime from a Firebird database
 * and returns them as mapped model objects. Each public getter passes the declaration name and a
 * private command builder to the base class's ObtenirListeModeles or ObtenirModele, and the base
 * class calls that builder to get its DbCommand. Every builder takes an SQL template and fills two
 * placeholders: @Millesime@ gets the millesime given to the constructor, and @NomDeclaration gets
 * a quoted literal from FormaterNomDeclarationPourRequete. That method caches its last result on
 * the instance. The constructor registers the identifier column of each model type, and
 * SaitTraiter lets a caller pick the instance whose millesime matches.
 */
using Framework.Commun;
using Framework.Data.DAL;
using FormuleCalc.ModelesMappes;
using ParseurDicoDR;
using ParseurDicoDR.TypesComplexes;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using SELDANIX.Anomalies.Contrats;

namespace SELDANIX.Anomalies.Implementations
{
    /// <summary>
    /// Classe de gestion access aux données
    /// </summary>
    public class DataStoreValeurs : DataStoreBase, IDataStoreValeurs, IStrategieMillesime, IDataStoreValeursHorsDico
    {
        /// <summary>
        /// Millesime du datastore
        /// </summary>
        private readonly int millesimeTraite;

        /// <summary>
        /// Fournisseur de configuration du formatage des requêtes
        /// </summary>
        private readonly IFournisseurConfigurationFormatageRequete fournisseurConfigurationFormatageRequete;

        /// <summary>
        /// Nom de la déclaration formaté pour les requêtes
        /// </summary>
        private string nomDeclaration;

        /// <summary>
        /// Nom de la déclaration dont nomDeclaration est la forme formatée
        /// </summary>
        private string nomDeclarationSource;

        /// <summary>
        /// Constructeur d'une nouvelle instance de DataStoreValeurs
        /// </summary>
        /// <param name="millesime">Millesime traité</param>
        /// <param name="fournisseurConfiguration">Fournisseur de la chaîne de connexion</param>
        /// <param name="fournisseurConfigurationFormatageRequete">Fournisseur de configuration du formatage des requêtes</param>
        public DataStoreValeurs(int millesime, IFournisseurConfiguration fournisseurConfiguration, IFournisseurConfigurationFormatageRequete fournisseurConfigurationFormatageRequete)
            : base(
            fournisseurConfiguration.ObtenirChaineConnnexionDossier(),
            Framework.Commun.Config.SgbdEnum.Firebird)
        {
            // Every builder writes this value in place of @Millesime@, so one instance queries
            // only the table names suffixed with this millesime.
            this.millesimeTraite = millesime;
            // Supplies the dictionary of symbols that FormaterNomDeclarationPourRequete rewrites
            // into SQL expressions inside the declaration literal.
            this.fournisseurConfigurationFormatageRequete = fournisseurConfigurationFormatageRequete;

            // Registers each model type with the column its query emits as identifier. Declarant
            // rows carry Indice, 1 or 2, while every other type below carries a Cle column built
            // in the SQL.
            AjouterMappage(typeof(Declarant), null, new List<string>() { "Indice" });
            AjouterMappage(typeof(Adresse), null, new List<string>() { "Cle" });
            // ReferenceValorisee and ReferenceDeTypeAdresse take their Cle from the transaction
            // row counter, so their keys are running numbers and not reference codes.
            AjouterMappage(typeof(ReferenceValorisee), null, new List<string>() { "Cle" });
            AjouterMappage(typeof(InformationsDeclaration), null, new List<string>() { "Cle" });
            // PersonneACharge keys are 'PAC' plus a counter value. The dependents' addresses,
            // mapped as Adresse, reuse the same numbers with '.Adresse' appended.
            AjouterMappage(typeof(PersonneACharge), null, new List<string>() { "Cle" });
            AjouterMappage(typeof(ReferenceDeTypeAdresse), null, new List<string>() { "Cle" });
        }

        #region Implémentation IDataStoreValeurs



        /// <summary>
        /// The list is built from the union query of CreerCommandeObtenirValeursReference, which
        /// covers every table named in the correspondence dictionary.
        /// </summary>
        public BundleResult<IEnumerable<ReferenceValorisee>> ObtenirListeValeurReference(string declaration)
        {
            return ObtenirListeModeles<ReferenceValorisee, string>(declaration, this.CreerCommandeObtenirValeursReference);
        }

        /// <summary>
        /// Builds one three-part SELECT per entry of the correspondence dictionary and joins the
        /// copies with union. The first part keeps rows that have any VALEUR_ column set and casts
        /// the first non-null value to integer. The second keeps rows with a non-empty CHAINE, and
        /// the third keeps rows with a non-null Taux. A reference that has, for example, both
        /// VALEUR_SAISIE and CHAINE yields two rows with different valeurCalcul.
        /// </summary>
        private DbCommand CreerCommandeObtenirValeursReference(string declaration)
        {
            // renvoi pour chaque reference, une ligne avec la valeur remplie dans la première colonne non null dans l'ordre suivant :
            // valeurs saisies, forcées, de complémentarité, TI, TIX, TIY, TK, TKZ, puis Chaine et Taux.
            var sql =
@"
SELECT
 rdb$set_context('USER_TRANSACTION', 'row#', 
 coalesce(cast(rdb$get_context('USER_TRANSACTION', 'row#') as integer), 0) + 1),
 rdb$get_context('USER_TRANSACTION', 'row#') as Cle,
'@NomClasse' as Declaration,  r.REFERENCE,
    cast(coalesce( r.VALEUR_SAISIE, r.VALEUR_FORCEE, r.VALEUR_COMPLEMENT, r.VALEUR_TI,
    r.VALEUR_TIX, r.VALEUR_TIY, r.VALEUR_TK, r.VALEUR_TKZ, r.CHAINE, r.Taux) as integer) as valeurCalcul, r.LIEUDIT,
    r.COMPLEMENT, r.NUM, r.NATURE, r.NOMVOIE, r.BP, r.CP, r.VILLE,
    r.DEPARTEMENT, r.PAYS
FROM @NomTable r
inner join DECLARAT_@Millesime@ d on d.CODE_DECLARAT_@Millesime@ = r.code_categorie
where 
d.decl_nomdeclar = @NomDeclaration and (
r.VALEUR_SAISIE is not null or
r.VALEUR_FORCEE is not null or
r.VALEUR_COMPLEMENT is not null or
r.VALEUR_TI is not null or
r.VALEUR_TIX is not null or
r.VALEUR_TIY is not null or
r.VALEUR_TK is not null or
r.VALEUR_TKZ is not null
)
union 
SELECT
 rdb$set_context('USER_TRANSACTION', 'row#', 
 coalesce(cast(rdb$get_context('USER_TRANSACTION', 'row#') as integer), 0) + 1),
 rdb$get_context('USER_TRANSACTION', 'row#') as Cle,
'@NomClasse' as Declaration,  r.REFERENCE,
    r.CHAINE as valeurCalcul, r.LIEUDIT,
    r.COMPLEMENT, r.NUM, r.NATURE, r.NOMVOIE, r.BP, r.CP, r.VILLE,
    r.DEPARTEMENT, r.PAYS
FROM @NomTable r
inner join DECLARAT_@Millesime@ d on d.CODE_DECLARAT_@Millesime@ = r.code_categorie
where 
d.decl_nomdeclar = @NomDeclaration and 
r.CHAINE is not null and r.Chaine <> ''
union
SELECT
 rdb$set_context('USER_TRANSACTION', 'row#', 
 coalesce(cast(rdb$get_context('USER_TRANSACTION', 'row#') as integer), 0) + 1),
 rdb$get_context('USER_TRANSACTION', 'row#') as Cle,
'@NomClasse' as Declaration,  r.REFERENCE,
    r.Taux as valeurCalcul, r.LIEUDIT,
    r.COMPLEMENT, r.NUM, r.NATURE, r.NOMVOIE, r.BP, r.CP, r.VILLE,
    r.DEPARTEMENT, r.PAYS
FROM @NomTable r
inner join DECLARAT_@Millesime@ d on d.CODE_DECLARAT_@Millesime@ = r.code_categorie
where 
d.decl_nomdeclar = @NomDeclaration and 
r.Taux is not null

";

            // Collects the per-table copies of the template. An empty dictionary leaves the text
            // empty, and that empty text is what reaches ObtenirCommande.
            StringBuilder requeteFinale = new StringBuilder();
            // Each entry's Value is a pair. Item1 is written as the literal Declaration column,
            // and Item2 is the table read in FROM.
            foreach (var tableClasse in ParseurDicoDR.BidouillesOutil.DicoCorrespondanceCodeDeclarationNomDeclaration)
            {
                // The separator is written before every copy except the first, so the statement
                // neither starts nor ends with union.
                if (requeteFinale.Length > 0)
                {
                    requeteFinale.AppendLine(" union");
                }
                // Only @NomClasse and @NomTable are replaced per copy here. @NomDeclaration and
                // @Millesime@ are left for the whole joined statement below.
                requeteFinale.AppendLine(sql
                    .Replace("@NomClasse", tableClasse.Value.Item1, StringComparison.InvariantCulture)
                    .Replace("@NomTable", tableClasse.Value.Item2, StringComparison.InvariantCulture));
            }

            // The row# counter lives in the USER_TRANSACTION context. In each SELECT the
            // rdb$set_context column comes before the Cle column, so Cle reads the value after the
            // increment. Rows from every table and branch draw from the same counter, and its
            // starting value depends on earlier statements in the same transaction.
            DbCommand commande = ObtenirCommande(requeteFinale.ToString());
            // The declaration literal is inserted only after the copies are joined, so text coming
            // from the name is never touched by the @NomClasse or @NomTable replacements.
            commande.CommandText = commande.CommandText.Replace("@NomDeclaration", FormaterNomDeclarationPourRequete(declaration), StringComparison.InvariantCulture);
            // For example, millesime 21 turns DECLARAT_@Millesime@ into DECLARAT_21 and
            // CODE_DECLARAT_@Millesime@ into CODE_DECLARAT_21.
            commande.CommandText = commande.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            return commande;
        }


        /// <summary>
        /// Returns at most two Declarant rows, Indice 1 and Indice 2, from the union built by
        /// CreerCommandeObtenirInstancesDeclarants.
        /// </summary>
        public BundleResult<IEnumerable<Declarant>> ObtenirListeDeclarants(string declaration)
        {
            return ObtenirListeModeles<Declarant, string>(declaration, this.CreerCommandeObtenirInstancesDeclarants);
        }


        /// <summary>
        /// Builds a two-branch union. Indice 1 reads the _V columns and the AAF1, AAF1P and AAH1
        /// references, while Indice 2 reads the _C columns and AAF2, AAF2P and AAH2. Birth dates
        /// and birth country come from scalar subqueries on D2042_SF rows with those REFERENCE
        /// codes, and the dates are cast to varchar(10).
        /// </summary>
        private DbCommand CreerCommandeObtenirInstancesDeclarants(string declaration)
        {
            // Branch 1 joins rows whose REFERENCE is AAF1 or AAF1P, so it returns nothing when
            // neither exists. When both exist, the two joined rows select identical columns and
            // union merges them into one. Branch 2 joins only AAF2, so without that reference no
            // Indice 2 row comes back. Sexe maps 0 to Monsieur, 1 to Madame and any other value to
            // NULL.
            var commande = ObtenirCommande(
@"
SELECT 1 as Indice, DECL_NOM_NAISSANCE_V AS NomNaissance, DECL_Nom_v as NomUsageMarital, DECL_PRENOM_V AS Prenom, CASE(DECL_SEXE) when 0 then 'Monsieur' when 1 then 'Madame' end as Sexe, DECL_MemeEtatCivilPreImpr_v as EtatCivilIdentiquePI, 

cast((SELECT d2042.VALEUR_SAISIE  as  DateNaissance
FROM DECLARAT_@Millesime@ d 
inner join D2042_SF_@Millesime@ d2042 on d2042.CODE_CATEGORIE = d.CODE_DECLARAT_@Millesime@ and d2042.REFERENCE = 'AAF1'
where --(DECL_NOM_V is not null or DECL_PRENOM_V is not null) and
DECL_NOMDECLAR = @NomDeclaration) as varchar(10))
as  DateNaissance,

cast((SELECT d2042.VALEUR_SAISIE  as  DateNaissancePI
FROM DECLARAT_@Millesime@ d 
inner join D2042_SF_@Millesime@ d2042 on d2042.CODE_CATEGORIE = d.CODE_DECLARAT_@Millesime@ and d2042.REFERENCE = 'AAF1P'
where --(DECL_NOM_V is not null or DECL_PRENOM_V is not null) and
DECL_NOMDECLAR = @NomDeclaration) as varchar(10))
as DateNaissancePI,

DECL_Dept_Naissance_v as DepartementNaissance,
DECL_Commune_Naissance_v as CommuneNaissance,

(SELECT d2042.VALEUR_SAISIE
FROM DECLARAT_@Millesime@ d 
inner join D2042_SF_@Millesime@ d2042 on d2042.CODE_CATEGORIE = d.CODE_DECLARAT_@Millesime@ and d2042.REFERENCE = 'AAH1'
where --(DECL_NOM_V is not null or DECL_PRENOM_V is not null) and
DECL_NOMDECLAR = @NomDeclaration)
as PaysNaissance

FROM DECLARAT_@Millesime@ d 
inner join D2042_SF_@Millesime@ d2042 on d2042.CODE_CATEGORIE = d.CODE_DECLARAT_@Millesime@ and d2042.REFERENCE in ('AAF1', 'AAF1P')
where --(DECL_NOM_V is not null or DECL_PRENOM_V is not null) and
DECL_NOMDECLAR = @NomDeclaration
union

SELECT 2 as Indice, DECL_NOM_NAISSANCE_C AS NomNaissance, DECL_Nom_c as NomUsageMarital, DECL_PRENOM_C AS Prenom, CASE(DECL_SEXECONJOINT) when 0 then 'Monsieur' when 1 then 'Madame' end as Sexe, DECL_MemeEtatCivilPreImpr_c as EtatCivilIdentiquePI, 

cast((SELECT d2042.VALEUR_SAISIE  as  DateNaissance
FROM DECLARAT_@Millesime@ d 
inner join D2042_SF_@Millesime@ d2042 on d2042.CODE_CATEGORIE = d.CODE_DECLARAT_@Millesime@ and d2042.REFERENCE = 'AAF2'
where --(DECL_NOM_C is not null or DECL_PRENOM_C is not null) and
DECL_NOMDECLAR = @NomDeclaration) as varchar(10))
as  DateNaissance,

CAST((SELECT d2042.VALEUR_SAISIE  as  DateNaissancePI
FROM DECLARAT_@Millesime@ d 
inner join D2042_SF_@Millesime@ d2042 on d2042.CODE_CATEGORIE = d.CODE_DECLARAT_@Millesime@ and d2042.REFERENCE = 'AAF2P'
where --(DECL_NOM_C is not null or DECL_PRENOM_C is not null) and
DECL_NOMDECLAR = @NomDeclaration) as varchar(10))
as DateNaissancePI,

DECL_Dept_Naissance_c as DepartementNaissance,
DECL_Commune_Naissance_c as CommuneNaissance,

(SELECT d2042.VALEUR_SAISIE
FROM DECLARAT_@Millesime@ d 
inner join D2042_SF_@Millesime@ d2042 on d2042.CODE_CATEGORIE = d.CODE_DECLARAT_@Millesime@ and d2042.REFERENCE = 'AAH2'
where --(DECL_NOM_V is not null or DECL_PRENOM_V is not null) and
DECL_NOMDECLAR = @NomDeclaration)
as PaysNaissance


FROM DECLARAT_@Millesime@ d 
inner join D2042_SF_@Millesime@ d2042 on d2042.CODE_CATEGORIE = d.CODE_DECLARAT_@Millesime@
where --((DECL_NOM_C is not null and DECL_NOM_C <> '') or (DECL_PRENOM_C is not null and DECL_PRENOM_C <> '')) and
DECL_NOMDECLAR = @NomDeclaration
and d2042.REFERENCE = 'AAF2'
");
            // The formatted name is already wrapped in quotes, so @NomDeclaration stands where a
            // whole string literal belongs. One Replace fills it in the main query and in every
            // subquery.
            commande.CommandText = commande.CommandText.Replace("@NomDeclaration", this.FormaterNomDeclarationPourRequete(declaration));
            commande.CommandText = commande.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            return commande;

        }

        /// <summary>
        /// Returns the declaration's five fixed address records, told apart by their Cle.
        /// </summary>
        public BundleResult<IEnumerable<Adresse>> ObtenirListeAdresses(string declaration)
        {
            // Adresse is registered with Cle as its key, and each branch of the query supplies a
            // distinct literal Cle.
            return this.ObtenirListeModeles<Adresse, string>(declaration, CreerCommandeObtenirInstancesAdresses);
        }

        /// <summary>
        /// Reads the same DECLARAT row five times, once per address group, with columns aliased to
        /// the Adresse shape so the union branches line up. The keys are ADRESSENM1, ADRESSENP1,
        /// ADRESSEN, ADRESSEACTUELLE and ADRESSESPECIALE, each cast to VARCHAR(20) so the key
        /// column has one type across branches. Columns a group lacks are NULL or 0.
        /// </summary>
        private DbCommand CreerCommandeObtenirInstancesAdresses(string declaration)
        {
            // DECL_Adr2Prop or DECL_Adr3Prop becomes four 0/1 flags: 0 sets Proprietaire, 1
            // Locataire, 2 Colocataire and 3 Heberge, and any other value leaves all four at 0.
            // NbPiecesAppt turns NULL or '' into 0 and casts other text to int. Only ADRESSENP1
            // reads Changement from DECL_CHGADRN, defaulting to 0. A name matching no DECLARAT row
            // gives no addresses.
            var commande = ObtenirCommande(
@"
SELECT CAST('ADRESSENM1' as VARCHAR(20))        AS CLE, 0               AS ADRESSEFRANCE, NULL            AS PAYS,  DECL_ADRNM1VILLE AS COMMUNE,   NULL          AS DEPARTEMENT, DECL_ADRNM1CP AS CP, DECL_ADRNM1RUE  AS NOMVOIE,   DECL_ADRNM1NUM  AS Num,  null                        AS NumVoie,     DECL_ADRNM1TYPE AS TYPE, NULL           AS NUMAPPT, NULL           AS EtageAppt,    NULL           AS BatimentAppt,    NULL           AS ResidenceAppt,    0                                                                                               AS NbPiecesAppt,    0                                               AS Proprietaire,    0                                               AS Locataire,    0                                               AS Colocataire,    0                                               AS Heberge,    NULL             AS EtageAppt,    NULL             AS LieuDit, NULL                        AS Complement,      NULL                        AS NomProprietaire,      NULL                        AS PrenomProprietaire, NULL                        AS NomColocataire, NULL                        AS PrenomColocataire,      NULL                        AS PrenomProprietaire,     NULL                        AS NomHebergeur,      NULL                        AS PrenomHebergeur,      0                           AS Changement,  NULL                        AS DateDepart,  NULL                        AS DateRetour,  NULL                        AS RepartitionRevenus,  NULL                        AS AdresseNonTrouvee,  NULL                        AS Titre,  NULL                AS DATEDEMENAGEMENT FROM DECLARAT_@Millesime@ where DECL_NOMDECLAR = @NomDeclaration
union                                                                                                                                          
SELECT CAST('ADRESSENP1' as VARCHAR(20))        AS CLE, DECL_ADR2HABFR  AS ADRESSEFRANCE, DECL_ADR2PAYS   AS PAYS,  DECL_ADR2VILLE   AS COMMUNE,   DECL_ADR2DEPT AS DEPARTEMENT, DECL_ADR2CP   AS CP, DECL_ADR2RUE    AS NOMVOIE,   DECL_ADR2NUM    AS Num,  DECL_Adr2CodeVoieFantoir    AS NumVoie,     DECL_ADR2TYPE   AS TYPE, DECL_ADR2APP   AS NUMAPPT, DECL_Adr2Etg   AS EtageAppt,    DECL_Adr2Bat   AS BatimentAppt,    DECL_Adr2Res   AS ResidenceAppt,    CASE(COALESCE(DECL_Adr2NbPieces, '')) WHEN '' THEN 0 ELSE CAST(DECL_Adr2NbPieces as int) END   AS NbPiecesAppt,    CASE(DECL_Adr2Prop) WHEN 0 THEN 1 ELSE 0 end    AS Proprietaire,    CASE(DECL_Adr2Prop) WHEN 1 THEN 1 ELSE 0 end    AS Locataire,    CASE(DECL_Adr2Prop) WHEN 2 THEN 1 ELSE 0 end    AS Colocataire,    CASE(DECL_Adr2Prop) WHEN 3 THEN 1 ELSE 0 end    AS Heberge,    DECL_Adr2Etg     AS EtageAppt,    Decl_Adr2LieuDit AS LieuDit, DECL_Adr2Complement         AS Complement,    DECL_Adr2NomProp            AS NomProprietaire,      DECL_Adr2PrenomProp         AS PrenomProprietaire, DECL_Adr2NomColoc           AS NomColocataire, DECL_Adr2PrenomColoc        AS PrenomColocataire,     DECL_Adr2PrenomProp         AS PrenomProprietaire,     DECL_Adr2NomHeberg          AS NomHebergeur,      DECL_Adr2PrenomHeberg       AS PrenomHebergeur,      COALESCE(DECL_CHGADRN, 0)   AS Changement,  DECL_Adr2DepartEtrg         AS DateDepart,  DECL_Adr2RetourFr           AS DateRetour,  NULL                        AS RepartitionRevenus,  NULL                        AS AdresseNonTrouvee,  NULL                        AS Titre,  NULL                 AS DATEDEMENAGEMENT FROM DECLARAT_@Millesime@ where DECL_NOMDECLAR = @NomDeclaration
union                                                                                                                                          
SELECT CAST('ADRESSEN' as VARCHAR(20))          AS CLE, DECL_ADR1HABFR  AS ADRESSEFRANCE, DECL_ADR1PAYS   AS PAYS,  DECL_ADR1VILLE   AS COMMUNE,   DECL_ADR1DEPT AS DEPARTEMENT, DECL_ADR1CP   AS CP, DECL_ADR1RUE    AS NOMVOIE,   DECL_ADR1NUM    AS Num,  DECL_Adr1CodeVoieFantoir    AS NumVoie,     DECL_ADR1TYPE   AS TYPE, DECL_ADR1APP   AS NUMAPPT, DECL_Adr1Etg   AS EtageAppt,    DECL_Adr1Bat   AS BatimentAppt,    DECL_Adr1Res   AS ResidenceAppt,    CASE(COALESCE(DECL_Adr1NbPieces, '')) WHEN '' THEN 0 ELSE CAST(DECL_Adr1NbPieces as int) END   AS NbPiecesAppt,    0                                               AS Proprietaire,    0                                               AS Locataire,    0                                               AS Colocataire,    0                                               AS Heberge,    DECL_Adr1Etg     AS EtageAppt,    Decl_Adr1LieuDit AS LieuDit, DECL_Adr1Complement         AS Complement,    NULL                        AS NomProprietaire,      NULL                        AS PrenomProprietaire, NULL                        AS NomColocataire, NULL                        AS PrenomColocataire,     NULL                        AS PrenomProprietaire,     NULL                        AS NomHebergeur,      NULL                        AS PrenomHebergeur,      0                           AS Changement,  NULL                        AS DateDepart,  NULL                        AS DateRetour,  DECL_DetailsRepartitionRev  AS RepartitionRevenus,  NULL                        AS AdresseNonTrouvee,  NULL                        AS Titre,  DECL_Adr1Demenage    AS DATEDEMENAGEMENT FROM DECLARAT_@Millesime@ where DECL_NOMDECLAR = @NomDeclaration
union                                                                                                                                          
SELECT CAST('ADRESSEACTUELLE' as VARCHAR(20))   AS CLE, DECL_ADR3HABFR  AS ADRESSEFRANCE, DECL_ADR3PAYS   AS PAYS,  DECL_ADR3VILLE   AS COMMUNE,   DECL_ADR3DEPT AS DEPARTEMENT, DECL_ADR3CP   AS CP, DECL_ADR3RUE    AS NOMVOIE,   DECL_ADR3NUM    AS Num,  DECL_Adr3CodeVoieFantoir    AS NumVoie,     DECL_ADR3TYPE   AS TYPE, DECL_ADR3APP   AS NUMAPPT, DECL_Adr3Etg   AS EtageAppt,    DECL_Adr3Bat   AS BatimentAppt,    DECL_Adr3Res   AS ResidenceAppt,    CASE(COALESCE(DECL_Adr3NbPieces, '')) WHEN '' THEN 0 ELSE CAST(DECL_Adr3NbPieces as int) END   AS NbPiecesAppt,    CASE(DECL_Adr3Prop) WHEN 0 THEN 1 ELSE 0 end    AS Proprietaire,    CASE(DECL_Adr3Prop) WHEN 1 THEN 1 ELSE 0 end    AS Locataire,    CASE(DECL_Adr3Prop) WHEN 2 THEN 1 ELSE 0 end    AS Colocataire,    CASE(DECL_Adr3Prop) WHEN 3 THEN 1 ELSE 0 end    AS Heberge,    DECL_Adr3Etg     AS EtageAppt,    Decl_Adr3LieuDit AS LieuDit, DECL_Adr3Complement         AS Complement,    DECL_Adr3NomProp            AS NomProprietaire,      DECL_Adr3PrenomProp         AS PrenomProprietaire, DECL_Adr3NomColoc           AS NomColocataire, DECL_Adr3PrenomColoc        AS PrenomColocataire,     DECL_Adr3PrenomProp         AS PrenomProprietaire,     DECL_Adr3NomHeberg          AS NomHebergeur,      DECL_Adr3PrenomHeberg       AS PrenomHebergeur,      0                           AS Changement,  DECL_Adr3DepartEtrg         AS DateDepart,  DECL_Adr3RetourFr           AS DateRetour,  NULL                        AS RepartitionRevenus,  DECL_Adr3NonTrouve          AS AdresseNonTrouvee,  NULL                        AS Titre,  DECL_Adr3Demenage    AS DATEDEMENAGEMENT FROM DECLARAT_@Millesime@ where DECL_NOMDECLAR = @NomDeclaration
union                                                                                                                                          
SELECT CAST('ADRESSESPECIALE' as VARCHAR(20))   AS CLE, DECL_ADRSHABFR  AS ADRESSEFRANCE, DECL_ADRSPAYS   AS PAYS,  DECL_ADRSVILLE   AS COMMUNE,   DECL_ADRSDEPT AS DEPARTEMENT, DECL_ADRSCP   AS CP, DECL_ADRSRUE    AS NOMVOIE,   DECL_ADRSNUM    AS Num,  DECL_AdrsCodeVoieFantoir    AS NumVoie,     DECL_ADRSTYPE   AS TYPE, NULL           AS NUMAPPT, NULL           AS EtageAppt,    NULL           AS BatimentAppt,    NULL           AS ResidenceAppt,    0                                                                                               AS NbPiecesAppt,    0                                               AS Proprietaire,    0                                               AS Locataire,    0                                               AS Colocataire,    0                                               AS Heberge,    NULL             AS EtageAppt,    Decl_AdrSLieuDit AS LieuDit, DECL_AdrSComplement         AS Complement,      DECL_AdrSNomDestinat        AS NomProprietaire,      DECL_AdrSPrenomDestinat     AS PrenomProprietaire, DECL_AdrNomColoc            AS NomColocataire, DECL_AdrPrenomColoc         AS PrenomColocataire,     DECL_AdrSPrenomDestinat     AS PrenomProprietaire,     DECL_AdrSNomHeberg          AS NomHebergeur,      DECL_AdrSPrenomHeberg       AS PrenomHebergeur,      0                           AS Changement,  NULL                        AS DateDepart,  NULL                        AS DateRetour,  NULL                        AS RepartitionRevenus,  DECL_AdrSNonTrouve          AS AdresseNonTrouvee,  DECL_AdrSRaison             AS Titre,  NULL                 AS DATEDEMENAGEMENT FROM DECLARAT_@Millesime@ where DECL_NOMDECLAR = @NomDeclaration

");
            commande.CommandText = commande.CommandText.Replace("@NomDeclaration", this.FormaterNomDeclarationPourRequete(declaration));
            commande.CommandText = commande.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            return commande;

        }



        /// <summary>
        /// Returns the dependents linked to the declaration, each keyed 'PAC' plus a counter value.
        /// </summary>
        public BundleResult<IEnumerable<PersonneACharge>> ObtenirListePersonneACharge(string declaration)
        {
            return this.ObtenirListeModeles<PersonneACharge, string>(declaration, CreerCommandeObtenirInstancesPersonneACharge);
        }

        /// <summary>
        /// Selects one row per PERSACHARGE row joined to the declaration's DECLARAT row and maps
        /// its columns to PersonneACharge names, including the Rattachement housing fields.
        /// </summary>
        private DbCommand CreerCommandeObtenirInstancesPersonneACharge(string declaration)
        {
            // Here Cle reads the counter before the rdb$set_context column increments it, unlike
            // the reference queries, so each key carries the count from before its own row.
            // PAC_FOYERDE -1 becomes NULL, and each CODE_PERSACHARGE_CONJOINT or ENFANT code 0
            // becomes NULL. This query and CreerCommandeObtenirAdressePersonneACharge use the same
            // key expression, join and ORDER BY, so for the same counter start they number rows
            // alike.
            var commande = ObtenirCommande(
@"
SELECT
 'PAC' || rdb$get_context('USER_TRANSACTION', 'row#') as Cle,
 rdb$set_context('USER_TRANSACTION', 'row#',
 COALESCE(cast(rdb$get_context('USER_TRANSACTION', 'row#') AS integer), 0) + 1),
 PAC_NOM AS NOM, PAC_PRENOM AS PRENOM, PAC_NOMMARITAL AS NOMUSAGEMARITAL, PAC_TypePers AS QUALITE, PAC_DATENAISSANCE AS DATENAISSANCE, PAC_LIEUNAISSANCE AS CommuneNaissance, PAC_DEPTNAISSANCE AS DEPARTEMENTNAISSANCE, PAC_PAYSNAISSANCE AS PAYSNAISSANCE, PAC_CARTEINVALIDITE AS TITULAIRECICMI, PAC_PROFESSIONRATTACHEMENT AS PROFESSION,
  PAC_NOMPARENT AS NOMAUTREPARENT, PAC_PRENOMPARENT AS PRENOMAUTREPARENT,
  
  cast(PAC_DEMRATT_ESTLOGEMENTPRIVATIF as smallint) AS RattachementLogementPrivatif,
  case PAC_FOYERDE when -1 then null else PAC_FOYERDE end as FoyerRattachement,
  PAC_DEMRATT_CODEPOSTAL As RattachementCodePostal,
  PAC_DEMRATT_FANTOIRCODEDEPT as RattachementDepartement,
  PAC_DEMRATT_FANTOIRCODECOMMUNE as RattachementCommune,
  PAC_DEMRATT_NUMVOIE as RattachementNumVoie,
  PAC_DEMRATT_INDICEVOIE as RattachementNatureVoie,
  PAC_DEMRATT_FANTOIRCODEVOIE as RattachementNomVoie,
  PAC_DEMRATT_COMPLEMENT as RattachementComplement,
  PAC_DEMRATT_NUMAPPT as RattachementNumAppt/*varchar(10)*/,
  PAC_DEMRATT_ETAGE as RattachementEtage/*varchar(10)*/,
  PAC_DEMRATT_ESCALIER as RattachementEscalier/*varchar(10)*/,
  PAC_DEMRATT_BATIMENT as RattachementBatiment/*varchar(10)*/,
  PAC_DEMRATT_RESIDENCE as RattachementResidence/*varchar(30)*/,
  PAC_DEMRATT_NBPIECES as RattachementNombrePieces/*varchar(30)*/,
  PAC_DEMRATT_SUPERFICIE as RattachementSuperficie/*integer*/,
  PAC_DEMRATT_MODEOCCUPATION as RattachementModeOccupation/*smallint*/,
  PAC_DEMRATT_NOMPROP as RattachementNomProprietaire/*varchar(70)*/,
  PAC_DEMRATT_PRENOMPROP as RattachementPrenomProprietaire/*varchar(30)*/,
  PAC_DEMRATT_NOMCOLOC as RattachementNomColocataire/*varchar(35)*/,
  PAC_DEMRATT_PRENOMCOLOC as RattachementPrenomColocataire/*varchar(30)*/,
  PAC_DEMRATT_NOMHEBERG as RattachementNomHebergeur/*varchar(35)*/,
  PAC_DEMRATT_PRENOMHEBERG as RattachementPrenomHebergeur/*varchar(30)*/,
  case CODE_PERSACHARGE_CONJOINT when 0 then null else CODE_PERSACHARGE_CONJOINT end as NomPrenomConjoint,
  case CODE_PERSACHARGE_ENFANT1  when 0 then null else CODE_PERSACHARGE_ENFANT1  end as NomPrenomEnfant1,
  case CODE_PERSACHARGE_ENFANT2  when 0 then null else CODE_PERSACHARGE_ENFANT2  end as NomPrenomEnfant2,
  case CODE_PERSACHARGE_ENFANT3  when 0 then null else CODE_PERSACHARGE_ENFANT3  end as NomPrenomEnfant3


FROM PERSACHARGE_@Millesime@ p
INNER JOIN DECLARAT_@Millesime@ d on d.CODE_DECLARAT_@Millesime@ = p.CODE_DECLARAT_@Millesime@
where d.DECL_NOMDECLAR = @NomDeclaration
ORDER BY CODE_PERSACHARGE_@Millesime@");

            commande.CommandText = commande.CommandText.Replace("@NomDeclaration", this.FormaterNomDeclarationPourRequete(declaration));
            commande.CommandText = commande.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            return commande;

        }



        /// <summary>
        /// Returns one Adresse per dependent, built from the PAC_ADRPARENT columns. Its keys pair
        /// with those from ObtenirListePersonneACharge.
        /// </summary>
        public BundleResult<IEnumerable<Adresse>> ObtenirListeAdressesPersonnesACharge(string declaration)
        {
            return this.ObtenirListeModeles<Adresse, string>(declaration, CreerCommandeObtenirAdressePersonneACharge);
        }

        /// <summary>
        /// Builds the dependents' addresses with the same counter scheme as
        /// CreerCommandeObtenirInstancesPersonneACharge, appending '.Adresse' to the key. For
        /// example, 'PAC3.Adresse' sits beside the dependent keyed 'PAC3'.
        /// </summary>
        private DbCommand CreerCommandeObtenirAdressePersonneACharge(string declaration)
        {
            // Selecting rdb$set_context as contexte is what advances the counter from one row to
            // the next. ADRESSEFRANCE is 1 when PAC_RESIDENCEALTERNE is 1 and NULL otherwise. PAYS
            // is always -1 and AdresseNonTrouvee is a smallint 0, so the columns keep the same
            // shape as the declarant addresses.
            var commande = ObtenirCommande(
@"
SELECT  'PAC' || rdb$get_context('USER_TRANSACTION', 'row#') || '.Adresse' 	as CLE, rdb$set_context('USER_TRANSACTION', 'row#', COALESCE(cast(rdb$get_context('USER_TRANSACTION', 'row#') AS integer), 0) + 1) 	as contexte,  	case PAC_RESIDENCEALTERNE when 1 then 1 else null end          AS ADRESSEFRANCE, -1              AS PAYS,  PAC_ADRPARENT_COMMUNE   AS COMMUNE,   null          AS DEPARTEMENT, PAC_ADRPARENT_CODEPOSTAL    AS CP, PAC_ADRPARENT_NOMVOIE    AS NOMVOIE,   PAC_ADRPARENT_NUM AS Num,  null                        AS NumVoie,     null            AS TYPE, NULL           AS NUMAPPT, NULL           AS EtageAppt,    NULL           AS BatimentAppt,    NULL           AS ResidenceAppt,    0   AS NbPiecesAppt,    0  AS Proprietaire,   0 AS Locataire,    0  AS Colocataire,    0   AS Heberge,    NULL             AS EtageAppt,    PAC_ADRPARENT_LIEUDIT  AS LieuDit, PAC_ADRPARENT_COMPLEMENT    AS Complement,    NULL        				AS NomProprietaire,      NULL     				   AS PrenomProprietaire, NULL            			  AS NomColocataire, NULL         				AS PrenomColocataire,     NULL     						AS PrenomProprietaire,     NULL          				AS NomHebergeur,      NULL      					AS PrenomHebergeur,      0                           AS Changement,  NULL                        AS DateDepart,  NULL                        AS DateRetour,  NULL                        AS RepartitionRevenus,  CAST(0 as smallint)      			AS AdresseNonTrouvee,  NULL             AS Titre,  NULL                 AS DATEDEMENAGEMENT FROM PERSACHARGE_@Millesime@ p INNER JOIN DECLARAT_@Millesime@ d on d.CODE_DECLARAT_@Millesime@ = p.CODE_DECLARAT_@Millesime@
where DECL_NOMDECLAR = @NomDeclaration
ORDER BY CODE_PERSACHARGE_@Millesime@
");
            commande.CommandText = commande.CommandText.Replace("@NomDeclaration", this.FormaterNomDeclarationPourRequete(declaration));
            commande.CommandText = commande.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            return commande;

        }



        /// <summary>
        /// Goes through ObtenirModele and not ObtenirListeModeles, so the result holds one
        /// InformationsDeclaration rather than a list.
        /// </summary>
        public BundleResult<InformationsDeclaration> ObtenirInformationsGeneralesDeclaration(string declaration)
        {
            return ObtenirModele<InformationsDeclaration, string>(declaration, this.CreerCommandeObtenirInformationsGeneralesDeclaration);
        }

        /// <summary>
        /// Reads the name and DECL_DECLARATIONAPRODUIRE of the DECLARAT row matching the
        /// declaration.
        /// </summary>
        private DbCommand CreerCommandeObtenirInformationsGeneralesDeclaration(string declaration)
        {
            // The counter is set before it is read, so Cle is normally the incremented value. The
            // text '-1' is used only when the context read returns NULL.
            var commande = ObtenirCommande(
@"SELECT 
 rdb$set_context('USER_TRANSACTION', 'row#', 
 coalesce(cast(rdb$get_context('USER_TRANSACTION', 'row#') as integer), 0) + 1),
 coalesce(rdb$get_context('USER_TRANSACTION', 'row#'), '-1') as Cle
, DECL_NOMDECLAR as Nom, DECL_DECLARATIONAPRODUIRE as DeclarationsProduites from DECLARAT_@Millesime@ where DECL_NOMDECLAR = @NomDeclaration 
");
            commande.CommandText = commande.CommandText.Replace("@NomDeclaration", FormaterNomDeclarationPourRequete(declaration));
            commande.CommandText = commande.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            return commande;
        }

        /// <summary>
        /// Returns the references of the declaration that hold address parts, taken from every
        /// table in the correspondence dictionary.
        /// </summary>
        public BundleResult<IEnumerable<ReferenceDeTypeAdresse>> ObtenirListeReferenceDeTypeAdresse(string declaration)
        {
            return ObtenirListeModeles<ReferenceDeTypeAdresse, string>(declaration, CreerComandeObtenirReferencesDeTypeAdresse);
        }


        /// <summary>
        /// Uses the same union-of-copies construction as CreerCommandeObtenirValeursReference, with
        /// a single SELECT per table. A row is kept when any of LIEUDIT, COMPLEMENT, NUM, NOMVOIE,
        /// CP or DEPARTEMENT is set; NATURE, BP, VILLE or PAYS alone do not qualify it. VILLE is
        /// aliased Commune.
        /// </summary>
        private DbCommand CreerComandeObtenirReferencesDeTypeAdresse(string declaration)
        {

            var sql =
@"
SELECT 
 rdb$set_context('USER_TRANSACTION', 'row#', 
 coalesce(cast(rdb$get_context('USER_TRANSACTION', 'row#') as integer), 0) + 1),
 rdb$get_context('USER_TRANSACTION', 'row#') as Cle,

'@NomClasse' as Declaration,  r.REFERENCE,
    r.LIEUDIT,
    r.COMPLEMENT, r.NUM, r.NATURE, r.NOMVOIE, r.BP, r.CP, r.VILLE as Commune,
    r.DEPARTEMENT, r.PAYS
FROM @NomTable r
inner join DECLARAT_@Millesime@ d on d.CODE_DECLARAT_@Millesime@ = r.code_categorie
where 
d.decl_nomdeclar = @NomDeclaration and 
(
r.LIEUDIT is not null or
r.COMPLEMENT is not null or
r.NUM is not null or
r.NOMVOIE is not null or
r.CP is not null or
r.DEPARTEMENT is not null 
)
";

            // Makes one copy per dictionary entry, separated by union. An empty dictionary gives
            // an empty statement.
            StringBuilder requeteFinale = new StringBuilder();
            foreach (var tableClasse in ParseurDicoDR.BidouillesOutil.DicoCorrespondanceCodeDeclarationNomDeclaration)
            {
                if (requeteFinale.Length > 0)
                {
                    requeteFinale.AppendLine(" union");
                }
                // Only the per-table placeholders are filled at this step.
                requeteFinale.AppendLine(sql
                    .Replace("@NomClasse", tableClasse.Value.Item1, StringComparison.InvariantCulture)
                    .Replace("@NomTable", tableClasse.Value.Item2, StringComparison.InvariantCulture));
            }

            // The declaration name and the millesime are substituted once on the joined text,
            // which covers all copies.
            DbCommand commande = ObtenirCommande(requeteFinale.ToString());
            commande.CommandText = commande.CommandText.Replace("@NomDeclaration", FormaterNomDeclarationPourRequete(declaration));
            commande.CommandText = commande.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            return commande;
        }



        #endregion


        /// <summary>
        /// Turns a declaration name into an SQL string expression and caches it together with its
        /// source, so repeated calls with the same name skip the work. Single quotes are doubled
        /// first. Each configured symbol is then replaced by closing the literal, concatenating the
        /// symbol's configured expression with ||, and reopening the literal. With '€' mapped to
        /// ASCII_CHAR(128), TOTO € gives 'TOTO ' || ASCII_CHAR(128) || ''.
        /// </summary>
        private string FormaterNomDeclarationPourRequete(string source)
        {
            // The cache is rebuilt when it is empty or when the name differs from the one it was
            // built from. A null source reaches source.Replace and throws.
            if (string.IsNullOrEmpty(nomDeclaration) || source != nomDeclarationSource)
            {
                // Doubling quotes keeps a name such as aujourd'hui inside the literal as
                // aujourd''hui.
                var valeurTransformee = source.Replace("'", "''");
                // Symbols are applied one after another to the already transformed text, so a
                // later key is also searched in expressions inserted for earlier ones.
                foreach (var symboleInconnu in this.fournisseurConfigurationFormatageRequete.ObtenirDictionaireSymbolesInconnus())
                {
                    // A key absent from the text gives a one-element array and leaves the value
                    // unchanged.
                    var decomposee = valeurTransformee.Split(symboleInconnu.Key);
                    if (decomposee.Length > 1)
                    {
                        valeurTransformee = decomposee[0];
                        for (int i = 1; i < decomposee.Length; i++)
                        {
                            // Each split point becomes ' || expression || ', so n occurrences add
                            // n concatenations. Adjacent occurrences leave an empty '' between
                            // them, as in '' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''.
                            valeurTransformee += "' || " + symboleInconnu.Value + " || '" + decomposee[i];
                        }

                    }
                }
                // The outer quotes are added last, so a symbol at the start or end of the name
                // yields an empty '' literal at that end.
                nomDeclaration = "'" + valeurTransformee + "'";
                // Storing the source is what lets the check above reuse nomDeclaration on the next
                // call.
                nomDeclarationSource = source;

            }
            // An empty source still produces the two-character literal '', which is non-empty and
            // therefore cached.
            return nomDeclaration;
        }

        /// <summary>
        /// Checks a hard-coded table of names against their expected SQL expressions. It rebuilds
        /// the transformation with '€' and ASCII_CHAR(128) written in the code rather than taken
        /// from the configuration dictionary. It throws on the first mismatch and writes one OK
        /// line to the console per match.
        /// </summary>
        private void TesterFormatageNomDeclaration()
        {
            // Keys are raw names and values are the expected output. The cases cover leading,
            // trailing, repeated and adjacent '€', and names with apostrophes.
            var exemples = new Dictionary<string, string>
            {
                { @"€", @"'' || ASCII_CHAR(128) || ''"},
                { @"€€", @"'' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''"},
                { @"€€€", @"'' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''"},
                { @"€€€€", @"'' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''"},
                { @"TOTO €", @"'TOTO ' || ASCII_CHAR(128) || ''"},
                { @"€TOTO", @"'' || ASCII_CHAR(128) || 'TOTO'"},
                { @"€€TOTO", @"'' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || 'TOTO'"},
                { @"€TOTO €", @"'' || ASCII_CHAR(128) || 'TOTO ' || ASCII_CHAR(128) || ''"},
                { @"TOTO €€", @"'TOTO ' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''"},
                { @"T2TO € TOTO", @"'T2TO ' || ASCII_CHAR(128) || ' TOTO'"},
                { @"T2TO € TOTO  €", @"'T2TO ' || ASCII_CHAR(128) || ' TOTO  ' || ASCII_CHAR(128) || ''"},
                { @"€ T2TO € TOTO  €", @"'' || ASCII_CHAR(128) || ' T2TO ' || ASCII_CHAR(128) || ' TOTO  ' || ASCII_CHAR(128) || ''"},
                { @"123 € T2TO € TOTO  €", @"'123 ' || ASCII_CHAR(128) || ' T2TO ' || ASCII_CHAR(128) || ' TOTO  ' || ASCII_CHAR(128) || ''"},
                { @"€ T2TO € TOTO _ ", @"'' || ASCII_CHAR(128) || ' T2TO ' || ASCII_CHAR(128) || ' TOTO _ '"},
                { @"€€€ aujourd'hui", @"'' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ' aujourd''hui'"},
                { @"€ aujourd'hui €€", @"'' || ASCII_CHAR(128) || ' aujourd''hui ' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''"},
                { @"hier € aujourd'hui €€", @"'hier ' || ASCII_CHAR(128) || ' aujourd''hui ' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''"},
                { @"hier € aujourd'hui €€ et demain € apres-demain", @"'hier ' || ASCII_CHAR(128) || ' aujourd''hui ' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ' et demain ' || ASCII_CHAR(128) || ' apres-demain'"},
                { @"TOTO €€€", @"'TOTO ' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''"},
                { @"T2TO € TOTO  €€", @"'T2TO ' || ASCII_CHAR(128) || ' TOTO  ' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ''"},
                { @"hier € aujourd'hui € et demain €", @"'hier ' || ASCII_CHAR(128) || ' aujourd''hui ' || ASCII_CHAR(128) || ' et demain ' || ASCII_CHAR(128) || ''"},
                { @"€ T2TO € TOTO  €_123", @"'' || ASCII_CHAR(128) || ' T2TO ' || ASCII_CHAR(128) || ' TOTO  ' || ASCII_CHAR(128) || '_123'"},
                { @"€ T2TO €€ TOTO  €_123", @"'' || ASCII_CHAR(128) || ' T2TO ' || ASCII_CHAR(128) || '' || ASCII_CHAR(128) || ' TOTO  ' || ASCII_CHAR(128) || '_123'"},

            };
            string valeurTransformee = string.Empty;
            foreach (var exemple in exemples)
            {
                // Quotes are doubled before splitting, the same order as in
                // FormaterNomDeclarationPourRequete.
                var exempleEchape = exemple.Key.Replace("'", "''");
                var decomposee = exempleEchape.Split('€');
                // Every key in the table contains '€', so each example takes this branch.
                if (decomposee.Length > 1)
                {
                    valeurTransformee = decomposee[0];
                    for (int i = 1; i < decomposee.Length; i++)
                    {
                        // With the separator string given here, '€ T2TO' splits into '' and '
                        // T2TO', giving '' || ASCII_CHAR(128) || ' T2TO' once quoted.
                        valeurTransformee += "' || ASCII_CHAR(128) || '" + decomposee[i];
                    }
                    valeurTransformee = "'" + valeurTransformee + "'";

                }
                else
                {
                    valeurTransformee = exempleEchape;

                }

                // String != compares ordinally, so an extra space or a missing quote is enough to
                // fail.
                if (valeurTransformee != exemple.Value)
                {
                    // The message gives the input, the produced text and the expected text.
                    throw new Exception(string.Format("erreur pour {0} : transformee en {1} au lieu de {2}", exemple.Key, valeurTransformee, exemple.Value));
                }
                Console.WriteLine(string.Format("{0} transformée en {1} => OK", exemple.Key, valeurTransformee));
            }
        }

        /// <summary>
        /// Lets a caller holding several instances pick the one built for a given millesime. An
        /// instance built with 21 answers true only for 21.
        /// </summary>
        public bool SaitTraiter(int millesime)
        {
            return millesimeTraite == millesime;
        }
    }
}
