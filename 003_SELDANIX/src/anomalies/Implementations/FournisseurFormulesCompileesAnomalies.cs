/*
 * Compiles and caches the anomaly formulas of one vintage as boolean expressions, keyed by anomaly
 * id. The settings provider is the first injected one that handles the vintage. Formulas are
 * compiled on demand by ObtenirFormuleCompileePourAnomalie or all at once by Initialiser, and both
 * paths share the dictionary under a lock on it. Reinitialiser waits for a running full
 * compilation, clears the cache, reloads the settings and compiles everything again.
 */
using ParseurDicoDR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SELDANIX.Anomalies.Contrats;
using System.Globalization;
using SELDANIX.Anomalies.Modeles;

namespace SELDANIX.Anomalies.Implementations
{
    public class FournisseurFormulesCompileesAnomalies : IFournisseurFormulesCompileesAnomalies, IStrategieMillesime
    {

        /// <summary>
        /// True while CompilerToutesLesFormules runs; volatile so the spin in Reinitialiser,
        /// possibly on another thread, reads the current value.
        /// </summary>
        private volatile bool etatInitialisation;

        private readonly int millesimeTraite;

        private readonly ICompilateur compilateur;
        private readonly IFournisseurParametrageAnomalies fournisseurParametrageAnomalies;
        private readonly Dictionary<int, Noeud> dicoFormulesCompileesAnomalies = new Dictionary<int, Noeud>();
        public FournisseurFormulesCompileesAnomalies(int millesime, IEnumerable<IFournisseurParametrageAnomalies> fournisseurParametrageAnomalies, ICompilateur compilateur)
        {
            this.millesimeTraite = millesime;
            // First throws InvalidOperationException when no provider handles the vintage, so
            // construction fails.
            this.fournisseurParametrageAnomalies = fournisseurParametrageAnomalies.First((f) => { return f.SaitTraiter(millesime); });
            this.compilateur = compilateur;
        }

        public Noeud ObtenirFormuleCompileePourAnomalie(int anomalieId)
        {
            ParametrageAnomalie dto;
            // Le dictionnaire et le compilateur sont partagés avec le préchargement, qui tourne en arrière-plan.
            lock (dicoFormulesCompileesAnomalies)
            {
                // A compile error or missing settings throws without caching anything, so the next
                // call for that id tries again.
                if (!dicoFormulesCompileesAnomalies.ContainsKey(anomalieId))
                {
                    if (fournisseurParametrageAnomalies.ObtenirParametragePourAnomalie(anomalieId, out dto))
                    {
                        // The formula is named by the anomaly id written with the invariant
                        // culture, and the screen is empty.
                        var resultat = compilateur.Compiler(millesimeTraite, BidouillesOutil.ObtenirNomDeclarationDepuisCodeDeclarationPourAnomalies(dto.DeclarationId), string.Empty, anomalieId.ToString(CultureInfo.InvariantCulture), dto.Formule, TypeReferenceEnum.BooleenCalcule);
                        if (resultat.IsOk)
                        {
                            dicoFormulesCompileesAnomalies.Add(anomalieId, resultat.Result);
                        }
                        else
                        {
                            throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "une erreur de compilation s'est produite pour l'anomalie {0}; formule à compiler : {1}", anomalieId, dto.Formule));
                        }
                    }
                    else
                    {
                        throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "aucun paramétrage n'existe pour l'anomalie {0}", anomalieId));
                    }
                }

                return dicoFormulesCompileesAnomalies[anomalieId];
            }
        }

        protected void CompilerToutesLesFormules()
        {
            this.etatInitialisation = true;
            try
            {
                IEnumerable<ParametrageAnomalie> paramsAnomalies;
                if (this.fournisseurParametrageAnomalies.ObtenirParametragePourToutesLesAnomalies(out paramsAnomalies))
                {
                    foreach (var parametrage in paramsAnomalies)
                    {
                        // Locking per formula lets on-demand requests run between two
                        // compilations; TryAdd keeps a formula already compiled on demand instead
                        // of throwing.
                        lock (this.dicoFormulesCompileesAnomalies)
                        {
                            var compilationResult = this.compilateur.Compiler(this.millesimeTraite, BidouillesOutil.ObtenirNomDeclarationDepuisCodeDeclarationPourAnomalies(parametrage.DeclarationId), string.Empty, parametrage.Id.ToString(CultureInfo.InvariantCulture), parametrage.Formule, TypeReferenceEnum.BooleenCalcule);
                            // A formula that does not compile is left out, so that ObtenirFormuleCompileePourAnomalie reports it.
                            if (compilationResult.IsOk)
                            {
                                this.dicoFormulesCompileesAnomalies.TryAdd(parametrage.Id, compilationResult.Result);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Clearing the flag even when compilation throws stops Reinitialiser from spinning
                // forever.
                this.etatInitialisation = false;
            }
        }

        public void Initialiser()
        {
            this.CompilerToutesLesFormules();
        }

        public bool SaitTraiter(int millesime)
        {
            return this.millesimeTraite == millesime;
        }

        public void Reinitialiser()
        {
            // Waiting first ensures a full compilation still in progress cannot add its remaining
            // formulas after the clear.
            SpinWait.SpinUntil(() => !etatInitialisation);

            lock (this.dicoFormulesCompileesAnomalies)
            {
                this.dicoFormulesCompileesAnomalies.Clear();
            }
            // Settings are reloaded before recompiling, so Initialiser compiles the refreshed
            // formulas.
            fournisseurParametrageAnomalies.Reinitialiser();
            this.Initialiser();
        }
    }
}
