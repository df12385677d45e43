using CommandLine;
using CommandLine.Text;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Framework.Commun.Tools
{
    /// <summary>
    /// Ce parser permet de récupérer et valider les arguments d'une ligne de commande.
    /// Il faut donner comme type de classe argument une classe constituée d'auttribut Option
    /// comme indiqué dans CommandLine nugget
    /// </summary>
    /// <typeparam name="TArgument">Le type de la classe technique argument en entrée</typeparam>
    public class ConsoleArgParser<TArgument> : Parser
                                                where TArgument : new()
    {
        /// <summary>
        /// Constructeur sans ignorer d'arguments inconnus
        /// </summary>
        public ConsoleArgParser() : this(false)
        {

        }
        /// <summary>
        /// Surcharge du constructeur avec possibilité d'ignorer les arguments inconnus
        /// </summary>
        /// <param name="ignoreUnknownArguments"></param>
        public ConsoleArgParser(bool ignoreUnknownArguments) : base(settings =>
        {
            // Option names and enum values match regardless of case, and numbers and dates are
            // parsed with the invariant culture.
            settings.CaseSensitive = false;
            settings.CaseInsensitiveEnumValues = true;
            settings.IgnoreUnknownArguments = ignoreUnknownArguments;
            settings.ParsingCulture = CultureInfo.InvariantCulture;
        })
        {
            // The argument class must have at least one property carrying OptionAttribute,
            // otherwise construction fails.
            if (!typeof(TArgument).GetProperties().Any(prop => prop.IsDefined(typeof(OptionAttribute))))
            {
                throw new ClasseArgumentInvalideException("Cette classe parse des arguments contenant des attributs adaptés au nugget CommandLine.");
            }
        }
        /// <summary>
        /// Parse les arguments et les mappe en propriété du type du constructeur 
        /// </summary>
        /// <param name="arguments">Arguments d'entrée dans un tableau de string</param>
        /// <returns></returns>
        public TArgument ConstruireArguments(string[] arguments)
        {
            // A null array returns the defaults without parsing; an empty array is still parsed.
            if (arguments == null)
            {
                return new TArgument();
            }
            else
            {
                TArgument args = new TArgument();
                ParserResult<TArgument> result = base.ParseArguments<TArgument>(arguments).WithParsed((parsed) => args = parsed);
                if (result.Tag == ParserResultType.NotParsed)
                {
                    // The help text, wrapped at 80 columns, becomes the exception message so the
                    // caller can print it.
                    throw new AffichageAideException(HelpText.AutoBuild(result, 80));
                }
                return args;
            }
        }

    }


}
