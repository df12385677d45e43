/*
 * Wraps the ASP.NET Core web host so it runs as a Windows service; the start, started and stopping
 * hooks only call the base WebHostService behaviour.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Hosting;
 using Microsoft.AspNetCore.Hosting.Server;
 using Microsoft.AspNetCore.Hosting.Server.Features;
 using Microsoft.AspNetCore.Hosting.WindowsServices;

namespace SELDANIX.IHMPAR
{
	/// <summary>
	/// DesignerCategory("Code") makes Visual Studio open this file in the code editor instead of
	/// the component designer.
	/// </summary>
	[DesignerCategory("Code")]
	class CustomWebHostService : WebHostService
	{
		public CustomWebHostService(IWebHost host) : base(host)
		{
		}

		protected override void OnStarting(string[] args)
		{
			base.OnStarting(args);
		}

		protected override void OnStarted()
		{
			base.OnStarted();
		}

		protected override void OnStopping()
		{
			base.OnStopping();
		}
	}
}
