/*
 * Configures the web host of the anomaly evaluator: the host builds Startup with its
 * configuration, calls ConfigureServices to fill the dependency container, then calls Configure to
 * assemble the HTTP pipeline. ConfigureServices registers node builders as singletons, the
 * Evaluateur and its node visitors as per-request scoped services, and the data stores and
 * providers behind them. Parametrisation, compiled formulas and configuration are singletons
 * shared by every request. Value stores and value providers are scoped, so one request's
 * evaluator, visitors and value providers share the same instances. Configure then adds exception
 * handling, dated file logging, static files and MVC, in that order.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ParseurDicoDR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration.Json;
using Framework.WebApi;

using SELDANIX.Anomalies.Contrats;
using SELDANIX.Anomalies.Implementations;
using Framework;
using SELDANIX;


namespace SELDANIX.Anomalies
{
    /// <summary>
    /// Classe <see cref="Startup"/> pour l'application "Evaluateur des anomalies"
    /// </summary>
    public class Startup
    {
		/// <summary>
		/// propriete publique pour la configuration d'evaluateur des anomalies
		/// </summary>
        public IConfiguration Configuration
        {
            // Get-only, so it can only be assigned in the constructor; ConfigureServices reads it
            // at the end to register the Valvidex HTTP services and bind the
            // ConnexionCommunReference options.
            get;
        }

		/// <summary>
		/// constructeur public de configuration
		/// </summary>
		/// <param name="configuration"></param>
        public Startup(IConfiguration configuration)
        {
            // The host passes in the configuration it has already loaded; it is kept here so
            // ConfigureServices can use it later.
            Configuration = configuration;
        }

		/// <summary>
		/// service pour l'execution de l'evaluateur des anomalies 
		/// </summary>
		/// <param name="services"></param>
        public void ConfigureServices(IServiceCollection services)
        {
            // Parseur DicoDR avec NoeudBuilder necessaire pour le deserializer
            services.AddSingleton<INoeudBuilder, NoeudFonctionSommeCasesBuilder>(provider => new NoeudFonctionSommeCasesBuilder(2019, provider.GetServices<IFournisseurParametrageListe>(), provider.GetServices<IFournisseurParametrageReferences>(), provider.GetService<IFournisseurFormulesCompilees>()));
            // Every builder is registered under the same INoeudBuilder interface, so
            // GetServices<INoeudBuilder> returns all of them in the order of these lines. The
            // factory lambdas run only on first resolution, once each, since they are singletons.
            // They take the parametrisation providers as sequences (all registrations) but
            // IFournisseurFormulesCompilees through GetService, which returns the last one
            // registered.
            services.AddSingleton<INoeudBuilder, NoeudFonctionNbCasesSaisiesBuilder>(provider => new NoeudFonctionNbCasesSaisiesBuilder(2019, provider.GetServices<IFournisseurParametrageListe>(), provider.GetServices<IFournisseurParametrageReferences>()));
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstRempliBuilder>(provider => new NoeudFonctionEstRempliBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>()));
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstNonRempliBuilder>(provider => new NoeudFonctionEstNonRempliBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>()));
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstRempliAdresseBuilder>(provider => new NoeudFonctionEstRempliAdresseBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>(), provider.GetService<IFournisseurFormulesCompilees>()));
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstNonRempliAdresseBuilder>(provider => new NoeudFonctionEstNonRempliAdresseBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>(), provider.GetService<IFournisseurFormulesCompilees>()));
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstAdresseNonVideBuilder>(provider => new NoeudFonctionEstAdresseNonVideBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>(), provider.GetService<IFournisseurFormulesCompilees>()));
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstAdresseVideBuilder>(provider => new NoeudFonctionEstAdresseVideBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>(), provider.GetService<IFournisseurFormulesCompilees>()));
            // Builders registered without a factory are built by the container through their
            // constructor, so every constructor parameter must itself be resolvable from this
            // collection.
            services.AddSingleton<INoeudBuilder, NoeudFonctionCommuneInvalideBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudArgumentVariableBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudVariableBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudUnaireBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudTauxBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudSiAlorsResultatSinonResultatBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudSiAlorsResultatSinonExpressionBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudSiAlorsResultatBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudSiAlorsExpressionSinonExpressionBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudInstructionBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionAnneeBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionMoisBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionJourBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionDiffAnneeBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionAnneeReferenceBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionDateReferenceBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionInstanceExisteBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionSirenInvalideBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionSiretInvalideBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionPrenomInvalideBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionPrenomValideBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionLocationInvalideBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionNomInvalideBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionNomValideBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionDateBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionValBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionChaineBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstNonCocheReferenceBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstNonCocheReferenceSansParentheseBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstCocheReferenceSansParentheseBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionEstCocheReferenceBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionDeclarationNonProduiteBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionDeclarationProduiteBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudFonctionBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudEtatElementBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudConstanteBuilder>();
            services.AddSingleton<INoeudBuilder, NoeudBinaireBuilder>();
            // Like the builders above, this one takes the shared reference parametrisation and
            // compiled formulas, created on first use.
            services.AddSingleton<INoeudBuilder, NoeudFonctionPaysSelectionneBuilder>(provider => new NoeudFonctionPaysSelectionneBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>(), provider.GetService<IFournisseurFormulesCompilees>()));
            // Takes only the reference parametrisation; the CRUD builders need no compiled
            // formulas.
            services.AddSingleton<INoeudBuilder, NoeudFonctionNombreDetailCrudBuilder>(provider => new NoeudFonctionNombreDetailCrudBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>()));
            services.AddSingleton<INoeudBuilder, NoeudFonctionTotalCrudBuilder>(provider => new NoeudFonctionTotalCrudBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>()));

            // The reference and link builders are registered last, so they come last in the
            // INoeudBuilder sequence; moving these lines changes their position in it.
            services.AddSingleton<INoeudBuilder, NoeudReferenceBuilder>(provider => new NoeudReferenceBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>(), provider.GetService<IFournisseurFormulesCompilees>()));
            services.AddSingleton<INoeudBuilder, NoeudLienBuilder>(provider => new NoeudLienBuilder(2019, provider.GetServices<IFournisseurParametrageReferences>(), provider.GetService<IFournisseurFormulesCompilees>()));

            // Scoped, so each request scope gets its own Evaluateur, built with that scope's value
            // providers and visitors. GetServices<IFournisseurValeurs> yields a one-element
            // sequence holding the FournisseurValeursDR registered below. The visitors are
            // resolved when the factory runs, so registering them after this line still works.
            services.AddScoped<IEvaluateur>(provider
                => new Evaluateur(2019,
                    provider.GetServices<IFournisseurValeurs>()
                    , provider.GetServices<IFournisseurParametrageReferences>()
                    , provider.GetService<IFournisseurFormulesCompilees>()
                    , provider.GetService<IFournisseurValeursCrud>()
                    , provider.GetServices<IVisiteurNoeud>()
                )
            );

            // Visitors are scoped, giving a fresh set per request. The order of these
            // registrations is the order in which the Evaluateur receives them in its
            // IVisiteurNoeud sequence.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionAnneeReference>();
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionDateReference>();
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionInstanceExiste>();
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionDeclarationNonProduite>();
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionDeclarationProduite>();
            // Within one scope, GetService<IFournisseurValeurs> returns the same
            // FournisseurValeursDR instance the Evaluateur receives. This visitor therefore reads
            // from the same value provider.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudReferenceCalculee>(provider => new VisiteurNoeudReferenceCalculee(2019, provider.GetService<IFournisseurValeurs>(), provider.GetService<IFournisseurFormulesCompilees>()));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudEtatElement>();
            // A factory is needed because the constructor takes the integer argument, which the
            // container cannot supply by itself.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudSiAlorsResultat>(provider => new VisiteurNoeudSiAlorsResultat(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudConstante>();
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudInstructionSimple>(provider => new VisiteurNoeudInstructionSimple(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudVariable>();
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudReferenceSaisie>();


            #region operations unaires
            // The unary and conditional visitors each take only the integer argument.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationUnaireNon>(provider => new VisiteurNoeudOperationUnaireNon(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationUnaireMoins>(provider => new VisiteurNoeudOperationUnaireMoins(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudSiAlorsResultatSinonResultat>(provider => new VisiteurNoeudSiAlorsResultatSinonResultat(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudSiAlorsResultatSinonExpression>(provider => new VisiteurNoeudSiAlorsResultatSinonExpression(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudSiAlorsExpressionSinonExpression>(provider => new VisiteurNoeudSiAlorsExpressionSinonExpression(2019));

            #endregion

            #region functions
            // Built by the container through its constructor, with no integer argument.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionSituationDeces>();
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionEstRempli>(provider => new VisiteurNoeudFonctionEstRempli(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionChaine>(provider => new VisiteurNoeudFonctionChaine(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionVal>(provider => new VisiteurNoeudFonctionVal(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionDate>(provider => new VisiteurNoeudFonctionDate(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionNomValide>(provider => new VisiteurNoeudFonctionNomValide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionNomInvalide>(provider => new VisiteurNoeudFonctionNomInvalide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionPrenomInvalide>(provider => new VisiteurNoeudFonctionPrenomInvalide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionPrenomValide>(provider => new VisiteurNoeudFonctionPrenomValide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionSiretInvalide>(provider => new VisiteurNoeudFonctionSiretInvalide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionSirenInvalide>(provider => new VisiteurNoeudFonctionSirenInvalide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionAnnee>(provider => new VisiteurNoeudFonctionAnnee(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionMois>(provider => new VisiteurNoeudFonctionMois(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionJour>(provider => new VisiteurNoeudFonctionJour(2019));
            // Shares the scope's FournisseurValeursDR with the Evaluateur, so cell counts see the
            // same values.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionNbCasesSaisies>(provider => new VisiteurNoeudFonctionNbCasesSaisies(2019, provider.GetService<IFournisseurValeurs>()));
            // Same shared value provider as the count visitor above.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionSommeCases>(provider => new VisiteurNoeudFonctionSommeCases(2019, provider.GetService<IFournisseurValeurs>()));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionEstNonRempli>(provider => new VisiteurNoeudFonctionEstNonRempli(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionDiffAnnee>(provider => new VisiteurNoeudFonctionDiffAnnee(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionTotalCrud>(provider => new VisiteurNoeudFonctionTotalCrud(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionDotationAAJ1>(provider => new VisiteurNoeudFonctionDotationAAJ1(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationUnaireEstCoche>(provider => new VisiteurNoeudOperationUnaireEstCoche(2019));
            // Receives the CRUD value providers as a sequence, which holds one
            // FournisseurValeursCrud per scope.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionNombreDetailCrud>(provider => new VisiteurNoeudFonctionNombreDetailCrud(2019, provider.GetServices<IFournisseurValeursCrud>()));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationUnaireEstNonCoche>(provider => new VisiteurNoeudOperationUnaireEstNonCoche(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionEstRempliAdresse>(provider => new VisiteurNoeudFonctionEstRempliAdresse(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionEstNonRempliAdresse>(provider => new VisiteurNoeudFonctionEstNonRempliAdresse(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionEstAdresseVide>(provider => new VisiteurNoeudFonctionEstAdresseVide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionEstAdresseNonVide>(provider => new VisiteurNoeudFonctionEstAdresseNonVide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionLocationInvalide>(provider => new VisiteurNoeudFonctionLocationInvalide(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionPaysSelectionne>(provider => new VisiteurNoeudFonctionPaysSelectionne(2019));


            // Two instances of the same visitor type are registered with different arguments. The
            // IVisiteurNoeud sequence contains both, this one first.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionCommuneInvalide>(provider => new VisiteurNoeudFonctionCommuneInvalide(1789));
            // The second instance follows the first in the sequence.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudFonctionCommuneInvalide>(provider => new VisiteurNoeudFonctionCommuneInvalide(2019));

            #endregion

            #region operations binaires
            // Binary operator visitors each receive the integer argument through their factory.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireAddition>(provider => new VisiteurNoeudOperationBinaireAddition(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireSoustraction>(provider => new VisiteurNoeudOperationBinaireSoustraction(2019));
            // As with VisiteurNoeudFonctionCommuneInvalide, two multiplication visitors are
            // registered. The sequence holds both, the 1789 instance before the 2019 one.
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireMultiplication>(provider => new VisiteurNoeudOperationBinaireMultiplication(1789));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireMultiplication>(provider => new VisiteurNoeudOperationBinaireMultiplication(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireDivision>(provider => new VisiteurNoeudOperationBinaireDivision(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireDifferent>(provider => new VisiteurNoeudOperationBinaireDifferent(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireEgal>(provider => new VisiteurNoeudOperationBinaireEgal(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireInferieur>(provider => new VisiteurNoeudOperationBinaireInferieur(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireInferieurOuEgal>(provider => new VisiteurNoeudOperationBinaireInferieurOuEgal(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireSuperieur>(provider => new VisiteurNoeudOperationBinaireSuperieur(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireSuperieurOuEgal>(provider => new VisiteurNoeudOperationBinaireSuperieurOuEgal(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireEtLogique>(provider => new VisiteurNoeudOperationBinaireEtLogique(2019));
            services.AddScoped<IVisiteurNoeud, VisiteurNoeudOperationBinaireOuLogique>(provider => new VisiteurNoeudOperationBinaireOuLogique(2019));

            #endregion

            // The instance is created right here, while services are registered, and one object is
            // shared by every request. The container does not dispose instances handed to it this
            // way. FournisseurValeursDR receives it.
            services.AddSingleton<IBlowFish>(new BlowFish("BLOWFISH_KEY_PLACEHOLDER"));

            // Transient: a new instance for every resolution.
            services.AddTransient<IFournisseurConfigurationSurveillance, FournisseurConfigurationSurveillance>();
            //------------------------------------------------------------------------------------------------------------------------------
            // Providers et stores pour les calculettes
            //------------------------------------------------------------------------------------------------------------------------------
            services.AddSingleton<IFournisseurConfigurationFormatageRequete, FournisseurConfigurationFormatageRequete>();


            // PARSEUR : Fournisseurs de parametrage, de configuration, de formules compilees
            services.AddScoped<IContexteExecution, ContexteExecution>();
            // Scoped CRUD store, built with the singleton IFournisseurConfiguration registered at
            // the end of this method.
            services.AddScoped<IDataStoreCrud, DataStoreCrud>(provider => new DataStoreCrud(2019, provider.GetService<IFournisseurConfiguration>()));
            // Wraps the CRUD stores, taken as a sequence, which currently holds the single
            // DataStoreCrud of the scope.
            services.AddScoped<IFournisseurValeursCrud, FournisseurValeursCrud>(
                provider => new FournisseurValeursCrud(2019,
                    provider.GetServices<IDataStoreCrud>()
                )
            );
            // DataStoreValeurs is registered twice, under two interfaces and through separate
            // factories. Each scope therefore holds two distinct DataStoreValeurs objects built
            // with identical arguments.
            services.AddScoped<IDataStoreValeurs, DataStoreValeurs>(
                    provider => new DataStoreValeurs(2019, provider.GetService<IFournisseurConfiguration>(), provider.GetService<IFournisseurConfigurationFormatageRequete>())
            );
            // This second registration feeds the out-of-dictionary store sequence of
            // FournisseurValeursDR.
            services.AddScoped<IDataStoreValeursHorsDico, DataStoreValeurs>(
                    provider => new DataStoreValeurs(2019, provider.GetService<IFournisseurConfiguration>(), provider.GetService<IFournisseurConfigurationFormatageRequete>())
            );
            // Combines both value store sequences and the shared IBlowFish into the scoped value
            // provider used by the Evaluateur and several visitors.
            services.AddScoped<IFournisseurValeurs, FournisseurValeursDR>(
                provider => new FournisseurValeursDR(2019,
                    provider.GetServices<IDataStoreValeursHorsDico>()
                    , provider.GetServices<IDataStoreValeurs>()
                    , provider.GetService<IBlowFish>()
                )
            );
            // Transient, but it is resolved inside the singleton factory below. That provider
            // keeps the one Compilateur it received for the application's lifetime.
            services.AddTransient<ICompilateur, Compilateur>();
            // One Extracteur is shared, used by the reference parametrisation provider below.
            services.AddSingleton<IExtracteur, Extracteur>();
            // Builds the anomaly formulas provider from every IFournisseurParametrageAnomalies
            // registration and a Compilateur, once, on first resolution.
            services.AddSingleton<IFournisseurFormulesCompileesAnomalies, FournisseurFormulesCompileesAnomalies>
            (
                provider => new FournisseurFormulesCompileesAnomalies(2019, provider.GetServices<IFournisseurParametrageAnomalies>(), provider.GetService<ICompilateur>())
            );
            // Built by the container from its constructor. This is the instance the builders, the
            // Evaluateur and VisiteurNoeudReferenceCalculee receive through GetService.
            services.AddSingleton<IFournisseurFormulesCompilees, FournisseurFormulesCompilees>();
            // List parametrisation chain: configuration feeds the list store, which feeds the list
            // provider on the next line.
            services.AddSingleton<IDataStoreParametrageListes, DataStoreParametrageListes>(provider => new DataStoreParametrageListes(2019, provider.GetService<IFournisseurConfiguration>()));
            services.AddSingleton<IFournisseurParametrageListe, FournisseurParametrageListe>(provider => new FournisseurParametrageListe(2019, provider.GetServices<IDataStoreParametrageListes>()));
            // Reference parametrisation chain: configuration feeds the store, and the store
            // together with the Extracteur feeds FournisseurParametrageReferences.
            services.AddSingleton<IDataStoreParametrage, DataStoreParametrage>(provider => new DataStoreParametrage(2019, provider.GetService<IFournisseurConfiguration>()));
            // The interface is written with its namespace. The implementation type is taken from
            // what the factory returns.
            services.AddSingleton<ParseurDicoDR.IFournisseurParametrageReferences>(provider => new FournisseurParametrageReferences(2019, provider.GetServices<IDataStoreParametrage>(), provider.GetService<IExtracteur>()));
            // Transient, yet only resolved by the singleton below, so one instance is created and
            // kept for the application's lifetime.
            services.AddTransient<IDataStoreParametrageAnomalies, DataStoreParametrageAnomalies>(provider => new DataStoreParametrageAnomalies(2019, provider.GetService<IFournisseurConfiguration>()));
            // The factory's own provider is handed over whole, so FournisseurParametrageAnomalies
            // can resolve services itself after construction. For a singleton, this is the
            // application-wide root provider.
            services.AddSingleton<IFournisseurParametrageAnomalies, FournisseurParametrageAnomalies>(
                    provider => new FournisseurParametrageAnomalies(2019,
                            provider.GetServices<IDataStoreParametrageAnomalies>(),
                            provider
                    )
            );
            // Registered last although factories above use it. Factories only run once the
            // container is built, so the order of registration does not matter for resolution.
            services.AddSingleton<IFournisseurConfiguration, FournisseurConfigurationDR>();

            // Extension method that adds the Valvidex HTTP services, reading what it needs from
            // the host configuration.
            services.AddHttpValvidexServices(Configuration);
            // Binds the ConnexionCommunReference section to that type so it can be injected as
            // IOptions<ConnexionCommunReference>. If the section is absent, the bound object keeps
            // its default values.
            services.Configure<ConnexionCommunReference>(Configuration.GetSection("ConnexionCommunReference"));
        }

		/// <summary>
		/// configuration globale pour evaluateur des anomalies
		/// </summary>
		/// <param name="app"></param>
		/// <param name="env"></param>
		/// <param name="loggerFactory"></param>
        public void Configure(IApplicationBuilder app, IHostingEnvironment env, ILoggerFactory loggerFactory)
        {
            // The environment name chooses how unhandled exceptions are shown. This check comes
            // first so the handler wraps every middleware added after it.
            if (env.IsDevelopment())
            {
                // In development, the exception details page is returned to the caller.
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // Elsewhere, the request is re-executed against the /Error path instead of showing
                // exception details.
                app.UseExceptionHandler("/Error");
            }
            // The {Date} token in the path is expanded by the file logger, so log entries go to
            // dated files under ./Logs.
            loggerFactory.AddFile("./Logs/EvaluateurAnomalies-{Date}.txt");            
            // Static files come before MVC, so a request matching a file is answered without
            // reaching routing.
            app.UseStaticFiles();
            // Remaining requests go to MVC controllers, the last stage of the pipeline.
            app.UseMvc();
        }
    }
}
