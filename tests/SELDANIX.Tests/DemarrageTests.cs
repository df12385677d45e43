using System.Linq;
using System.Net;
using Framework.Commun;
using Microsoft.Extensions.DependencyInjection;
using ParseurDicoDR;
using SELDANIX.Anomalies.Contrats;
using Xunit;

namespace SELDANIX.Tests
{
    [Collection(nameof(Service))]
    public class DemarrageTests
    {
        private readonly Service service;

        public DemarrageTests(Service service)
        {
            this.service = service;
        }

        [Fact]
        public void IsAliveRepond200()
        {
            var reponse = service.Client(null).GetAsync("/anomalies/IsAlive").Result;

            Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
        }

        [Fact]
        public void LePrechargementCompileLesFormulesDuParametrage()
        {
            // As Program does in the background at start-up.
            var fournisseur = service.Services.GetServices<IFournisseurFormulesCompileesAnomalies>().First(f => f.SaitTraiter(2019));
            fournisseur.Initialiser();

            var racine = Assert.IsType<NoeudOperationBinaire>(fournisseur.ObtenirFormuleCompileePourAnomalie(1001));
            Assert.IsType<NoeudReferenceSaisie>(racine.OperandeGauche);
        }

        private Noeud Compiler(string formule)
        {
            var resultat = service.Services.GetRequiredService<ICompilateur>().Compiler(2019, "D2042", "", "TEST", formule, TypeReferenceEnum.BooleenCalcule);
            Assert.True(resultat.IsOk, string.Join(" | ", resultat.Erreurs.Select(e => e.Message)));
            return resultat.Result;
        }

        [Fact]
        public void LesReferencesSeCompilentParLeParametrageReel()
        {
            var saisie = Assert.IsType<NoeudReferenceSaisie>(Assert.IsType<NoeudOperationBinaire>(Compiler("AAJ1 > 25000")).OperandeGauche);
            Assert.Equal(TypeReferenceEnum.Valeur, saisie.Type);

            var calculee = Assert.IsType<NoeudReferenceCalculee>(Assert.IsType<NoeudOperationBinaire>(Compiler("REVENUS >= 1")).OperandeGauche);
            Assert.Equal(OperateurBinaireEnum.Addition, Assert.IsType<NoeudOperationBinaire>(Assert.IsType<NoeudInstructionSimple>(calculee.FormuleCalculCompilee).Instruction).Operateur);
            Assert.True(calculee.Type.HasFlag(TypeReferenceEnum.Valeur));

            var lien = Assert.IsType<NoeudReferenceSaisie>(Assert.IsType<NoeudOperationBinaire>(Compiler("DECLARANT1.Sexe = \"Monsieur\"")).OperandeGauche);
            Assert.Equal("DECLARANT1", lien.Declaration);
            Assert.IsType<NoeudFonctionEstRempli>(Compiler("EstRempli(AAN1)"));
            Assert.IsType<NoeudFonctionEstRempliAdresse>(Compiler("EstRempliAdresse(AAR1)"));
            Assert.IsType<NoeudFonctionNombreDetailCrud>(Assert.IsType<NoeudOperationBinaire>(Compiler("NombreDetailCrud(AAV1) >= 2")).OperandeGauche);
            Assert.Equal(2, Assert.IsType<NoeudFonctionSommeCases>(Compiler("SommeCases(SALAIRES)")).References.Count);
            Assert.IsType<NoeudFonctionNbCasesSaisies>(Compiler("NbCasesSaisies(AAJ1;AAJ2)"));
        }
    }
}
