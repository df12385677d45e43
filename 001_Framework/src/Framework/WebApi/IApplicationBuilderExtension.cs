/*
 * Adds the framework middleware in a fixed order. Exception logging comes first so it sees
 * failures from everything after it. Authentication then fills User, and the signature check reads
 * those claims. Session creation, exception tracking and MVC follow.
 */
using System;
using Valvidex.Framework.Commun.Monitoring;
using Valvidex.Framework.WebApi.Session;
using Framework.Commun.Monitoring;
using Framework.WebApi.Web;
using Framework.WebApi.Web.Session;
using Microsoft.AspNetCore.Builder;

namespace Framework.WebApi
{
    public static class IApplicationBuilderExtension
    {
        [Obsolete("Utiliser ConfigureValvidex")]
        public static void ConfigureVALVIDEX(this IApplicationBuilder appBuilder)
        {
            appBuilder.ConfigureValvidex();
        }
        public static void ConfigureValvidex(this IApplicationBuilder appBuilder)
        {
            appBuilder.UseHttpStatusCodeExceptionLoggingMiddleware();
            appBuilder.UseAuthentication();
            appBuilder.UseMiddlewareContexteApplicatifExtensions();
            appBuilder.UseMiddlewareValvidexSessionFactory();
            appBuilder.UseMiddleware<TrackExceptionMiddleware>();
            appBuilder.UseMvc();
           

        }
    }
}
