/*
 * Compiles formula strings with one shared Compilateur, always for the same year, declaration,
 * screen, reference and TypeReferenceEnum.Valeur. The tests then check the shape of the Noeud tree
 * that comes back. They cover typed constants, operator precedence, comparisons and logic, the
 * si/alors forms, and functions that need no reference settings. They also cover the error
 * messages for lexical errors, syntax errors and rules that no builder handles. An empty formula
 * is also tested. Every call on the shared instance goes through a lock, so no two calls use it at
 * once.
 */
using System.Collections.Generic;
using Framework.Commun;
using ParseurDicoDR;
using Xunit;

namespace ParseurDicoDR.Tests
{
    /// <summary>
    /// Compiles formulas with the builders that need no reference settings, in the order Startup registers them.
    /// </summary>
    public class CompilateurTests
    {
        /// <summary>
        /// One instance, built once, is shared by every test. It has only reference-free builders;
        /// formulas with declaration references are compiled through the service's registered
        /// ICompilateur in the SELDANIX tests.
        /// </summary>
        private static readonly Compilateur compilateur = new Compilateur(new List<INoeudBuilder>
        {
            new NoeudFonctionCommuneInvalideBuilder(), new NoeudArgumentVariableBuilder(), new NoeudVariableBuilder(),
            new NoeudUnaireBuilder(), new NoeudTauxBuilder(), new NoeudSiAlorsResultatSinonResultatBuilder(),
            new NoeudSiAlorsResultatSinonExpressionBuilder(), new NoeudSiAlorsResultatBuilder(),
            new NoeudSiAlorsExpressionSinonExpressionBuilder(), new NoeudInstructionBuilder(), new NoeudFonctionAnneeBuilder(),
            new NoeudFonctionMoisBuilder(), new NoeudFonctionJourBuilder(), new NoeudFonctionDiffAnneeBuilder(),
            new NoeudFonctionAnneeReferenceBuilder(), new NoeudFonctionDateReferenceBuilder(), new NoeudFonctionInstanceExisteBuilder(),
            new NoeudFonctionSirenInvalideBuilder(), new NoeudFonctionSiretInvalideBuilder(), new NoeudFonctionPrenomInvalideBuilder(),
            new NoeudFonctionPrenomValideBuilder(), new NoeudFonctionLocationInvalideBuilder(), new NoeudFonctionNomInvalideBuilder(),
            new NoeudFonctionNomValideBuilder(), new NoeudFonctionDateBuilder(), new NoeudFonctionValBuilder(),
            new NoeudFonctionChaineBuilder(), new NoeudFonctionEstNonCocheReferenceBuilder(),
            new NoeudFonctionEstNonCocheReferenceSansParentheseBuilder(), new NoeudFonctionEstCocheReferenceSansParentheseBuilder(),
            new NoeudFonctionEstCocheReferenceBuilder(), new NoeudFonctionDeclarationNonProduiteBuilder(),
            new NoeudFonctionDeclarationProduiteBuilder(), new NoeudFonctionBuilder(), new NoeudEtatElementBuilder(),
            new NoeudConstanteBuilder(), new NoeudBinaireBuilder()
        });

        /// <summary>
        /// Asserts success and returns the root node; on failure the assertion text joins all error
        /// messages with " | ".
        /// </summary>
        private static Noeud Compiler(string formule)
        {
            BundleResult<Noeud> resultat;
            lock (compilateur)
            {
                resultat = compilateur.Compiler(2019, "2042", "ECRAN", "REF", formule, TypeReferenceEnum.Valeur);
            }
            Assert.True(resultat.IsOk, string.Join(" | ", resultat.Erreurs.ConvertAll(e => e.Message)));
            return resultat.Result;
        }

        /// <summary>
        /// Returns the bundle unchecked so tests can inspect failures or an empty result.
        /// </summary>
        private static BundleResult<Noeud> CompilerEnErreur(string formule)
        {
            lock (compilateur)
            {
                return compilateur.Compiler(2019, "2042", "ECRAN", "REF", formule, TypeReferenceEnum.Valeur);
            }
        }

        /// <summary>
        /// xUnit's IsType needs the exact type, not a subtype, and returns the cast node so
        /// assertions can go on into its children.
        /// </summary>
        private static T Est<T>(Noeud noeud) where T : Noeud => Assert.IsType<T>(noeud);

        /// <summary>
        /// The value is compared as an object, so the expected value's type must match too: numeric
        /// literals compile to decimal.
        /// </summary>
        private static void EstConstante(Noeud noeud, object valeur) => Assert.Equal(valeur, Est<NoeudConstante>(noeud).Valeur);

