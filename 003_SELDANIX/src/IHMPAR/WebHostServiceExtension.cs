/*
 * Runs the web host as a Windows service through CustomWebHostService, blocking in
 * ServiceBase.Run, then disposing the wrapper.
 */
using Microsoft.AspNetCore.Hosting;
using System.ServiceProcess;

namespace SELDANIX.IHMPAR
{
    public static class WebHostServiceExtension
    {
        public static void RunAsCustomService(this IWebHost host)
        {
            using (var webHostService = new CustomWebHostService(host))
                ServiceBase.Run(webHostService);
        }
    }
}
