/*
 * Starts the web host either as a Windows service or as a console process: it runs as a service
 * unless a debugger is attached or "--console" is passed. Settings from an optional hote.json in
 * the current directory are layered onto the default web host builder with Startup. Once the host
 * is built, formula providers are resolved from its container and a background task preloads
 * formulas while the main thread blocks in the host's run loop.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ParseurDicoDR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SELDANIX.Anomalies;
using SELDANIX.Anomalies.Contrats;
using System.IO;
using System.Reflection;

namespace SELDANIX.IHMPAR
{
    public static class Program
    {
        public static string[] arguments;
        /// <summary>
        /// Defaults to the executing assembly's folder, which is kept in console mode; service mode
        /// replaces it with the process executable's folder.
        /// </summary>
        private static string pathToContentRoot = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public static void Main(string[] args)
        {
            arguments = args;
            var isService = !(Debugger.IsAttached || args.Contains("--console"));
            if (isService)
            {
                // Making the executable's folder the current directory lets the relative hote.json
                // lookup below find the file beside the executable.
                var pathToExe = Process.GetCurrentProcess().MainModule.FileName;
                pathToContentRoot = Path.GetDirectoryName(pathToExe);
                Directory.SetCurrentDirectory(pathToContentRoot);
            }

            var configuration = new ConfigurationBuilder().SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("hote.json", optional: true)
                .Build();

            // The "--console" switch is removed so only real host arguments reach the default
            // builder.
            var builder = CreateWebHostBuilder(configuration, args.Where(arg => arg != "--console").ToArray());
            using (var host = builder.Build())
            {
                IFournisseurParametrageReferences fournisseurReferences = (IFournisseurParametrageReferences)host.Services.GetService(typeof(IFournisseurParametrageReferences));
                var fournisseurFormules = (IEnumerable<IFournisseurFormulesCompileesAnomalies>)host.Services.GetServices(typeof(IFournisseurFormulesCompileesAnomalies));
                // Preloads the first formula provider that handles 2019 without blocking startup;
                // First throws inside the task, where it is logged, if no provider reports that it handles that year.
                var logger = host.Services.GetRequiredService<ILoggerFactory>().CreateLogger(typeof(Program));
                // Created cold and started separately; the catch keeps preload failures from
                // faulting the task or stopping startup.
                var t = new System.Threading.Tasks.Task(() =>
                {
                    logger.LogInformation("Préchargement des formules des anomalies 2019");
                    try
                    {
                        fournisseurFormules.First(f => f.SaitTraiter(2019)).Initialiser();
                        logger.LogInformation("Formules des anomalies 2019 préchargées");
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "Echec du préchargement des formules des anomalies 2019");
                    }
                });
                t.Start();
                // Both branches block until the host stops, after which the using block disposes
                // the host.
                if (isService)
                    host.RunAsCustomService();
                else
                    host.Run();
            }
        }

        /// <summary>
        /// Empty logging and app configuration callbacks keep the defaults from
        /// CreateDefaultBuilder.
        /// </summary>
        public static IWebHostBuilder CreateWebHostBuilder(IConfiguration configuration, string[] args) =>
            WebHost.CreateDefaultBuilder(args)
                .UseContentRoot(pathToContentRoot)
                .ConfigureLogging((hostingContext, logging) =>
                {
                })
                
                .ConfigureAppConfiguration((context, config) =>
                {

                })
                .UseStartup<Startup>()
                .UseConfiguration(configuration);
    }
}
