/*
 * Reads, for one millesime, every list name and the references it contains from a Firebird
 * database, mapping each joined row onto ParametrageListe and ReferenceDansListe models. The
 * constructor fixes the millesime and registers column mappings, ObtenirTousLesParametrageListe
 * passes the command builder to the base class, and SaitTraiter lets a caller pick this store by
 * millesime.
 */
using System;
using System.Collections.Generic;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Data;
using Framework.Data.DAL;
using ParseurDicoDR;
using SELDANIX.Anomalies.Contrats;

namespace SELDANIX.Anomalies.Implementations
{
    public class DataStoreParametrageListes : DataStoreBase, IDataStoreParametrageListes, IStrategieMillesime
    {
        private int millesimeTraite;

        public DataStoreParametrageListes(int millesime, IFournisseurConfiguration fournisseurConfiguration) : base(fournisseurConfiguration.ObtenirChaineConnnexionCommun(), SgbdEnum.Firebird)
        {
            millesimeTraite = millesime;

            // The aliases in the query must match these column names, and Cle is registered as
            // each model's key.
            AjouterMappage(typeof(ParametrageListe), new Dictionary<string, string>() { { "ParametrageListeCle", nameof(ParametrageListe.Cle) }, { "ParametrageListeNom", nameof(ParametrageListe.Nom) } }, new List<string>() { nameof(ParametrageListe.Cle) });
            AjouterMappage(typeof(ReferenceDansListe), new Dictionary<string, string>() { { "ReferenceDansListeCle", nameof(ReferenceDansListe.Cle) }, { "ReferenceDansListeNom", nameof(ReferenceDansListe.Nom) } }, new List<string>() { nameof(ReferenceDansListe.Cle) });
        }
        public BundleResult<IEnumerable<ParametrageListe>> ObtenirTousLesParametrageListe()
        {
            return ObtenirListeModeles<ParametrageListe>(CreerCommandeObtenirTousLesParametragesDeListe);
        }

        public bool SaitTraiter(int millesime)
        {
            return millesimeTraite == millesime;
        }

        private System.Data.Common.DbCommand CreerCommandeObtenirTousLesParametragesDeListe()
        {
            // A counter kept in a transaction context variable is raised once per row to give each
            // reference its key, while hashing the list name gives all rows of one list the same
            // list key.
            var dbCommand = ObtenirCommande(@"
SELECT 	rdb$get_context('USER_TRANSACTION', 'row#') as ReferenceDansListeCle,
 rdb$set_context('USER_TRANSACTION', 'row#', 
 coalesce(cast(rdb$get_context('USER_TRANSACTION', 'row#') as integer), 0) + 1),
hash(Liste_NOM) as ParametrageListeCle, LISTE_NOM as ParametrageListeNom, d.SF_REFERENCE as ReferenceDansListeNom
FROM DICO_LISTE_@Millesime@ l
inner join dico_liste_sf_@Millesime@ c on c.CODE_DICO_LISTE_@Millesime@ = l.CODE_DICO_LISTE_@Millesime@
inner join dico_sf_@Millesime@ d on d.CODE_DICO_SF_@Millesime@ = c.CODE_DICO_SF_@Millesime@
");

            // Table names end with the millesime, so it is spliced into the text; for millesime
            // 24, DICO_LISTE_@Millesime@ becomes DICO_LISTE_24.
            dbCommand.CommandText = dbCommand.CommandText.Replace("@Millesime@", millesimeTraite.ToString());

            return dbCommand;
        }
    }
}
