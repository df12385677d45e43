// Stand-in for Microsoft.AspNetCore.Hosting.WindowsServices.WebHostService (package not served): a
// Windows service (ServiceBase) that runs an IWebHost, started by the service manager's OnStart and
// stopped by its OnStop. The Windows service manager itself is a host these machines lack. Own code.
using System;
using System.ServiceProcess;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.AspNetCore.Hosting.WindowsServices
{
    public class WebHostService : ServiceBase
    {
        private readonly IWebHost host;
        private bool stopRequestedByWindows;

        public WebHostService(IWebHost host)
        {
            this.host = host ?? throw new ArgumentNullException(nameof(host));
        }

        protected sealed override void OnStart(string[] args)
        {
            OnStarting(args);
            // When the application stops by itself, the service stops too.
            host.Services.GetRequiredService<IApplicationLifetime>().ApplicationStopped.Register(() =>
            {
                if (!stopRequestedByWindows)
                {
                    Stop();
                }
            });
            host.Start();
            OnStarted();
        }

        protected sealed override void OnStop()
        {
            stopRequestedByWindows = true;
            OnStopping();
            try
            {
                host.StopAsync().GetAwaiter().GetResult();
            }
            finally
            {
                host.Dispose();
                OnStopped();
            }
        }

        protected virtual void OnStarting(string[] args)
        {
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnStopping()
        {
        }

        protected virtual void OnStopped()
        {
        }
    }
}
