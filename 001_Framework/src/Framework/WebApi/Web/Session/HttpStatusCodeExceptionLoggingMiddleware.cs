/*
 * Invoke settles the correlation value before calling the rest of the pipeline. It registers the
 * header write through Response.OnStarting, so the header lands on whatever response is finally
 * sent, including the error body written in the catch. The same value goes into the error log
 * entry. UseMiddleware supplies next once, at construction, and resolves the logger on each call
 * to Invoke.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Framework.WebApi.Web.Session
{
    /// <summary>
    /// Premier middleware du pipeline : chaque réponse porte l'en-tête CorrelationId (celui de la requête,
    /// sinon un nouveau), et une exception non traitée est loguée puis rendue en 500 avec son message.
    /// </summary>
    public class HttpStatusCodeExceptionLoggingMiddleware
    {
        public const string HeaderCorrelationId = "CorrelationId";

        private readonly RequestDelegate next;

        public HttpStatusCodeExceptionLoggingMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context, ILogger<HttpStatusCodeExceptionLoggingMiddleware> logger)
        {
            string correlationId = context.Request.Headers[HeaderCorrelationId];
            if (string.IsNullOrEmpty(correlationId))
            {
                correlationId = Guid.NewGuid().ToString();
            }
            // The header is written when the response starts, not now, so that Response.Clear in
            // the catch, which also resets headers, cannot remove it.
            context.Response.OnStarting(() =>
            {
                context.Response.Headers[HeaderCorrelationId] = correlationId;
                return Task.CompletedTask;
            });

            try
            {
                await next(context).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "CorrelationId {0} : {1}", correlationId, e.Message);
                // Once headers are sent, the status and body can no longer be replaced, so after
                // logging the exception goes back up to the server.
                if (context.Response.HasStarted)
                {
                    throw;
                }
                context.Response.Clear();
                context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                await context.Response.WriteAsync(e.Message).ConfigureAwait(false);
            }
        }
    }

    public static class HttpStatusCodeExceptionLoggingMiddlewareExtension
    {
        public static IApplicationBuilder UseHttpStatusCodeExceptionLoggingMiddleware(this IApplicationBuilder builder) =>
            builder.UseMiddleware<HttpStatusCodeExceptionLoggingMiddleware>();
    }
}
