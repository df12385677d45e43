/*
 * Adds ContexteApplicatifMiddleware, the application-context signature check, to the request
 * pipeline.
 */
using Microsoft.AspNetCore.Builder;

namespace Framework.WebApi.Web
{
    public static class ContexteApplicatifMiddlewareExtension
    {
        public static IApplicationBuilder UseMiddlewareContexteApplicatifExtensions(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<ContexteApplicatifMiddleware>();
        }
    }
}
