using System;
using Microsoft.Extensions.Configuration;

namespace Framework.Commun.Config
{
    /// <summary>
    /// Lit la chaîne de connexion (ConnectionStrings:Valvidex) et le SGBD (Sgbd, SqlServer par défaut)
    /// dans la configuration de l'application (appSettings.json).
    /// </summary>
    public class ValvidexConfigurationServiceFile : IValvidexConfigurationService
    {
        public const string CleConnectionString = "Valvidex";
        public const string CleSgbd = "Sgbd";

        private readonly IConfiguration configuration;

        public ValvidexConfigurationServiceFile(IConfiguration configuration)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public string ObtientConnectionString() => configuration.GetConnectionString(CleConnectionString);

        public SgbdEnum ObtientSgbd() => configuration.GetValue(CleSgbd, SgbdEnum.SqlServer);
    }
}