        [Fact]
        public void LesConstantesSontTypees()
        {
            // Both integer and decimal literals become decimal constants: 12 gives 12m and 1.5
            // gives 1.5m.
            EstConstante(Compiler("12"), 12m);
            EstConstante(Compiler("1.5"), 1.5m);
            // The quotes are stripped, the accents kept, and the constant is typed Chaine.
            var chaine = Est<NoeudConstante>(Compiler("\"Célibataire\""));
            Assert.Equal("Célibataire", chaine.Valeur);
            Assert.Equal(TypeReferenceEnum.Chaine, chaine.Type);
            // A $-prefixed name becomes a NoeudVariable whose Valeur keeps the $.
            Assert.Equal("$PersACharg", Est<NoeudVariable>(Compiler("$PersACharg")).Valeur);
        }

        [Fact]
        public void LArithmetiqueRespecteLesPrioritesEtIgnoreLePourcent()
        {
            // Traced: 1 + 2 * 3 - 4 / 2 parses as (1 + (2 * 3)) - (4 / 2). The root is a
            // Soustraction, its left is an Addition whose right is the Multiplication, and its
            // right is the Division.
            var addition = Est<NoeudOperationBinaire>(Compiler("1 + 2 * 3 - 4 / 2"));
            Assert.Equal(OperateurBinaireEnum.Soustraction, addition.Operateur);
            var gauche = Est<NoeudOperationBinaire>(addition.OperandeGauche);
            Assert.Equal(OperateurBinaireEnum.Addition, gauche.Operateur);
            Assert.Equal(OperateurBinaireEnum.Multiplication, Est<NoeudOperationBinaire>(gauche.OperandeDroit).Operateur);
            Assert.Equal(OperateurBinaireEnum.Division, Est<NoeudOperationBinaire>(addition.OperandeDroit).Operateur);

            // The parentheses make the Addition the left operand. The trailing % is dropped, so
            // the right operand is the constant 10, not 0.1.
            var parentheses = Est<NoeudOperationBinaire>(Compiler("(1 + 2) * 10%"));
            Assert.Equal(OperateurBinaireEnum.Multiplication, parentheses.Operateur);
            Assert.Equal(OperateurBinaireEnum.Addition, Est<NoeudOperationBinaire>(parentheses.OperandeGauche).Operateur);
            EstConstante(parentheses.OperandeDroit, 10m);

            // A leading minus gives a unary node around the constant 3.
            var moins = Est<NoeudOperationUnaire>(Compiler("-3"));
            EstConstante(moins.Operande, 3m);
        }

        [Fact]
        public void LesComparaisonsEtLaLogiqueSeComposent()
        {
            // Expected tree: OU at the root, ET of (1 < 2) and (3 >= 4) on its left, and the <>
            // comparison on its right. So ET binds tighter than OU.
            var ou = Est<NoeudOperationBinaire>(Compiler("1 < 2 ET 3 >= 4 OU non 5 <> 6"));
            Assert.Equal(OperateurBinaireEnum.OuLogique, ou.Operateur);
            var et = Est<NoeudOperationBinaire>(ou.OperandeGauche);
            Assert.Equal(OperateurBinaireEnum.EtLogique, et.Operateur);
            Assert.Equal(OperateurBinaireEnum.Inferieur, Est<NoeudOperationBinaire>(et.OperandeGauche).Operateur);
            Assert.Equal(OperateurBinaireEnum.SuperieurOuEgal, Est<NoeudOperationBinaire>(et.OperandeDroit).Operateur);
            // non porte sur la valeur qui le suit, la comparaison vient après.
            var different = Est<NoeudOperationBinaire>(ou.OperandeDroit);
            Assert.Equal(OperateurBinaireEnum.Different, different.Operateur);
            Assert.Equal(OperateurUnaireEnum.Non, Est<NoeudOperationUnaire>(different.OperandeGauche).Operateur);
            // The remaining comparison operators each map to their own enum value.
            Assert.Equal(OperateurBinaireEnum.Egal, Est<NoeudOperationBinaire>(Compiler("2 = 2")).Operateur);
            Assert.Equal(OperateurBinaireEnum.InferieurOuEgal, Est<NoeudOperationBinaire>(Compiler("2 <= 3")).Operateur);
            Assert.Equal(OperateurBinaireEnum.Superieur, Est<NoeudOperationBinaire>(Compiler("2 > 3")).Operateur);
        }

