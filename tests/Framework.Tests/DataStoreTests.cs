/*
 * Integration tests of DataStoreBase against a real Firebird database. A class fixture creates a
 * fresh database with three tables and drops it afterwards, and a sample ClientDataStore maps
 * result columns to three models. The tests write raw SQL through the store and read the rows back
 * through mapped queries, checking joined child lists, composite keys, reads by column name, the
 * refusal of model writes and the rollback of an uncompleted transaction scope. Two more tests
 * drive UnitOfWorkFilter with stub controllers and check how AddDataStoresAsServices registers the
 * store.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Transactions;
using FirebirdSql.Data.FirebirdClient;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Data.DAL;
using Framework.WebApi;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Valvidex.Framework.Commun;
using Xunit;

namespace Framework.Tests
{
    public class Commande
    {
        public long Id { get; set; }

        public decimal Montant { get; set; }
    }

    public class Client
    {
        public long Id { get; set; }

        public string Nom { get; set; }

        public List<Commande> Commandes { get; set; }
    }

    public class Ligne
    {
        public int Id { get; set; }

        public int Code { get; set; }

        public IList<Commande> Commandes { get; set; }
    }

    public interface IClientDataStore
    {
    }

    /// <summary>
    /// A DataStore of clients and their orders over a Firebird database.
    /// </summary>
    public class ClientDataStore : DataStoreBase, IClientDataStore
    {
        public ClientDataStore(IValvidexConfigurationService configuration) : base(configuration)
        {
            // Each mapping ties result column names to properties and names the key properties.
            // Rows sharing the same key values build one model, which is how the joined client
            // query yields one Client per ID with its orders gathered.
            AjouterMappage(typeof(Client), new Dictionary<string, string> { { "ID_CLIENT", nameof(Client.Id) }, { "NOM_CLIENT", nameof(Client.Nom) } }, new List<string> { nameof(Client.Id) });
            AjouterMappage(typeof(Commande), new Dictionary<string, string> { { "ID_COMMANDE", nameof(Commande.Id) }, { "MONTANT", nameof(Commande.Montant) } }, new List<string> { nameof(Commande.Id) });
            // Ligne is keyed on both Id and Code, so two rows with equal Code but different Id
            // stay two models.
            AjouterMappage(typeof(Ligne), new Dictionary<string, string> { { "ID_LIGNE", nameof(Ligne.Id) }, { "CODE_LIGNE", nameof(Ligne.Code) } }, new List<string> { nameof(Ligne.Id), nameof(Ligne.Code) });
        }

        public BundleResult<IEnumerable<Ligne>> ObtenirLignes() => ObtenirListeModeles<Ligne>(() => ObtenirCommande("SELECT ID AS ID_LIGNE, CODE AS CODE_LIGNE FROM LIGNE"));

        /// <summary>
        /// A line read by its own mapper, its columns in the order given.
        /// </summary>
        public BundleResult<Ligne> ObtenirLigne(int id, string colonnes) => ObtenirModele<Ligne, int>(id, identifiant =>
        {
            // The column list goes into the SQL as given, so the caller picks the column order
            // that the read test varies.
            var commande = ObtenirCommande("SELECT " + colonnes + " FROM LIGNE WHERE ID = @id");
            AjouterParametreCommande(commande, "@id", AgnosticDbTypeEnum.DbInt, identifiant);
            return commande;
        }, lecteur => lecteur.Read() ? ConvertToObject<Ligne>(lecteur) : null);

        /// <summary>
        /// The LEFT JOIN keeps clients without orders, whose order columns come back null. ORDER BY
        /// keeps each client's rows together and its orders sorted by ID.
        /// </summary>
        public BundleResult<IEnumerable<Client>> ObtenirClients() => ObtenirListeModeles<Client>(() => ObtenirCommande(
            "SELECT c.ID AS ID_CLIENT, c.NOM AS NOM_CLIENT, o.ID AS ID_COMMANDE, o.MONTANT FROM CLIENT c LEFT JOIN COMMANDE o ON o.CLIENT_ID = c.ID ORDER BY c.ID, o.ID"));

        /// <summary>
        /// The reader callback returns null when no row comes back, which the test relies on for an
        /// unknown ID.
        /// </summary>
        public BundleResult<Client> ObtenirClient(long id) => ObtenirModele<Client, long>(id, identifiant =>
        {
            var commande = ObtenirCommande("SELECT ID AS ID_CLIENT, NOM AS NOM_CLIENT FROM CLIENT WHERE ID = @id");
            AjouterParametreCommande(commande, "@id", AgnosticDbTypeEnum.DbBigInt, identifiant);
            return commande;
        }, lecteur => lecteur.Read() ? ConvertToObject<Client>(lecteur) : null);

        /// <summary>
        /// Builds the insert command for a client, but on Firebird the test expects AjouterModele
        /// to refuse with NotSupportedException.
        /// </summary>
        public BundleResult<Client> AjouterClient(Client client) => AjouterModele(client, c =>
        {
            var commande = ObtenirCommande("INSERT INTO CLIENT (ID, NOM) VALUES (@id, @nom)");
            AjouterParametreCommande(commande, "@id", AgnosticDbTypeEnum.DbBigInt, c.Id);
            AjouterParametreCommande(commande, "@nom", AgnosticDbTypeEnum.DbVarChar, c.Nom);
            return new List<DbCommand> { commande };
        });

        /// <summary>
        /// Convert.ToInt64 accepts whichever numeric type the provider returns for COUNT(*).
        /// </summary>
        public long CompterClients() => Convert.ToInt64(ExecuterRequeteSqlAvecResultat("SELECT COUNT(*) FROM CLIENT").Result);
    }

    public class ControleurAvecUniteDeTravail : Controller
    {
    }

    /// <summary>
    /// With this attribute, the filter test expects the action to run with no ambient transaction.
    /// </summary>
    [SkipUnitOfWork]
    public class ControleurSansUniteDeTravail : Controller
    {
    }

    /// <summary>
    /// A Firebird test database on the server that 003_SELDANIX/scripts/firebird.sh sets up.
    /// </summary>
    public sealed class BaseFirebird : IDisposable
    {
        /// <summary>
        /// Each fixture gets its own database file named by a fresh GUID, so runs do not collide,
        /// and overwrite replaces any file of the same name.
        /// </summary>
        public BaseFirebird()
        {
            ConnectionString = "User=SYSDBA;Password=masterkey;DataSource=127.0.0.1;Port=30052;Database=/var/lib/firebird/3.0/data/seldanix/FRAMEWORK_" + Guid.NewGuid().ToString("N") + ".FDB;Charset=UTF8";
            FbConnection.CreateDatabase(ConnectionString, overwrite: true);
            using (var connexion = new FbConnection(ConnectionString))
            {
                connexion.Open();
                // LIGNE has no primary key, so the store's composite mapping key is what tells its
                // rows apart.
                foreach (var ddl in new[] { "CREATE TABLE CLIENT (ID BIGINT NOT NULL PRIMARY KEY, NOM VARCHAR(50))",
                                            "CREATE TABLE COMMANDE (ID BIGINT NOT NULL PRIMARY KEY, CLIENT_ID BIGINT NOT NULL, MONTANT DECIMAL(10,2))",
                                            "CREATE TABLE LIGNE (ID INTEGER NOT NULL, CODE INTEGER NOT NULL)" })
                {
                    new FbCommand(ddl, connexion).ExecuteNonQuery();
                }
            }
        }

        public string ConnectionString { get; }

        /// <summary>
        /// Every call builds a new store over the same database from an in-memory configuration
        /// holding the connection string under ConnectionStrings:Valvidex and Firebird as Sgbd.
        /// </summary>
        public ClientDataStore Store() => new ClientDataStore(new ValvidexConfigurationServiceFile(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            { "ConnectionStrings:Valvidex", ConnectionString },
            { "Sgbd", "Firebird" }
        }).Build()));

        public void Dispose()
        {
            // Pooled connections stay attached to the database, so the pools are cleared first to
            // let DropDatabase remove it.
            FbConnection.ClearAllPools();
            FbConnection.DropDatabase(ConnectionString);
        }
    }

    /// <summary>
    /// IClassFixture gives all tests of this class one BaseFirebird, created before the first and
    /// disposed after the last, so rows written by one test remain for the others.
    /// </summary>
    public class DataStoreTests : IClassFixture<BaseFirebird>
    {
        private readonly BaseFirebird baseFirebird;

        public DataStoreTests(BaseFirebird baseFirebird)
        {
            this.baseFirebird = baseFirebird;
        }

        [Fact]
        public void LeStoreLitEtEcritSurFirebird()
        {
            var store = baseFirebird.Store();
            var ecrits = store.ExecuterRequeteSql(new List<string>
            {
                "INSERT INTO CLIENT (ID, NOM) VALUES (1, 'Durand')",
                "INSERT INTO CLIENT (ID, NOM) VALUES (2, 'Martin')",
                "INSERT INTO COMMANDE (ID, CLIENT_ID, MONTANT) VALUES (10, 1, 12.50)",
                "INSERT INTO COMMANDE (ID, CLIENT_ID, MONTANT) VALUES (11, 1, 7.25)"
            });
            // The list overload returns one affected-row count per statement, in statement order.
            Assert.Equal(new[] { 1, 1, 1, 1 }, ecrits.Result);

            var clients = store.ObtenirClients().Result.OrderBy(c => c.Id).ToList();
            Assert.Equal(new[] { "Durand", "Martin" }, clients.Select(c => c.Nom));
            Assert.Equal(new[] { 12.50m, 7.25m }, clients[0].Commandes.Select(c => c.Montant));
            // The second client has no order, so the null join columns must give an empty list
            // rather than a Commande.
            Assert.Empty(clients[1].Commandes);

            Assert.Equal("Martin", store.ObtenirClient(2).Result.Nom);
            Assert.Null(store.ObtenirClient(3).Result);
            Assert.Equal(2, store.CompterClients());
        }

        [Fact]
        public void LesLignesSontLuesSelonLeursClesEtLeursColonnes()
        {
            var store = baseFirebird.Store();
            store.ExecuterRequeteSql(new List<string> { "INSERT INTO LIGNE (ID, CODE) VALUES (1, 1000000000)", "INSERT INTO LIGNE (ID, CODE) VALUES (2, 1000000000)" });

            // Two composite keys that share a large second member stay two lines; the list typed
            // by its interface is left as it is.
            Assert.Equal(new[] { 1, 2 }, store.ObtenirLignes().Result.Select(l => l.Id).OrderBy(i => i));
            // A mapper reads its own columns, whatever the order of an earlier read.
            Assert.Equal(1000000000, store.ObtenirLigne(1, "ID AS ID_LIGNE, CODE AS CODE_LIGNE").Result.Code);
            Assert.Equal(1000000000, store.ObtenirLigne(2, "CODE AS CODE_LIGNE, ID AS ID_LIGNE").Result.Code);
        }

        [Fact]
        public void LesEcrituresDeModelesSontRefuseesSurFirebird()
        {
            // Model writes through AjouterModele are refused on Firebird even though raw SQL
            // writes succeed.
            Assert.Throws<NotSupportedException>(() => baseFirebird.Store().AjouterClient(new Client { Id = 5, Nom = "Refus" }));
        }

        [Fact]
        public void UneUniteDeTravailNonTermineeAnnuleLesEcritures()
        {
            var store = baseFirebird.Store();
            // This scope is disposed without Complete, so its insert is rolled back. The next
            // scope completes and keeps its row.
            using (UnitOfWorkHelper.ObtenirInstanceTransactionScope(false))
            {
                store.ExecuterRequeteSql("INSERT INTO CLIENT (ID, NOM) VALUES (100, 'Annule')");
            }
            using (var unite = UnitOfWorkHelper.ObtenirInstanceTransactionScope(false))
            {
                store.ExecuterRequeteSql("INSERT INTO CLIENT (ID, NOM) VALUES (101, 'Garde')");
                unite.Complete();
            }

            Assert.Null(store.ObtenirClient(100).Result);
            Assert.Equal("Garde", store.ObtenirClient(101).Result.Nom);
        }

        private static async Task<Transaction> Executer(Type controleur, Exception exception)
        {
            // The ControllerActionDescriptor carries the controller type, which lets the filter
            // see whether SkipUnitOfWork is set.
            var contexte = new ActionContext(new DefaultHttpContext(), new RouteData(), new ControllerActionDescriptor { ControllerTypeInfo = controleur.GetTypeInfo() });
            Transaction transaction = null;
            await new UnitOfWorkFilter().OnActionExecutionAsync(
                new ActionExecutingContext(contexte, new List<IFilterMetadata>(), new Dictionary<string, object>(), null),
                () =>
                {
                    // The delegate stands in for the action. It captures the ambient transaction,
                    // null when the filter opened none, and reports the given exception as the
                    // outcome, where null means success.
                    transaction = Transaction.Current?.Clone();
                    return Task.FromResult(new ActionExecutedContext(contexte, new List<IFilterMetadata>(), null) { Exception = exception });
                });
            return transaction;
        }

        [Fact]
        public async Task LeFiltreEnglobeOuNonLActionDansUneTransaction()
        {
            // A successful action ends committed, a failing one aborted, and a controller marked
            // SkipUnitOfWork runs without any ambient transaction.
            var reussie = await Executer(typeof(ControleurAvecUniteDeTravail), null);
            Assert.Equal(TransactionStatus.Committed, reussie.TransactionInformation.Status);

            var echouee = await Executer(typeof(ControleurAvecUniteDeTravail), new InvalidOperationException());
            Assert.Equal(TransactionStatus.Aborted, echouee.TransactionInformation.Status);

            Assert.Null(await Executer(typeof(ControleurSansUniteDeTravail), null));
        }

        [Fact]
        public void LesDataStoresSontEnregistresParLeurInterface()
        {
            var services = new ServiceCollection();
            // AddApplicationPart makes the test assembly visible to AddDataStoresAsServices, which
            // must register the store exactly once under its interface, with a scoped lifetime.
            services.AddMvc().AddApplicationPart(typeof(ClientDataStore).Assembly).AddDataStoresAsServices();

            var enregistrement = Assert.Single(services, s => s.ServiceType == typeof(IClientDataStore));
            Assert.Equal(typeof(ClientDataStore), enregistrement.ImplementationType);
            Assert.Equal(ServiceLifetime.Scoped, enregistrement.Lifetime);
        }
    }
}
