using Framework.Security;
using Framework.Security.Base;
using Framework.Session;
using Framework.WebApi.Security;
using Framework.WebApi.Session;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Valvidex.Framework.System.Threading;

namespace Framework.WebApi.Web.Session
{
    /// <summary>
    /// Utilisateur et contexte applicatif d'une requête HTTP : les accesseurs ambiants et les fabriques
    /// que ValvidexSessionFactoryMvcMiddleware appelle au début de chaque requête.
    /// </summary>
    public static class SessionServiceCollectionExtension
    {
        /// <summary>
        /// L'utilisateur courant, lu dans les claims du token de la requête.
        /// </summary>
        public static IServiceCollection AddHttpSecuriyServices(this IServiceCollection services)
        {
            return services
                .AddSingleton<IGenericAmbientContextAccessor<Utilisateur>, DefaultUtilisateurAccessor>()
                .AddScoped<IGenericAmbientContextFactory<Utilisateur>, HttpUtilisateurFactory>();
        }

        /// <summary>
        /// Le contexte applicatif courant, lu dans l'en-tête de la requête, et l'accesseur de session.
        /// </summary>
        public static IServiceCollection AddHttpSessionServices(this IServiceCollection services)
        {
            return services
                .AddSingleton<IGenericAmbientContextAccessor<ContexteApplicatif>, DefaultContexteApplicatifAccessor>()
                .AddScoped<IGenericAmbientContextFactory<ContexteApplicatif>, HttpContexteApplicatifFactory>()
                .AddSingleton<IValvidexSessionAccessor, ValvidexSessionAccessor>();
        }
    }

    public class HttpUtilisateurFactory : DefaultGenericAmbiantContextFactory<Utilisateur>
    {
        public HttpUtilisateurFactory(IGenericAmbientContextAccessor<Utilisateur> accessor, IHttpContextAccessor httpContextAccessor)
            : base(accessor, f => HttpUtilisateurHelper.GetUtilisateurValvidex(httpContextAccessor.HttpContext))
        {
        }
    }

    public class HttpContexteApplicatifFactory : DefaultGenericAmbiantContextFactory<ContexteApplicatif>
    {
        public HttpContexteApplicatifFactory(IGenericAmbientContextAccessor<ContexteApplicatif> accessor, IHttpContextAccessor httpContextAccessor)
            : base(accessor, f => httpContextAccessor.HttpContext.ObtenirContexteApplicatif())
        {
        }
    }
}