        [Fact]
        public void ResultatEtLesFormesSiAlors()
        {
            // An assignment to Resultat is wrapped in a NoeudInstructionSimple whose Instruction
            // is the assigned expression.
            EstConstante(Est<NoeudInstructionSimple>(Compiler("Resultat = 5")).Instruction, 5m);

            // A si used as an expression inside the assignment becomes
            // NoeudSiAlorsExpressionSinonExpression under the instruction.
            var siSinon = Est<NoeudSiAlorsExpressionSinonExpression>(Est<NoeudInstructionSimple>(Compiler("Resultat = si 1 > 0 alors 1 sinon 0")).Instruction);
            EstConstante(siSinon.ExpressionAlors, 1m);
            EstConstante(siSinon.ExpressionSinon, 0m);

            // The statement form closed by fin, assigning an element state, gives
            // NoeudSiAlorsResultat holding a NoeudEtatElement.
            var siResultat = Est<NoeudSiAlorsResultat>(Compiler("si 1 > 0 alors Resultat = ELEMENT_GRISE fin"));
            Assert.Equal("ELEMENT_GRISE", Est<NoeudEtatElement>(siResultat.Instruction).Etat);

            // Two assignments with no fin give the ResultatSinonResultat form; its
            // InstructionSinon is the constant 2 itself.
            var siDeux = Est<NoeudSiAlorsResultatSinonResultat>(Compiler("si 1 > 0 alors Resultat = 1 sinon Resultat = 2"));
            EstConstante(siDeux.InstructionSinon, 2m);

            // A sinon followed by a nested si gives the SinonExpression form; the two fin close
            // the inner and then the outer si.
            var siExpression = Est<NoeudSiAlorsResultatSinonExpression>(Compiler("si 1 > 0 alors Resultat = 1 sinon si 2 > 0 alors Resultat = 2 fin fin"));
            Assert.IsType<NoeudSiAlorsResultat>(siExpression.ExpressionSinon);
        }

        [Fact]
        public void LesFonctionsSansParametrage()
        {
            // Nested calls keep their argument node: Annee's Expression is the Date node.
            var annee = Est<NoeudFonctionAnnee>(Compiler("Annee(Date(\"25/12/2019\"))"));
            Assert.IsType<NoeudFonctionDate>(annee.Expression);
            Assert.IsType<NoeudFonctionMois>(Compiler("Mois(Date(\"25/12/2019\"))"));
            Assert.IsType<NoeudFonctionJour>(Compiler("Jour(DateReference())"));
            Assert.IsType<NoeudFonctionAnneeReference>(Compiler("AnneeReference()"));
            var chaine = Est<NoeudFonctionChaine>(Compiler("Chaine(Val(\"12\"))"));
            Assert.IsType<NoeudFonctionVal>(chaine.Expression);
            // Function arguments are separated by ";".
            Assert.IsType<NoeudFonctionDiffAnnee>(Compiler("DiffAnnee(DateReference(); Date(\"01/01/2000\"))"));
            // A bare name that no specific builder claims becomes a generic NoeudFonction carrying
            // that name.
            Assert.Equal("DotationAAJ1", Est<NoeudFonction>(Compiler("DotationAAJ1")).Nom);
            Assert.IsType<NoeudFonctionDeclarationProduite>(Compiler("DeclarationProduite(\"2042\")"));
            // Name checks answer true or false.
            Assert.Equal(TypeReferenceEnum.Bool, Compiler("NomValide(\"DUPONT\")").Type);
            Assert.Equal(TypeReferenceEnum.Bool, Compiler("NomInvalide(\"DUPONT\")").Type);
        }

        [Fact]
        public void LesErreursDeLexiqueEtDeSyntaxe()
        {
            // '#' fails at the lexer. The message has the form "Formule <text> => erreur
            // lexicale", and only the first error is checked.
            var lexique = CompilerEnErreur("1 + #");
            Assert.False(lexique.IsOk);
            Assert.Equal("Formule 1 + # => erreur lexicale", lexique.Erreurs[0].Message);

            var syntaxe = CompilerEnErreur("1 + * 2");
            // A misplaced operator yields exactly one error, a syntax error.
            Assert.Equal("Formule 1 + * 2 => erreur de syntaxe", Assert.Single(syntaxe.Erreurs).Message);

            // Une règle sans builder arrête la compilation avec son nom.
            var sansBuilder = CompilerEnErreur("Max(1, 2)");
            // The grammar accepts this call with a comma, but no builder in the list handles that
            // rule, and the error names it.
            Assert.Contains("RULE_FONCTIONS_MAX_LPAREN_COMMA_RPAREN", sansBuilder.Erreurs[0].Message);
        }

        [Fact]
        public void UneFormuleVideDonneUnResultatVide()
        {
            // An empty formula is not an error: IsOk is true and Result is null.
            var vide = CompilerEnErreur("");
            Assert.True(vide.IsOk);
            Assert.Null(vide.Result);
        }
    }
}
