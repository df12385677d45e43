using System;
using System.Net.Http;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.AspNetCore.TestHost;
using Framework.Commun.Web.Communication.Outil;
using Framework.Commun;
using Framework.WebApi.Web.Communication.Annuaire;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http;
using Framework.Session;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Framework.TestsApi
{
	/// <summary>
	/// Contient les méthodes de utilisées dans les tests d'intégration
	/// </summary>
	class DependantTestTI : TestContext, IDisposable
	{
		private Type typeDuTest;
		private TestContext testContextOrigine;
		
		/// <summary>Instance</summary>
		internal ValvidexTestsIntegration TestInstance { get; set; }

		public override IDictionary<string, object> Properties { get { return testContextOrigine.Properties; } }
		public override UnitTestOutcome CurrentTestOutcome { get { return testContextOrigine.CurrentTestOutcome; } }
		/// <summary>
		/// Properties and outcome come from the original context, but the class name is that of the
		/// dependent test type.
		/// </summary>
		public override string FullyQualifiedTestClassName { get { return typeDuTest.FullName; } }


		public DependantTestTI(Type pTypeDuTest, TestContext testContextOrigine)
		{
			this.typeDuTest = pTypeDuTest;
			this.testContextOrigine = testContextOrigine;
			
			// initializer
			var methodinitailser = typeDuTest.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
				.FirstOrDefault(m => m.CustomAttributes.Any(a => a.AttributeType == typeof(ClassInitializeAttribute)));
			// Only the first public static method marked ClassInitialize runs. It receives this
			// wrapper as its single argument, so the setup sees the dependent test's class name.
			methodinitailser?.Invoke(null, new object[] { this });

			// Se créé une instance pour éxectuer le test d'intégration
			TestInstance = Activator.CreateInstance(typeDuTest) as ValvidexTestsIntegration;
			// The instance is built before any test runs and reads its context through this
			// wrapper. A type not deriving from ValvidexTestsIntegration makes the cast null and
			// this line throws.
			TestInstance.TestContext = this;
		}

		/// <summary>Redirections</summary>
		/// <param name="message"></param>
		public override void WriteLine(string message)
		{
			testContextOrigine.WriteLine(message);
		}
		public override void WriteLine(string format, params object[] args)
		{
			testContextOrigine.WriteLine(format, args);
		}

		#region IDisposable Support
		private bool disposedValue = false; // Pour détecter les appels redondants

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// Dispose
					var methoddispose = typeDuTest.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
					.FirstOrDefault(m => m.CustomAttributes.Any(a => a.AttributeType == typeof(ClassCleanupAttribute)));
					// Cleanup is invoked with no arguments, and the disposedValue guard makes it
					// run at most once.
					methoddispose?.Invoke(null, null);
				}
				
				disposedValue = true;
			}
		}

		// Ce code est ajouté pour implémenter correctement le modèle supprimable.
		public void Dispose()
		{
			// Ne modifiez pas ce code. Placez le code de nettoyage dans Dispose(bool disposing) ci-dessus.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
