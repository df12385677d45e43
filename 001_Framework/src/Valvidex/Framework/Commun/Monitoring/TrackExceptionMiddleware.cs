/*
 * ASP.NET Core middleware that logs any exception thrown further down the pipeline, then lets it
 * continue upward.
 */
namespace Valvidex.Framework.Commun.Monitoring
{
    using global::System.Threading.Tasks;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Logging;

    public class TrackExceptionMiddleware
    {
        private readonly RequestDelegate next;

        public TrackExceptionMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        /// <summary>
        /// The logger is injected on each call through the parameters of Invoke, not through the
        /// constructor.
        /// </summary>
        public async Task Invoke(HttpContext context, ILogger<TrackExceptionMiddleware> logger)
        {
            try
            {
                await next(context).ConfigureAwait(false);
            }
            catch (global::System.Exception e)
            {
                logger.LogError(e, e.Message);
                // Rethrowing with throw; keeps the original stack trace for outer handlers.
                throw;
            }
        }
    }
}
