/*
 * Reads the anomaly settings of the millesime fixed at construction through a command handed to
 * DataStoreBase, and reads the description text of the COMMUN database as it is stored.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Data.DAL;
using SELDANIX.Anomalies.Contrats;
using SELDANIX.Anomalies.Modeles;

namespace SELDANIX.Anomalies.Implementations
{
    /// <summary>
    /// Lit le paramétrage des anomalies (DICO_ANOMALIE_millesime) et la version du paramétrage
    /// (commentaire de la base COMMUN, de la forme "... VERSION=x.y.z").
    /// </summary>
    public class DataStoreParametrageAnomalies : DataStoreBase, IDataStoreParametrageAnomalies
    {
        private readonly int millesimeTraite;

        public DataStoreParametrageAnomalies(int millesime, IFournisseurConfiguration fournisseurConfiguration) : base(fournisseurConfiguration.ObtenirChaineConnnexionCommun(), SgbdEnum.Firebird)
        {
            millesimeTraite = millesime;

            AjouterMappage(typeof(ParametrageAnomalie), null, new List<string>() { nameof(ParametrageAnomalie.Id) });
        }

        public BundleResult<IEnumerable<ParametrageAnomalie>> ObtenirListeParametrage()
        {
            return ObtenirListeModeles<ParametrageAnomalie>(CreerCommandeObtenirListeParametrage);
        }

        public BundleResult<string> ObtenirVersionBDDParametrage()
        {
            // RDB$DATABASE holds a single row, so the query yields one value: the database
            // description, cast to text.
            var description = ExecuterRequeteSqlAvecResultat("SELECT CAST(RDB$DESCRIPTION AS VARCHAR(1000)) FROM RDB$DATABASE");
            // A null or DBNull description gives an empty string rather than null. The query's
            // errors are copied, so a caller should check Erreurs as well as Result.
            var resultat = new BundleResult<string> { Result = Convert.ToString(description.Result, CultureInfo.InvariantCulture) };
            resultat.Erreurs.AddRange(description.Erreurs);
            return resultat;
        }

        public bool SaitTraiter(int millesime)
        {
            return millesimeTraite == millesime;
        }

        private DbCommand CreerCommandeObtenirListeParametrage()
        {
            var dbCommand = ObtenirCommande(@"
SELECT ANO_ID AS Id, ANO_CODEMETIER AS CodeMetier, ANO_DECLARATION AS DeclarationId, ANO_FORMULE AS Formule, ANO_ECRAN AS EcranSource
FROM DICO_ANOMALIE_@Millesime@
");
            // For 2024 the table read is DICO_ANOMALIE_2024; with no WHERE clause, every anomaly
            // of that millesime is returned.
            dbCommand.CommandText = dbCommand.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            return dbCommand;
        }
    }
}
