/*
 * Checks start-up behaviour against the shared Service fixture. IsAlive must answer 200 without a
 * dossier, and the 2019 preload must compile anomaly 1001. A provider built by hand on a failing
 * parametrage must throw from Initialiser, and Reinitialiser must then still return, throwing too,
 * within ten seconds. The last test compiles reference formulas through the registered
 * ICompilateur and its real parametrage. It checks that input fields, calculated references,
 * dotted links and the reference functions get their node types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Framework.Commun;
using Microsoft.Extensions.DependencyInjection;
using ParseurDicoDR;
using SELDANIX.Anomalies.Contrats;
using SELDANIX.Anomalies.Implementations;
using SELDANIX.Anomalies.Modeles;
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
            // The client built with null still gets 200.
            var reponse = service.Client(null).GetAsync("/anomalies/IsAlive").Result;

            Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
        }

        [Fact]
        public void LePrechargementCompileLesFormulesDuParametrage()
        {
            // As Program does in the background at start-up.
            var fournisseur = service.Services.GetServices<IFournisseurFormulesCompileesAnomalies>().First(f => f.SaitTraiter(2019));
            fournisseur.Initialiser();

            // Anomaly 1001 compiles to a binary operation with an input reference on its left.
            var racine = Assert.IsType<NoeudOperationBinaire>(fournisseur.ObtenirFormuleCompileePourAnomalie(1001));
            Assert.IsType<NoeudReferenceSaisie>(racine.OperandeGauche);
        }

        /// <summary>
        /// Answers every year. Both parametrage lookups throw InvalidOperationException("panne"),
        /// both versions are null, and Reinitialiser does nothing.
        /// </summary>
        private class ParametrageEnPanne : IFournisseurParametrageAnomalies
        {
            public bool SaitTraiter(int millesime) => true;

            public bool ObtenirParametragePourAnomalie(int anomalieId, out ParametrageAnomalie parametrage) => throw new InvalidOperationException("panne");

            public bool ObtenirParametragePourToutesLesAnomalies(out IEnumerable<ParametrageAnomalie> parametrage) => throw new InvalidOperationException("panne");

            public string ObtenirVersionParametrageCourante() => null;

            public string ObtenirVersionParametrage() => null;

            public void Reinitialiser()
            {
            }
        }

        [Fact]
        public void UnPrechargementEnEchecNeBloquePasLaReinitialisation()
        {
            // Built directly, not from the container, with the failing provider and the real
            // compiler, so the fixture's registered provider is left untouched.
            var fournisseur = new FournisseurFormulesCompileesAnomalies(2019, new[] { new ParametrageEnPanne() }, service.Services.GetRequiredService<ICompilateur>());
            // Initialiser lets the parametrage exception through.
            Assert.Throws<InvalidOperationException>(() => fournisseur.Initialiser());

            // Reinitialiser runs on another task. Wait returns false after 10000 ms, so a blocked
            // Reinitialiser fails the test instead of hanging it, and the inner assertion requires
            // the same exception type.
            Assert.True(Task.Run(() => Assert.Throws<InvalidOperationException>(() => fournisseur.Reinitialiser())).Wait(10000));
        }

        private Noeud Compiler(string formule)
        {
            // Compiles as a boolean calculation named "TEST" on declaration D2042 with an empty
            // screen, the same arguments ReglesTests uses.
            var resultat = service.Services.GetRequiredService<ICompilateur>().Compiler(2019, "D2042", "", "TEST", formule, TypeReferenceEnum.BooleenCalcule);
            Assert.True(resultat.IsOk, string.Join(" | ", resultat.Erreurs.Select(e => e.Message)));
            return resultat.Result;
        }

        [Fact]
        public void LesReferencesSeCompilentParLeParametrageReel()
        {
            // AAJ1 resolves through the parametrage to an input reference typed Valeur.
            var saisie = Assert.IsType<NoeudReferenceSaisie>(Assert.IsType<NoeudOperationBinaire>(Compiler("AAJ1 > 25000")).OperandeGauche);
            Assert.Equal(TypeReferenceEnum.Valeur, saisie.Type);

            // REVENUS is a calculated reference. Its compiled formula is an instruction wrapping
            // an Addition, and its Type includes the Valeur flag, possibly among others.
            var calculee = Assert.IsType<NoeudReferenceCalculee>(Assert.IsType<NoeudOperationBinaire>(Compiler("REVENUS >= 1")).OperandeGauche);
            Assert.Equal(OperateurBinaireEnum.Addition, Assert.IsType<NoeudOperationBinaire>(Assert.IsType<NoeudInstructionSimple>(calculee.FormuleCalculCompilee).Instruction).Operateur);
            Assert.True(calculee.Type.HasFlag(TypeReferenceEnum.Valeur));

            // In a dotted name the part before the dot becomes the node's Declaration.
            var lien = Assert.IsType<NoeudReferenceSaisie>(Assert.IsType<NoeudOperationBinaire>(Compiler("DECLARANT1.Sexe = \"Monsieur\"")).OperandeGauche);
            Assert.Equal("DECLARANT1", lien.Declaration);
            Assert.IsType<NoeudFonctionEstRempli>(Compiler("EstRempli(AAN1)"));
            Assert.IsType<NoeudFonctionEstRempliAdresse>(Compiler("EstRempliAdresse(AAR1)"));
            Assert.IsType<NoeudFonctionNombreDetailCrud>(Assert.IsType<NoeudOperationBinaire>(Compiler("NombreDetailCrud(AAV1) >= 2")).OperandeGauche);
            // SALAIRES expands to two references.
            Assert.Equal(2, Assert.IsType<NoeudFonctionSommeCases>(Compiler("SommeCases(SALAIRES)")).References.Count);
            Assert.IsType<NoeudFonctionNbCasesSaisies>(Compiler("NbCasesSaisies(AAJ1;AAJ2)"));
        }
    }
}
