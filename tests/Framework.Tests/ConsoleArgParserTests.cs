/*
 * Checks ConsoleArgParser<T>, which fills an options class marked with the CommandLine library's
 * Option attributes and reports bad input as AffichageAideException carrying the help text.
 */
using CommandLine;
using Framework.Commun.Config;
using Framework.Commun.Tools;
using Xunit;

namespace Framework.Tests
{
    public class ConsoleArgParserTests
    {
        public class Options
        {
            [Option('c', "chemin", Required = true, HelpText = "Dossier des scripts")]
            public string Chemin { get; set; }

            [Option('s', "sgbd", Default = SgbdEnum.SqlServer)]
            public SgbdEnum Sgbd { get; set; }

            [Option('n', "nombre", Default = 1)]
            public int Nombre { get; set; }
        }

        public class SansOption
        {
            public string Chemin { get; set; }
        }

        [Fact]
        public void LesBonsArgumentsSontMappes()
        {
            // The upper-case long name and the lower-case enum value both map, so option names and
            // enum values are matched without regard to case.
            var options = new ConsoleArgParser<Options>().ConstruireArguments(new[] { "--CHEMIN", "scripts", "-s", "firebird", "-n", "3" });

            Assert.Equal("scripts", options.Chemin);
            Assert.Equal(SgbdEnum.Firebird, options.Sgbd);
            Assert.Equal(3, options.Nombre);
        }

        [Fact]
        public void UnArgumentManquantOuInvalideDonneLAide()
        {
            var parser = new ConsoleArgParser<Options>();

            var manquant = Assert.Throws<AffichageAideException>(() => parser.ConstruireArguments(new string[0]));
            Assert.Contains("Dossier des scripts", manquant.Message);
            // A value that is not a number fails as well, and the message is expected to name the
            // chemin option.
            var invalide = Assert.Throws<AffichageAideException>(() => parser.ConstruireArguments(new[] { "-c", "x", "-n", "pas-un-nombre" }));
            Assert.Contains("chemin", invalide.Message);
            Assert.Throws<AffichageAideException>(() => parser.ConstruireArguments(new[] { "-c", "x", "--inconnu" }));
        }

        [Fact]
        public void UnArgumentInconnuEstIgnoreSurDemande()
        {
            // Passing true makes an unknown option be ignored instead of raising the help
            // exception.
            var options = new ConsoleArgParser<Options>(true).ConstruireArguments(new[] { "-c", "x", "--inconnu" });

            Assert.Equal("x", options.Chemin);
        }

        [Fact]
        public void SansArgumentsLesValeursParDefautSontRendues()
        {
            // Null arguments give a default-filled object without the required chemin being
            // enforced.
            var options = new ConsoleArgParser<Options>().ConstruireArguments(null);

            Assert.Null(options.Chemin);
        }

        [Fact]
        public void UneClasseSansOptionEstRefusee()
        {
            // A class with no Option attribute is refused when the parser is built, before any
            // parse.
            Assert.Throws<ClasseArgumentInvalideException>(() => new ConsoleArgParser<SansOption>());
        }
    }
}
