/*
 * Hosts the TStartup application in an in-memory TestServer for each MSTest test class.
 * ClassInitialize finds the running test class by reflection, walks its base types to the startup
 * type, builds configuration and starts the server. While the host is being built, the service
 * callback stacks dependent test hosts from TIReference attributes. It also collects named
 * controllers from the startup's assemblies. Those services are then registered in
 * CacheAnnuaireService with an HTTP tool bound to the server. ClassCleanup undoes this in reverse.
 * Static state lives per closed generic type, so test classes sharing one TStartup share it.
 */
using Framework.ApiTests;
using Framework.Asp.Controller;
using Framework.Commun.Tools;
using Framework.Security.Base;
using Framework.Session;
using Framework.WebApi;
using Framework.WebApi.Web.Communication.Annuaire;
using Framework.WebApi.Web.Communication.Outil;
using Valvidex.Framework.System.Threading;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Framework.TestsApi
{
    public class ValvidexTestsIntegration<TStartup> : Framework.TestsApi.ValvidexTestsIntegration
        where TStartup : class
    {
        /// <summary>
        /// Test class type matched from TestContext. It is set first in ClassInitialize and read by
        /// the later steps.
        /// </summary>
        static Type _currentType = null;

        //L'assemblies de Startup permet de savoir ou il faut aller pour dissocer les déclarations de routes décteés
        static Type _currentTypeStartup = null;

        /// <summary>
        /// Every registered route is also pushed here, so ClassCleanup can unregister them in
        /// reverse order.
        /// </summary>
        static readonly Stack<Tuple<string, Uri>> _listeDesRoutesDecouvertes = new Stack<Tuple<string, Uri>>();

        static TestServer _server = null;

        /// <summary>
        /// Passed to every directory entry, so calls to discovered services go through the
        /// in-memory server.
        /// </summary>
        static HttpTIApiOutil _apiOutilInterne = null;

        //Cache des url
        static IList<Tuple<string, Uri>> listServices = new List<Tuple<string, Uri>>();

        /// <summary>
        /// Resolved from the server on each access, so it is null before ClassInitialize and after
        /// ClassCleanup.
        /// </summary>
        protected HttpValvidexApiOutil ApiOutil
        {
            get
            {
                return GetService<HttpValvidexApiOutil>();
            }
        }

        #region Gestion de TI dependants
        /// <summary>
        /// Pile des TestsIntegration qui peuvent être chargé à la demande
        /// </summary>
        internal static Stack<DependantTestTI> TestintegrationsDependants { get; private set; } = null;
        #endregion

        /// <summary>
        /// Hides the base method with new, so a derived test class must call it from its own
        /// [ClassInitialize] method.
        /// </summary>
        protected static new void ClassInitialize(TestContext testContext)
        {
            // Looks through non-dynamic assemblies for the type whose full name equals the test
            // class name (ordinal comparison). FirstOrDefault yields null when none matches.
            _currentType = AppDomain.CurrentDomain.GetNotMicrosoftOrSystemAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetTypes())
                .Where(t => t.FullName.Equals(testContext.FullyQualifiedTestClassName, StringComparison.Ordinal)).FirstOrDefault();

            Type ParentTestValvidex = _currentType.BaseType;
            do
            {
                // Constructed generic names keep the backtick arity. For example, FooTests :
                // ValvidexTestsIntegration<Startup> has base name "ValvidexTestsIntegration`1",
                // and GenericTypeArguments[0] is Startup.
                if (ParentTestValvidex.Name.Equals("ValvidexTestsIntegration`1", StringComparison.InvariantCulture)
                    || ParentTestValvidex.Name.Equals("ValvidexTestsIntegration`2", StringComparison.InvariantCulture))
                {
                    _currentTypeStartup = ParentTestValvidex.GenericTypeArguments[0];
                }
                else
                {
                    // Not a match, so climb one more level; the loop ends as soon as a startup
                    // type is set.
                    ParentTestValvidex = ParentTestValvidex.BaseType;
                }
            }
            while (_currentTypeStartup == null);
            if (_currentTypeStartup == null)
            {
                throw new InvalidOperationException("Situation non gérée impossible d'identifier la classe startup ciblé par le test d'intégration");
            }

            Assert.IsNotNull(_currentType);

            ConfigurationBuilder configurationBuilder = new ConfigurationBuilder();

            ChargeAppSettings(configurationBuilder);

            // Added after the JSON files, so these two keys override any value the files give for
            // them.
            configurationBuilder.AddInMemoryCollection(new Dictionary<string, string>()
            {
                { "TestServer", bool.TrueString },
            });
            configurationBuilder.AddInMemoryCollection(new Dictionary<string, string>()
            {
                { "PreferedTypeTransport", TypeTransportEnum.TestServer.ToString() }
            });

            IConfiguration configuration = configurationBuilder.Build();

            _server = new TestServer(new WebHostBuilder()
                .UseConfiguration(configuration)
                .UseStartup<TStartup>()
                .ConfigureServices(ConfigureServices(testContext, configuration))
                .UseEnvironment("Development")
                )
            {
                // The port comes from the counter shared by all instantiations, so each server
                // gets a distinct base URL.
                BaseAddress = new Uri($"http://localhost:" + GetNextPort() + @"/")
            };
            // The tool is built from the server's own services, then bound to the server before
            // the directory entries that reference it are created.
            _apiOutilInterne = new HttpTIApiOutil(configuration, _server.Host.Services.GetService<IHttpContextAccessor>(), _server.Host.Services.GetService<IValvidexSessionAccessor>());
            _apiOutilInterne.LeTestServer(_server);

            // Must follow server construction, because building the host runs the
            // ConfigureServices callback that fills listServices.
            ChargementAnnuaireService();
        }

        /// <summary>
        /// Adds the test class's content-directory appSettings.json first. The working-directory
        /// file is added only when its full path differs, and its keys override the first file's.
        /// </summary>
        private static void ChargeAppSettings(ConfigurationBuilder confBuilder)
        {
            string appSetting = Path.Combine(_currentType.ContentDirectory(), @"appSettings.json");
            if (File.Exists(appSetting))
            {
                confBuilder.AddJsonFile(appSetting);
            }

            //Je cherche s'il y a un appSettings dans le dossier racine
            if (File.Exists("appSettings.json")
                && !Path.GetFullPath("appSettings.json").Equals(appSetting)
                && File.Exists("appSettings.json"))
            {
                confBuilder.AddJsonFile("appSettings.json");
            }
        }

        private static Action<IServiceCollection> ConfigureServices(TestContext testContext, IConfiguration configuration)
        {
            // The closure runs while TestServer builds the host, not when ConfigureServices is
            // called.
            return services =>
            {
                services.AddHttpValvidexServices(configuration);

                ChargementTiDependants(testContext);

                IList<Assembly> mvcCoreBuilder = AutoDecouverteDesRoutes();

                // Each discovered assembly becomes an MVC application part, so its controllers are
                // routable inside the test host.
                IMvcCoreBuilder builder = services.AddMvcCore();
                foreach (var item in mvcCoreBuilder)
                {
                    builder.AddApplicationPart(item);
                }
            };
        }

        /// <summary>
        /// Stacks each test host named by a class-level TIReference attribute, unless its service
        /// is already known over Tcp; only subclasses of ValvidexTestsIntegration qualify.
        /// </summary>
        private static void ChargementTiDependants(TestContext testContext)
        {
            // A fresh stack replaces any previous one for this startup type.
            TestintegrationsDependants = new Stack<DependantTestTI>();
            // ClassAttr keeps only attributes placed on classes, scanned from the test class
            // through an initially empty result list.
            foreach (InfoReflectionAttribute<TIReferenceAttribute> item in Framework.ApiTests.ValvidexTests.AnalyzeAttributs<TIReferenceAttribute>(_currentType, new List<InfoReflectionAttribute<TIReferenceAttribute>>()).Where(i => i.ClassAttr))
            {
                Type typeTiDependant = item.Attr.TypeTIDependant;

                //Si je n'ai pas déjà trouvé une url, c'est que l'assemblies dans lequel j'ai trouvé la route n'a pas pas encore chargé le startup
                if (!CacheAnnuaireService.Instance.Contains(typeTiDependant.Name, TypeTransportEnum.Tcp) && typeTiDependant.IsSubclassOf(typeof(ValvidexTestsIntegration)))
                {
                    // Dependents are disposed in last-in, first-out order by ClassCleanup.
                    TestintegrationsDependants.Push(new DependantTestTI(typeTiDependant, testContext));
                }
            }
        }

        private static void ChargementAnnuaireService()
        {
            //j'inscris les services trouvées
            foreach (Tuple<string, Uri> serviceAndUri in listServices)
            {
                // Every entry is registered as a REST service on the TestServer transport, tied to
                // the internal tool.
                CacheAnnuaireService.Instance.InscrireService(serviceAndUri.Item1, serviceAndUri.Item2, OrigineServiceEnum.VALVIDEX, TypeTransportEnum.TestServer, TechnologieServiceEnum.REST, _apiOutilInterne);
            }
        }

        private static IList<Assembly> AutoDecouverteDesRoutes()
        {
            //Mes assemblies pour [PrivateTypeWebApp]
            List<Assembly> assembliesPourPrivateTypeWebApp = new List<Assembly>();

            //Je parcours les assemblies pour y trouver des Controllers pour créer un annuaire en mémoire
            Assembly assemblyStartup = Assembly.GetAssembly(_currentTypeStartup);
            // Only the startup assembly and its direct references are scanned, not their own
            // references.
            List<AssemblyName> listeDesAssemblies = new List<AssemblyName>() { assemblyStartup.GetName() };
            listeDesAssemblies.AddRange(assemblyStartup.GetReferencedAssemblies());
            foreach (AssemblyName assemblyName in listeDesAssemblies)
            {
                Assembly assemblyTrouve = null;
                try
                {
                    // An assembly that fails to load is skipped silently.
                    assemblyTrouve = Assembly.Load(assemblyName);
                }
                catch
                {
                    //Si l'assemblie n'est pas chargé, j'arrête c'est que je n'utilisais pas
                    continue;
                }

                // Only concrete subclasses of the base controller type are considered.
                IEnumerable<Type> listClassesController = assemblyTrouve.GetTypes().Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(ValvidexController)));
                foreach (Type typeValvidexController in listClassesController)
                {
                    //Si j'ai un nom de service
                    NomServiceAttribute nomServiceAttribute = typeValvidexController.GetCustomAttribute<NomServiceAttribute>();
                    if (nomServiceAttribute != null)
                    {
                        string nomService = nomServiceAttribute.NomService();
                        // The relative URI is the controller type's full name, e.g.
                        // "My.Api.ClientController".
                        Uri uri = new Uri(typeValvidexController.ToString(), UriKind.Relative);

                        //Inscription d'une uri relative
                        listServices.Add(Tuple.Create(nomService, uri));

                        //Pour la désintscription j'ai besoin de connaitre quel sont les routes crées
                        _listeDesRoutesDecouvertes.Push(Tuple.Create(nomService, uri));

                        //Je récupére l'assemblies s'il n'est pas déjà dans la liste
                        if (typeValvidexController.Assembly != _currentType.Assembly
                            && !assembliesPourPrivateTypeWebApp.Contains(typeValvidexController.Assembly))
                        {
                            assembliesPourPrivateTypeWebApp.Add(typeValvidexController.Assembly);
                        }
                    }
                }
            }

            return assembliesPourPrivateTypeWebApp;
        }

        /// <summary>
        /// Tears down in reverse of setup: dependent hosts, then directory routes, then the cache,
        /// tool and server.
        /// </summary>
        protected static new void ClassCleanup()
        {
            if (TestintegrationsDependants != null)
            {
                while (TestintegrationsDependants.TryPop(out DependantTestTI ti))
                {
                    ti.Dispose();
                }
                TestintegrationsDependants = null;
            }

            //je désinscrit les URLs
            while (_listeDesRoutesDecouvertes.TryPop(out Tuple<string, Uri> serviceAndUri))
            {
                CacheAnnuaireService.Instance.DesinscrireService(serviceAndUri.Item1, serviceAndUri.Item2, TypeTransportEnum.TestServer);
            }
            // Cleared so the next test class with this startup does not register stale entries.
            listServices.Clear();

            _apiOutilInterne?.Dispose();
            _server?.Dispose();
            // Nulled so GetService and the properties built on it return null afterwards.
            _server = null;
        }

        //https://stackoverflow.com/questions/52801081/how-to-use-a-dependency-injection-with-nunit-testing-in-net-core-2-2
        protected static T GetService<T>()
            where T : class
        {
            // Returns null before ClassInitialize or after ClassCleanup, instead of throwing.
            if (_server == null)
            {
                return null;
            }
            using (IServiceScope scope = _server.Host.Services.CreateScope())
            {
                // GetRequiredService throws when T is not registered in the host.
                return scope.ServiceProvider.GetRequiredService<T>();
            }
        }

        /// <summary>
        /// Each access resolves the ambient user accessor from the server anew.
        /// </summary>
        protected Utilisateur UtilisateurTest
        {
            get
            {
                return GetService<IGenericAmbientContextAccessor<Utilisateur>>().ContextValue;
            }
            set
            {
                GetService<IGenericAmbientContextAccessor<Utilisateur>>().ContextValue = value;
            }
        }

        protected ContexteApplicatif ContexteApplicatifTest
        {
            get
            {
                return GetService<IGenericAmbientContextAccessor<ContexteApplicatif>>().ContextValue;
            }
            set
            {
                GetService<IGenericAmbientContextAccessor<ContexteApplicatif>>().ContextValue = value;
            }
        }

        [TestInitialize]
        public override void TestInitialize()
        {
            // Every test starts with the fake user and context, and TestCleanUp resets both to
            // null.
            UtilisateurTest = FakeInstancesHelper.FakeUtilisateur;
            ContexteApplicatifTest = FakeInstancesHelper.FakeContexteApplicatif;
        }

        [TestCleanup]
        public override void TestCleanUp()
        {
            UtilisateurTest = null;
            ContexteApplicatifTest = null;
        }        
    }

    public abstract class ValvidexTestsIntegration : ValvidexTests
    {
        /// <summary>
        /// Static in the non-generic base, so one counter serves every TStartup instantiation.
        /// </summary>
        static int _port = 30000;

        protected static int GetNextPort()
        {
            // Post-increment: the first call returns 30000, the next 30001.
            return _port++;
        }

        public abstract void TestCleanUp();
        public abstract void TestInitialize();
    }
}
