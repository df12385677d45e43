/*
 * Turns a formula string into a Noeud tree by running a GOLD parser and building one node per
 * grammar reduction, from the bottom up. CreerNoeudFromReduction picks the builder for each
 * reduction, and the BundleResult it returns is stored in that reduction's Tag. Builders of parent
 * rules fetch their children's nodes from those Tags, and the root reduction's Tag is the final
 * result. The parser and its tables are loaded once and reused for every call on the instance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Reflection;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class Compilateur : ICompilateur
    {
        /// <summary>
        /// Created on first use by Parseur, and reused for later calls; Open resets it for each new
        /// formula.
        /// </summary>
        private Parser parseur;

        private Parser Parseur
        {
            get
            {
                if (parseur == null)
                {
                    parseur = new Parser();
                    // With trimming on, GOLD skips reductions of rules that only wrap a single
                    // nonterminal, so builders are never asked for such pass-through rules.
                    parseur.TrimReductions = true;

                    // The grammar tables come from an embedded resource. If the resource name does
                    // not match, GetManifestResourceStream returns null and the BinaryReader
                    // constructor throws.
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ParseurDicoDR.references.dico1.egt"))
                    using (var bReader = new BinaryReader(stream))
                    {
                        parseur.LoadTables(bReader);
                    }
                }
                return parseur;
            }
        }

        public BundleResult<Noeud> Compiler(int millesime, string declaration, string ecran, string reference, string formule, TypeReferenceEnum typeAttendu)
        {
            // For a null or empty formula, a fresh BundleResult is returned with no error added
            // and no Result assigned here.
            if (string.IsNullOrEmpty(formule))
            {
                return new BundleResult<Noeud>();
            }
            BundleResult<Noeud> constructionResult;
            // The parser reads the adjusted text, while every error message below quotes the
            // formula as it was received.
            var formuleCorrigee = BidouillesOutil.RendreExpressionCompilable(formule);
            Parseur.Open(ref formuleCorrigee);

            bool done = false;
            bool erreurAnalyse = false;
            while (!done)
            {
                ParseMessage result = Parseur.Parse();
                switch (result)
                {
                    case ParseMessage.TokenRead:
                        done = false;
                        break;
                    // A reduction has just been made
                    case ParseMessage.Reduction:
                        // Children are reduced before their parent, so when a builder runs, each
                        // child reduction's Tag already holds that child's BundleResult.
                        var reduction = Parseur.CurrentReduction as Reduction;
                        constructionResult = CreerNoeudFromReduction(millesime, declaration, ecran, reference, reduction, typeAttendu);
                        reduction.Tag = constructionResult;
                        // The first failing builder ends the compilation: its errors are returned
                        // and the rest of the formula is not parsed.
                        if (!constructionResult.IsOk) { return constructionResult; }
                        break;
                    case ParseMessage.Accept:
                        done = true;
                        break;
                    // Stops the loop without setting erreurAnalyse; the null check on
                    // CurrentReduction below then decides whether an error is reported.
                    case ParseMessage.NotLoadedError:
                        done = true;
                        break;
                    // Error in the input
                    case ParseMessage.LexicalError:
                        constructionResult = new BundleResult<Noeud>();
                        constructionResult.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Formule {0} => erreur lexicale", formule));
                        return constructionResult;
                    case ParseMessage.SyntaxError:
                        // Bad input
                        constructionResult = new BundleResult<Noeud>();
                        constructionResult.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Formule {0} => erreur de syntaxe", formule));
                        return constructionResult;
                    // Group and internal errors stop the parse as not compilable, whatever was
                    // reduced before them.
                    case ParseMessage.GroupError:
                    case ParseMessage.InternalError:
                        erreurAnalyse = true;
                        done = true;
                        break;
                }
            }

            // Without a root reduction, or after a group or internal error, the formula is reported
            // as not compilable, with the parser's current line and column.
            if (erreurAnalyse || Parseur.CurrentReduction == null)
            {
                constructionResult = new BundleResult<Noeud>();
                constructionResult.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Formule {0} => non compilable; position ligne = {1}, colonne = {2}", formule, Parseur.CurrentPosition().Line, Parseur.CurrentPosition().Column));
                return constructionResult;
            }
            // After Accept, the current reduction is the root, and its Tag holds the BundleResult
            // built for the whole formula.
            return (Parseur.CurrentReduction as Reduction).Tag as BundleResult<Noeud>;
        }

        /// <summary>
        /// Candidate builders, kept in injection order; when several accept a rule, the first
        /// eligible one wins.
        /// </summary>
        private readonly IEnumerable<INoeudBuilder> builders;

        public Compilateur(IEnumerable<INoeudBuilder> listeNoeudBuilders)
        {
            builders = listeNoeudBuilders;
        }

        #region private methods

        private BundleResult<Noeud> CreerNoeudFromReduction(int millesime, string declaration, string ecran, string reference, Reduction reduction, TypeReferenceEnum typeAttendu)
        {
            BundleResult<Noeud> bundleResult = null;

            // A parenthesised expression gets no builder of its own. The node already built for
            // child 1, the part between the brackets, is reused as is inside a new BundleResult.
            if (reduction.Parent.TableIndex() == (int)RuleConstantsEnum.RULE_FONCTIONS_LPAREN_RPAREN)
            {
                bundleResult = new BundleResult<Noeud>() { Result = ((reduction[1].Data as Reduction).Tag as BundleResult<Noeud>).Result };
            }
            else
            {
                // Builders that do not implement IStrategieMillesime are eligible for any
                // millesime; the others are eligible only when SaitTraiter matches. Example: a
                // builder for 2019 and a builder with no millesime both accept a rule. Compiling
                // for 2020 uses the second whatever their order, while compiling for 2019 uses
                // whichever comes first.
                INoeudBuilder builder = builders.Where(b => !(b is IStrategieMillesime) ||
                                                             (b is IStrategieMillesime && (b as IStrategieMillesime).SaitTraiter(millesime)))
                                                 .FirstOrDefault(b => b.SaitConstruire((RuleConstantsEnum)reduction.Parent.TableIndex()));
                if (builder != null)
                {
                    bundleResult = builder.Construire(reduction, declaration, ecran, reference, typeAttendu);
                }
                else
                {
                    // When no builder matches, the error names the rule, and Compiler stops on it.
                    bundleResult = new BundleResult<Noeud>();
                    bundleResult.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "Aucun builder de noeud trouvé pour répondre à la regle {0}", ((RuleConstantsEnum)reduction.Parent.TableIndex()).ToString()));
                }
            }
            return bundleResult;
        }

        #endregion
    }
}
