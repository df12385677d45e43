/*
 * Runs formulas end to end: each test instance builds an HTTP context carrying the dossier header
 * and creates a service scope. From that scope it resolves the compiler and the 2019 evaluator,
 * then loads the values provider. Evaluer compiles as a boolean calculation and evaluates the
 * tree, and Valeur also asserts that evaluation succeeded. The numbers follow from the data set:
 * AAJ1 is 30000 and AAJ2 is 4000. Other tests check states, stores and formula providers directly,
 * and Dispose releases the scope after each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Framework.Commun;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using ParseurDicoDR;
using SELDANIX.Anomalies.Contrats;
using Xunit;

namespace SELDANIX.Tests
{
    /// <summary>
    /// The evaluation rules, through the Compilateur, Evaluateur and providers that Startup registers,
    /// within a request scope on the declaration "DUPONT JEAN" of the data set.
    /// </summary>
    [Collection(nameof(Service))]
    public sealed class ReglesTests : IDisposable
    {
        /// <summary>
        /// Owns the scoped services of one test and is disposed in Dispose.
        /// </summary>
        private readonly IServiceScope portee;
        private readonly ICompilateur compilateur;
        private readonly IEvaluateur evaluateur;

        public ReglesTests(Service service)
        {
            // The header is placed on a context set on the accessor before the scope exists and
            // before any scoped service is resolved from it.
            var contexte = new DefaultHttpContext();
            contexte.Request.Headers["RepertoireDossier"] = Service.BaseDossier;
            service.Services.GetRequiredService<IHttpContextAccessor>().HttpContext = contexte;
            portee = service.Services.CreateScope();
            compilateur = portee.ServiceProvider.GetRequiredService<ICompilateur>();
            // Takes the first evaluator that handles 2019; First throws if none does.
            evaluateur = portee.ServiceProvider.GetServices<IEvaluateur>().First(e => e.SaitTraiter(2019));
            // Loads DUPONT JEAN into the values provider; this must come before any evaluation.
            portee.ServiceProvider.GetServices<IFournisseurValeurs>().First(f => f.SaitTraiter(2019)).Initialiser("DUPONT JEAN");
        }

        public void Dispose() => portee.Dispose();

        /// <summary>
        /// Asserts that compilation succeeded but returns the evaluation unchecked, so tests can
        /// assert failures.
        /// </summary>
        private BundleResult<object> Evaluer(string formule)
        {
            var noeud = compilateur.Compiler(2019, "D2042", "", "TEST", formule, TypeReferenceEnum.BooleenCalcule);
            Assert.True(noeud.IsOk, string.Join(" | ", noeud.Erreurs.Select(e => e.Message)));
            return evaluateur.Evaluer(noeud.Result);
        }

        private object Valeur(string formule)
        {
            var resultat = Evaluer(formule);
            Assert.True(resultat.IsOk, formule + " : " + string.Join(" | ", resultat.Erreurs.Select(e => e.Message)));
            return resultat.Result;
        }

        [Fact]
        public void LesOperateursSuiventLeTypeDeLeursOperandes()
        {
            // These three results fix the inputs: 30000 + 4000 = 34000, 30000 - 4000 * 2 = 22000,
            // 30000 / 4 = 7500. Convert is used because the runtime numeric type may vary.
            Assert.Equal(34000m, Convert.ToDecimal(Valeur("AAJ1 + AAJ2")));
            Assert.Equal(22000m, Convert.ToDecimal(Valeur("AAJ1 - AAJ2 * 2")));
            Assert.Equal(7500m, Convert.ToDecimal(Valeur("AAJ1 / 4")));
            // 30000 > 25000, 4000 <= 4000 and 30000 <> 4000 are all true.
            Assert.Equal(true, Valeur("AAJ1 > 25000 ET AAJ2 <= 4000 ET AAJ1 <> AAJ2"));
            Assert.Equal(true, Valeur("AAJ1 < 100 OU non (AAJ2 >= 5000)"));
            Assert.Equal(true, Valeur("AAN1 = \"Jean Dupont\""));
            Assert.Equal(-4000m, Convert.ToDecimal(Valeur("-AAJ2")));
            // A calculated reference is evaluated through its own formula.
            Assert.Equal(true, Valeur("REVENUS = 34000"));
        }

        [Fact]
        public void UneOperationSurDesTypesIncompatiblesEstUneErreur()
        {
            // Adding text to a number returns a failed result instead of throwing.
            var resultat = Evaluer("AAN1 + AAJ1");

            Assert.False(resultat.IsOk);
            // ERRONE = AAN1 + AAJ1: a sum over it is an error too, not AAJ1 alone.
            Assert.False(Evaluer("SommeCases(AAJ1;ERRONE)").IsOk);
            // The stub's warning on DotationAAJ1 is kept through non.
            Assert.False(Evaluer("non DotationAAJ1").IsOk);
            // A product beyond the int range is an error, not a wrapped value.
            Assert.ThrowsAny<ApplicationException>(() => Evaluer("AAJ1 * AAJ1 * AAJ1"));
        }

        [Fact]
        public void LesFormesSiAlors()
        {
            // AAB1 is checked, so the alors branch gives 1.
            Assert.Equal(1m, Convert.ToDecimal(Valeur("Resultat = si EstCoche(AAB1) alors 1 sinon 2")));
            // 30000 is not over 50000, so the sinon branch gives 2.
            Assert.Equal(2m, Convert.ToDecimal(Valeur("si AAJ1 > 50000 alors Resultat = 1 sinon Resultat = 2 fin")));
            // A false condition with no sinon leaves the result null.
            Assert.Null(Valeur("si AAJ1 > 50000 alors Resultat = 1 fin"));
            // The outer test fails and the nested 4000 > 1 holds, so the result is 3.
            Assert.Equal(3m, Convert.ToDecimal(Valeur("si AAJ1 > 50000 alors Resultat = 1 sinon si AAJ2 > 1 alors Resultat = 3 fin fin")));
        }

        [Fact]
        public void LesFonctionsDeDate()
        {
            // AAF1 is 05/12/1980.
            Assert.Equal(1980, Convert.ToInt32(Valeur("Annee(AAF1)")));
            Assert.Equal(12, Convert.ToInt32(Valeur("Mois(AAF1)")));
            Assert.Equal(5, Convert.ToInt32(Valeur("Jour(AAF1)")));
            Assert.Equal(true, Valeur("AAF1 < Date(\"01/01/1990\")"));
            // DateReference() is 01/01/2018.
            Assert.Equal(38, Convert.ToInt32(Valeur("DiffAnnee(DateReference(); AAF1)")));
            // AAF2 is 23/07/1987: a day over 12, written and read back in fr-FR whatever the current culture.
            Assert.Equal(31, Convert.ToInt32(Valeur("DiffAnnee(DateReference(); AAF2)")));
            // Under en-US, 23/07 would read as month 23. The culture is restored in finally so
            // later tests keep theirs.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Assert.Equal(31, Convert.ToInt32(Valeur("DiffAnnee(DateReference(); AAF2)")));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // Dates compare by value for both = and <>.
            Assert.Equal(true, Valeur("AAF1 = AAF1"));
            Assert.Equal(true, Valeur("AAF1 <> AAF2"));
        }

        [Fact]
        public void UneExpressionSansValeurDonneUnResultatVide()
        {
            // AAC1 has no value in the declaration.
            Assert.Null(Valeur("Chaine(AAC1)"));
            Assert.Null(Valeur("Date(AAC1)"));
        }

        [Fact]
        public void UneReferenceCalculeeLitUneAutreReferenceCalculee()
        {
            // TOTAL_MAJORE = TOTAL_FOYER + 1, TOTAL_FOYER = AAJ1 * 2, neither compiled before.
            Assert.Equal(60001m, Convert.ToDecimal(Valeur("TOTAL_MAJORE")));
        }

        [Fact]
        public void UneValeurMemoriseePourUneReferenceCalculeeEstReprise()
        {
            // The memorised 50000 is returned instead of computing AAJ1 + AAJ2 = 34000.
            portee.ServiceProvider.GetServices<IFournisseurValeurs>().First(f => f.SaitTraiter(2019)).MemoriserValeur("D2042", "REVENUS", 50000L);

            Assert.Equal(50000m, Convert.ToDecimal(Valeur("REVENUS")));
        }

        [Fact]
        public void LesInstancesEtLesDeclarantsDuDossier()
        {
            // PAC1 exists in the dossier and PAC2 does not.
            Assert.Equal(true, Valeur("InstanceExiste(\"PAC1\")"));
            Assert.Equal(false, Valeur("InstanceExiste(\"PAC2\")"));
            Assert.Equal(true, Valeur("DECLARANT2.Sexe = \"Madame\""));
            Assert.Equal(true, Valeur("DECLARANT2.PaysNaissance = \"GUERNESEY\""));
        }

        [Fact]
        public void LesFonctionsDAdresseDeCrudDeListeEtDeCase()
        {
            Assert.Equal(true, Valeur("EstRempliAdresse(AAR1)"));
            Assert.Equal(false, Valeur("EstAdresseVide(AAR1)"));
            Assert.Equal("75001", Valeur("ADRESSEN.CP"));
            // AAV1 has two rows, as its CRUD root's Occurrences confirms below.
            Assert.Equal(2, Convert.ToInt32(Valeur("NombreDetailCrud(AAV1)")));
            Assert.Equal(34000m, Convert.ToDecimal(Valeur("SommeCases(SALAIRES)")));
            // A calculated reference is summed through its formula: AAJ1 + REVENUS.
            Assert.Equal(64000m, Convert.ToDecimal(Valeur("SommeCases(AAJ1;REVENUS)")));
            // The current address is abroad (AdresseMonde) with its country filled in.
            Assert.Equal(true, Valeur("ADRESSEACTUELLE.DonneesObligatoiresRemplies"));
            // Only two of the three fields count as entered.
            Assert.Equal(2, Convert.ToInt32(Valeur("NbCasesSaisies(AAJ1;AAJ2;AAV1)")));
            Assert.Equal(true, Valeur("EstCoche(AAB1)"));
            // The unparenthesised form is accepted too.
            Assert.Equal(false, Valeur("EstNonCoche AAB1"));
            Assert.Equal(true, Valeur("DeclarationProduite(\"2042\") ET non DeclarationProduite(\"2044\")"));
        }

        [Fact]
        public void UneSecondeDeclarationOuClasseEstLueAussi()
        {
            var store = portee.ServiceProvider.GetRequiredService<IDataStoreValeursHorsDico>();
            // The store reads either declaration by name, not only the one loaded in the
            // constructor.
            Assert.Equal("DUPONT JEAN", store.ObtenirInformationsGeneralesDeclaration("DUPONT JEAN").Result.Nom);
            Assert.Equal("MARTIN LUC", store.ObtenirInformationsGeneralesDeclaration("MARTIN LUC").Result.Nom);

            var crud = portee.ServiceProvider.GetRequiredService<IFournisseurValeursCrud>();
            Assert.Equal(2, crud.ObtenirRacineCrud("D2042", "AAV1").Result.Occurrences);
            // CRUD roots are read for class D2044 as well as D2042.
            Assert.Equal(3, crud.ObtenirRacineCrud("D2044", "ABV1").Result.Occurrences);
        }

        [Fact]
        public void LesFormulesDUneReferenceSontCompileesOuSignalees()
        {
            var formules = portee.ServiceProvider.GetRequiredService<IFournisseurFormulesCompilees>();
            // The combo lines of AAN1 for the "null" screen.
            Assert.Equal(2, formules.ObtenirFormuleCompileeComboPourReference("D2042", new List<string> { "null" }, "AAN1").Count);
            // INCOMPLET = "AAJ1 +" fails each time it is asked for.
            Assert.Throws<ApplicationException>(() => formules.ObtenirFormuleCompileePourReference("D2042", null, "INCOMPLET"));
            Assert.Throws<ApplicationException>(() => formules.ObtenirFormuleCompileePourReference("D2042", null, "INCOMPLET"));
            // A field entered directly, without formula, is not recursive.
            Assert.False(portee.ServiceProvider.GetRequiredService<IFournisseurParametrageReferences>().EstReferenceRecursive("D2042", new List<string>(), "AAJ1"));
        }

        [Fact]
        public void LesEtatsDUnElementSuiventSesFormules()
        {
            // With no supplied values, AAC1 is not greyed, mandatory and hidden.
            var coche = evaluateur.Evaluer("D2042", null, "AAC1");
            Assert.True(coche.IsOk, string.Join(" | ", coche.Erreurs.Select(e => e.Message)));
            Assert.False(coche.Result.ValeurGrise);
            Assert.True(coche.Result.ValeurObligatoire);
            Assert.False(coche.Result.ValeurVisible);

            // Supplying AAB1 with ValeurCalcul "0" makes AAC1 greyed and no longer mandatory.
            var decoche = evaluateur.Evaluer("D2042", new List<ReferenceValorisee> { new ReferenceValorisee { Declaration = "D2042", Reference = "AAB1", ValeurCalcul = "0" } }, "AAC1");
            Assert.True(decoche.Result.ValeurGrise);
            Assert.False(decoche.Result.ValeurObligatoire);
        }

        [Fact]
        public void LExtracteurDonneLesDependancesDUneReferenceCalculee()
        {
            var formules = portee.ServiceProvider.GetRequiredService<IFournisseurFormulesCompilees>();
            // REVENUS is compiled first, with its result ignored, before its linked references are
            // asked for.
            formules.ObtenirFormuleCompileePourReference("D2042", null, "REVENUS");

            var liees = formules.ObtenirReferencesLiees("D2042", new List<string> { "REVENUS" });

            // Both inputs of REVENUS = AAJ1 + AAJ2 are listed.
            Assert.Contains(liees, r => r.Reference == "AAJ1");
            Assert.Contains(liees, r => r.Reference == "AAJ2");
        }
    }
}
