/*
 * For each request, this middleware creates the ambient application context and then the current
 * user through their factories before passing the request on, so later middleware and controllers
 * read them from the accessors. The factories are Invoke parameters, so they are resolved from the
 * request's services on each call. The extension adds the middleware to the pipeline, ahead of
 * anything that reads the session.
 */
using System.Threading.Tasks;
using Valvidex.Framework.System.Threading;
using Framework.Session;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Framework.Security.Base;

namespace Valvidex.Framework.WebApi.Session
{
    public class ValvidexSessionFactoryMvcMiddleware
    {
        private readonly RequestDelegate next;

        public ValvidexSessionFactoryMvcMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context,
            IGenericAmbientContextFactory<ContexteApplicatif> contexteFactory,
            IGenericAmbientContextFactory<Utilisateur> utilisateurFactory)
        {
            contexteFactory.Create();
            utilisateurFactory.Create();

            await next(context).ConfigureAwait(false);
        }
    }

    public static class ValvidexSessionFactoryMvcMiddlewareExtension
    {
        public static IApplicationBuilder UseMiddlewareValvidexSessionFactory(this IApplicationBuilder builder) =>
            builder.UseMiddleware<ValvidexSessionFactoryMvcMiddleware>();
    }
}
