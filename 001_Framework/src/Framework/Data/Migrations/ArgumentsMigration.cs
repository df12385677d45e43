/*
 * Holds the migration settings that the CommandLine library fills from command-line options, each
 * property backed by a private field with its own default. Only the connection string (-c) and the
 * script locations (-p) are required; every other setting keeps its field default when its option
 * is omitted. The filled object is what the migration project receives to run the scripts.
 */
using CommandLine;
using System.Collections.Generic;
using Framework.Commun.Config;
using System;

namespace Framework.Data.Migrations
{
    public class ArgumentsMigration
    {
        private System.Version versionMinimale;
        private bool uneTransactionParScript;
        private bool bootStrap;
        private bool effacerLesScripts;
        private bool remplacerVariables;
        /// <summary>
        /// SQL Server is the default both here and in the Sgbd option's Default, so the value is
        /// the same whether or not the parser assigns it.
        /// </summary>
        private SgbdEnum sgbd = SgbdEnum.SqlServer;
        private string connexionString = string.Empty;
        /// <summary>
        /// Starts as an empty list so Paths is not null before parsing.
        /// </summary>
        private IEnumerable<string> paths = new List<string>();
        private bool cederGestionSchema;
        /// <summary>
        /// Value of 300000 used when -d is not given.
        /// </summary>
        private int delaiTimeOut = 300000;
        private SeuilDeToleranceEnum seuilDeTolerance;

        [Option('c', "conexionString", Required = true, HelpText = "Chaine de connexion à la base de données")]
        public string ConnexionString { get => connexionString; set => connexionString = value; }

        [Option('b', "BootStrap", Required = false, HelpText = "La bdd ne doit pas exister et doit être crée au lancement")]
        public bool BootStrap { get => bootStrap; set => bootStrap = value; }

        /// <summary>
        /// The long option name is delayTimeOut while the property is TimeOut; the command line
        /// must use the option name.
        /// </summary>
        [Option('d', "delayTimeOut", Required = false, HelpText = "Delai en tips avant le timeout")]
        public int TimeOut { get => delaiTimeOut; set => delaiTimeOut = value; }

        [Option('e', "EffacerLesScripts", Required = false, HelpText = "Les scripts exécutés sont suprimés")]
        public bool EffacerLesScripts { get => effacerLesScripts; set => effacerLesScripts = value; }
        [Option('g', "cederGestionSchema", Required = false, HelpText = "Les schémas déclarés dans les noms de scripts sont générés automatiquement")]
        public bool CederGestionSchema { get => cederGestionSchema; set => cederGestionSchema = value; }

        /// <summary>
        /// A single value such as a,b is split on the comma into two paths.
        /// </summary>
        [Option('p', "path", Separator = ',', Required = true, HelpText = "Localisation des scripts")]
        public IEnumerable<string> Paths { get => paths; set => paths = value; }
        [Option('r', "RemplaceVariables", Required = false, HelpText = "Remplacer les variables")]
        public bool RemplacerlesVariables
        {
            get => remplacerVariables;
            set => remplacerVariables = value;
        }


        [Option('s', "sgbd",  Required = false, Default  = SgbdEnum.SqlServer, HelpText = "SGBD correspondand à la bdd")]
        public SgbdEnum Sgbd { get => sgbd; set => sgbd = value; }

        [Option('t', "SeuilDeTolerance", Required = false, Default = SeuilDeToleranceEnum.NotSet,  HelpText = "Évaluation de la sévérité des contraintes sur les scripts")]
        public SeuilDeToleranceEnum SeuilDeTolerance { get => seuilDeTolerance; set => seuilDeTolerance = value; }

        [Option('u', "uneTransactionParScript", Required = false, HelpText = "Chaque script est exécuté dans une transaction à part entiére")]
        public bool UneTransactionParScript { get => uneTransactionParScript; set => uneTransactionParScript = value; }

        /// <summary>
        /// Stays null when -v is not given.
        /// </summary>
        [Option('v', "version", Required = false, HelpText = "Version minimale en deça de laquelle un cript ne sera pas exécuté")]
        public Version VersionMinimale { get => versionMinimale; set => versionMinimale = value; }


    }
}
