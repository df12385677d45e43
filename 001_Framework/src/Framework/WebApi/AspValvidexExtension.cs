/*
 * Registers the framework's services in an ASP.NET Core container: configuration, JWT bearer
 * authentication, telemetry, a retrying named HttpClient, an HTTP API tool that can use TCP or
 * in-memory transports, MVC with camel-case JSON, data stores, security, session and CORS.
 * AddHttpValvidexServices calls AddDefaultValvidexServices and then the HTTP-specific
 * registrations, so one call sets up the whole container. Most registrations are factories, so
 * configuration is read when a service is first resolved rather than at registration. The CORS and
 * JWT options instead build a temporary provider from the collection when their options are first
 * created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Valvidex.Framework.Commun.Monitoring;
using Valvidex.Framework.WebApi.Session;
using Framework.Asp.Kestrel.Transport;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Commun.Monitoring;
using Framework.Commun.Web.Communication.Outil;
using Framework.WebApi.Security;
using Framework.WebApi.Session;
using Framework.WebApi.Web.Communication.Annuaire;
using Framework.WebApi.Web.Communication.Outil;
using Framework.WebApi.Web.Session;
using Framework.Data.DAL;
using Framework.Session;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Cors.Internal;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Serialization;
using Polly;
using Polly.Extensions.Http;
using IContractResolver = Newtonsoft.Json.Serialization.IContractResolver;

namespace Framework.WebApi
{
    /// <summary>
    /// Startup extensions that register the framework's services; AddHttpValvidexServices is the
    /// entry point for an HTTP context.
    /// </summary>
    public static class AspValvidexExtension 
    {
        /// <summary>
        /// Configuration key for the transport the API tool should prefer; when the key is absent,
        /// AddValvidexHttpApiOutil falls back to TypeTransportEnum.NotSet.
        /// </summary>
        public const string PreferedTypeTransportString = "PreferedTypeTransport";
        /// <summary>
        /// Name shared by the policy added in AddValvidexCors and the global MVC filter that
        /// applies it.
        /// </summary>
        internal const string ValvidexCorsPolicy = "AllowSpecificOrigin";
        public static IServiceCollection AddValvidexConfigurationService(this IServiceCollection services)
        {
            // Created on first resolution from the container's IConfiguration, and then shared by
            // every consumer.
            services.AddSingleton<IValvidexConfigurationService>(s =>
            {
                return new ValvidexConfigurationServiceFile(s.GetService<IConfiguration>());
            });
            return services;
        }

        public static IServiceCollection AddValvidexHttpApiOutil(this IServiceCollection services)
        {
            // The service type is the lambda's return type, HttpValvidexApiOutil, so consumers
            // must ask for that concrete class; the factory runs at most once per scope, when the
            // tool is first requested.
            services.AddScoped(serviceProvider =>
            {
                var configuration = serviceProvider.GetService<IConfiguration>();
                if (configuration == null)
                {
                    throw new InvalidOperationException("La configuration n'est pas valide");
                }
                // Each resolution hands the current configuration to the shared
                // CacheAnnuaireService instance before the tool receives it; an absent TestServer
                // key reads as false.
                CacheAnnuaireService.Instance.InitialiseServices(configuration);
                var isTestServer = configuration.GetValue<bool>("TestServer");
                var typeTransport = configuration.GetValue<TypeTransportEnum>(AspValvidexExtension.PreferedTypeTransportString, TypeTransportEnum.NotSet);
                TransportMemoireFactory transportMemoireFactory = serviceProvider.GetService<TransportMemoireFactory>();
                var httpContextAccessor = serviceProvider.GetService<IHttpContextAccessor>();
                var valvidexSessionAccessor = serviceProvider.GetService<IValvidexSessionAccessor>();
                // The TCP tool is always in the list; the in-memory tool is added only when a
                // TransportMemoireFactory is registered and has a current transport, so otherwise
                // the list holds one entry.
                var outils = new List<IHttpApiOutil>()
                {
                   new HttpTcpApiOutil(serviceProvider.GetService<IHttpClientFactory>(), configuration, httpContextAccessor, valvidexSessionAccessor)                     
                };
                if (transportMemoireFactory != null && transportMemoireFactory.TransportCourant != null)
                {
                    outils.Add(new HttpMemoireApiOutil(transportMemoireFactory.TransportCourant, configuration, httpContextAccessor, valvidexSessionAccessor));
                }
                
                // The combined tool receives the cache, the candidate tools, the test flag and the
                // preferred transport, and the choice among the tools is made inside
                // HttpValvidexApiOutil.
                var apiOusil = new HttpValvidexApiOutil(CacheAnnuaireService.Instance, outils, isTestServer) { PreferedTypeTransport = typeTransport };

                return apiOusil;
            });
            return services;
        }
        [Obsolete("Cette méthode d'extension n'est plus utilise, si vous utilisez ILogger")]
        public static IServiceCollection AddValvidexLoggingService(this IServiceCollection services)
        {
            // The factory throws on first resolution, not at registration, when no
            // IValvidexConfigurationService is registered.
            services.AddSingleton<ILoggingService>((s) =>
            {
                if (s.GetService<IValvidexConfigurationService>() == null)
                {
                    throw new Exception("Service config invalide");
                }
                return new LoggingService(s.GetService<IConfiguration>());
            });
            return services;
        }

        public static IServiceCollection AddValvidexCors(this IServiceCollection services)
        {
            // This lambda runs when CorsOptions are first built, not at registration; it then
            // builds a separate provider from the collection to read AllowedOrigins and
            // ExposedHeaders.
            services.AddCors(options =>
            {
                using (var servicesProvider = services.BuildServiceProvider())
                {
                    var configuration = servicesProvider.GetService<IConfiguration>();

                    var origines = new List<string>();
                    // Bind fills the lists from array sections; a missing section leaves its list
                    // empty, which sends an empty origin list to the else branch.
                    configuration.GetSection("AllowedOrigins").Bind(origines);
                    var exposedHeaders = new List<string>();
                    configuration.GetSection("ExposedHeaders").Bind(exposedHeaders);
                    //Possibilité que les origines sont non configuré    
                    if (origines != null && origines.Any())
                    {
                        // Only the listed origins are admitted, so two configured entries admit
                        // exactly those two, with any header, any method and credentials; exposed
                        // headers are set only when some are configured.
                        options.AddPolicy(ValvidexCorsPolicy,
                            builder =>
                            {
                                builder.WithOrigins(origines.ToArray());
                                if (exposedHeaders?.Any() == true)
                                {
                                    builder.WithExposedHeaders(exposedHeaders.ToArray());
                                }
                                builder.AllowAnyHeader();
                                builder.AllowAnyMethod();
                                builder.AllowCredentials();
                            }); 
                    }
                    else
                    {
                        // Without configured origins the policy still exists, for the filter below,
                        // and allows no origin.
                        options.AddPolicy(ValvidexCorsPolicy, builder => { });
                    }
                    
                }
            });

            // AllowSpecificOrigin:
            // Ajoute les entêtes HTTP Access-Control-Allow-Origin pour les requêtes cross-origin (respectivement au WithOrigin de la policy ci-dessus)
            services.Configure<Microsoft.AspNetCore.Mvc.MvcOptions>(options =>
            {
                // The filter is added to every MVC action, so each controller is checked against
                // this policy without needing its own attribute.
                options.Filters.Add(new CorsAuthorizationFilterFactory(ValvidexCorsPolicy));
            });
            return services;
        }

        private static IServiceCollection AddValvidexAuthentification(this IServiceCollection services, bool addAuthentication = true)
        {
            try
            {
                if (addAuthentication)
                {
                    // When an IConfigureOptions<AuthenticationOptions> is already in the
                    // collection, this block leaves the existing authentication setup untouched,
                    // so any setup done by the application must be registered before
                    // AddDefaultValvidexServices.
                    var isAlreadyAuthentificationConfigured = services.Any(s =>
                        s.ServiceType == typeof(Microsoft.Extensions.Options.IConfigureOptions<Microsoft.AspNetCore.Authentication.AuthenticationOptions>));
                    if (!isAlreadyAuthentificationConfigured)
                    {
                        services.AddAuthentication(cfg =>
                            {
                                // Bearer is used both to authenticate requests and to challenge
                                // them, so unauthenticated calls receive a bearer challenge.
                                cfg.DefaultAuthenticateScheme = "Bearer";
                                cfg.DefaultChallengeScheme = "Bearer";
                            })
                            .AddJwtBearer(cfg =>
                            {
                                using (var servicesProvider = services.BuildServiceProvider())
                                {
                                    // The metadata address may be plain HTTP, and the raw token is
                                    // kept in the authentication properties; validation rules come
                                    // from configuration through HttpUtilisateurHelper, read when
                                    // JwtBearerOptions are first created.
                                    cfg.RequireHttpsMetadata = false;
                                    cfg.SaveToken = true;
                                    cfg.TokenValidationParameters =
                                        HttpUtilisateurHelper.GetTokenValidationParameters(
                                            servicesProvider.GetService<IConfiguration>());
                                }
                            });
                    }
                }
                  
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return services;
        }

        /// <summary>
        ///     Enregistre les contextes de données dérivant de <see cref="DataStoreBase" />
        ///     en tant que services
        /// </summary>
        public static IMvcBuilder AddDataStoresAsServices(this IMvcBuilder builder)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            // The provider is added only if absent, so calling this twice does not add a second
            // discoverer.
            if (builder.PartManager.FeatureProviders.OfType<DataStoreFeatureProvider>().Any() == false)
            {
                builder.PartManager.FeatureProviders.Add(new DataStoreFeatureProvider());
            }

            var feature = new DataStoreFeature();
            // PopulateFeature runs the feature providers over the application parts; each
            // DataStores entry pairs a service type (Key) with its implementation (Value), and
            // each pair is registered with one instance per scope.
            builder.PartManager.PopulateFeature(feature);

            foreach (var dataStore in feature.DataStores)
            {
                builder.Services.AddScoped(dataStore.Key, dataStore.Value);
            }

            return builder;
        }

        public static IServiceCollection AddHttpClientValvidexPolicies(this IServiceCollection services)
        {
            try
            {
                // Transient failures (HttpRequestException, 5xx and 408 responses) are retried up
                // to three times after waits of 1, 2 and 4 seconds, so a call that keeps failing
                // makes four attempts with 7 seconds of waiting.
                var retryPolicy = HttpPolicyExtensions.HandleTransientHttpError().WaitAndRetryAsync(new[] {
                    TimeSpan.FromSeconds(1),
                    TimeSpan.FromSeconds(2),
                    TimeSpan.FromSeconds(4)},
                    (outcome, timespan, retryAttempt, context) =>
                    {

                        // Each retry creates and flushes a new TelemetryClient and sends an event
                        // with the attempt number and the request URI; when the failure was an
                        // exception, Result is null and the URI is blank.
                        var telemetry = new TelemetryClient();
                        telemetry.TrackEvent(string.Format(CultureInfo.InvariantCulture, "tentative de Reessai n° {0} pour la requete {1}", retryAttempt, outcome.Result?.RequestMessage?.RequestUri));
                        telemetry.Flush();

                    });


                // Only clients created under this name get the retry policy; the 20-second timeout
                // covers the whole call, waits and retries included, because the policy handler
                // runs inside the client.
                services.AddHttpClient("ClientWithRetry", client =>
                {
                    client.Timeout = new TimeSpan(0, 0, 20);
                })
                   .AddPolicyHandler(retryPolicy);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return services;
        }

        [Obsolete("Utiliser AddValvidexServices")]
        public static IServiceCollection AddVALVIDEXServices(this IServiceCollection services)
        {
            return services.AddValvidexServices();
        }

        [Obsolete("Préférer l'utilisation de la méthode d'extension 'AspValvidexExtension.AddHttpValvidexServices' dédiée à l'injection des services pour un contexte http")]
        public static IServiceCollection AddValvidexServices(this IServiceCollection services)
        {
            // A temporary provider is built only to fetch IConfiguration, and GetRequiredService
            // throws if none is registered; the provider is disposed before the collection is
            // returned.
            using (var servicesProvider = services.BuildServiceProvider())
            {
                return services.AddHttpValvidexServices(servicesProvider.GetRequiredService<IConfiguration>());
            }
        }

        public static IServiceCollection AddDefaultValvidexServices(this IServiceCollection services, IConfiguration configuration)
        {
            // Registered before AddMvc, which adds its own controller factory only when none is
            // present, so the framework's factory is the one used.
            services.AddSingleton<Microsoft.AspNetCore.Mvc.Controllers.IControllerFactory, Controller.ValvidexControllerFactory>();
            services.AddValvidexConfigurationService();
            services.AddValvidexAuthentification();
            services.AddTelemetryServices(configuration);
            services.AddHttpClientValvidexPolicies();
            services.AddValvidexHttpApiOutil();
            services.AddScoped<UnitOfWorkFilter>();
            services
                .AddMvc()
                .AddJsonOptions(options =>
                {
                    // afin de rendre compatible la serialization des objets Valvidex de Pascal Case vers Camel Case
                    // pour autoriser avec Angular sans crer de modelBinder
                    options.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                })
                .AddControllersAsServices()
                .AddDataStoresAsServices();
            return services;
        }

        public static IServiceCollection AddHttpValvidexServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddDefaultValvidexServices(configuration);
            services.AddHttpSecuriyServices();
            services.AddHttpSessionServices();
            // The accessor is registered here, after AddValvidexHttpApiOutil, which resolves it
            // only when a scope is created.
            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
            services.AddValvidexCors();
           
            return services;
        }
    } 
}
