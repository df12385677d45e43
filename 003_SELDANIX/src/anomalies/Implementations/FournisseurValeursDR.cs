/*
 * Loads every value of one declaration into an in-memory dictionary keyed "Declaration.Reference"
 * and serves those values back, converting them to the requested type. The constructor picks, from
 * the injected stores, the first dictionary store and the first non-dictionary store whose
 * SaitTraiter accepts the vintage passed in. Initialiser must run with the declaration identifier
 * before any lookup. It runs six loading tasks one after another, each reading one category
 * (declarants, addresses, dependants, dictionary values, general information, address-typed
 * references) and writing through MemoriserValeur. ObtenirUneValeurSaisie then reads the
 * dictionary and turns stored strings into DateTime or bool according to the requested type.
 */
using Framework.Commun;
using Newtonsoft.Json.Linq;
using ParseurDicoDR;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FormuleCalc.ModelesMappes;
using SELDANIX.Anomalies.Contrats;
using ParseurDicoDR.TypesComplexes;

namespace SELDANIX.Anomalies.Implementations
{
    public class FournisseurValeursDR : IFournisseurValeurs, IStrategieMillesime
    {
        /// <summary>
        /// Vintage fixed at construction; it chooses the data stores and is the only vintage
        /// SaitTraiter accepts.
        /// </summary>
        private readonly int millesimeTraite;
        private readonly IDataStoreValeurs dataStoreValeursDico;
        private readonly IDataStoreValeursHorsDico dataStoreHorsDico;
        private readonly IBlowFish blowFish;
        /// <summary>
        /// Keys use an invariant-culture, case-insensitive comparer, so "DECLARANT1.Prenom" and
        /// "declarant1.prenom" name the same entry. Initialiser writes to it from one task at a
        /// time, because each task is awaited before the next one starts.
        /// </summary>
        private readonly Dictionary<string, ReferenceValorisee> dicoValeursReferences;

        public FournisseurValeursDR(int millesime, IEnumerable<IDataStoreValeursHorsDico> dataStoreValeursHorsDico, IEnumerable<IDataStoreValeurs> dataStoreValeursDico, IBlowFish blowFish)
        {
            millesimeTraite = millesime;
            var comparateur = StringComparer.InvariantCultureIgnoreCase;
            if (dicoValeursReferences == null)
                dicoValeursReferences = new Dictionary<string, ReferenceValorisee>(comparateur);

            // First throws InvalidOperationException when no injected store accepts the vintage,
            // so construction fails instead of keeping a null store. When several stores accept
            // it, the first in enumeration order wins.
            this.dataStoreValeursDico = dataStoreValeursDico.First(d => d.SaitTraiter(millesimeTraite));
            this.dataStoreHorsDico = dataStoreValeursHorsDico.First(d => d.SaitTraiter(millesimeTraite));
            // The cipher is used only in Initialiser, to decrypt declarant names before they are
            // stored.
            this.blowFish = blowFish;
        }

        /// <summary>
        /// The generic critere must be a string holding the declaration identifier. Any other type,
        /// or null, raises ArgumentException before any store is read. Calling it again adds to or
        /// overwrites the existing entries and clears nothing first.
        /// </summary>
        public void Initialiser<T>(T critere)
        {
            string declaration = critere as string;
            if (declaration == null)
                throw new ArgumentException("le critere d'initalisation doit être de type string");

            // Six unstarted tasks, each reading one data category and storing its fields. A
            // category whose result is not IsOk is skipped without error instead of failing the
            // load.
            var t = new Task[]
            {
                new Task(()=>

                    {
                        // Declarant names arrive encrypted and are decrypted with DecryptECB.
                        // Dates arrive as strings of day, month and year digits.
                        var lesDeclarants = dataStoreHorsDico.ObtenirListeDeclarants(declaration);
                        if (lesDeclarants.IsOk)
                            foreach (var d in lesDeclarants.Result)
                            {
                                // Indice 1 maps to DECLARANT1. Every other index, 0 or 3 for
                                // example, maps to DECLARANT2, so two rows whose index is not 1
                                // overwrite each other's keys.
                                string nomCalcul = d.Indice == 1 ? "DECLARANT1" : "DECLARANT2";

                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "NomNaissance", ValeurCalcul = blowFish.DecryptECB(d.NomNaissance) });
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "NomUsageMarital", ValeurCalcul = blowFish.DecryptECB(d.NomUsageMarital) });
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "Prenom", ValeurCalcul = blowFish.DecryptECB(d.Prenom) });
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "Sexe", ValeurCalcul = d.Sexe?.Trim() });
                                // The country code is cast to a nullable enum and converted by
                                // BidouillesOutil.ObtenirPays. Addresses and dependants use the
                                // same conversion.
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "PaysNaissance", ValeurCalcul = BidouillesOutil.ObtenirPays((ListePaysEnum?)d.PaysNaissance) });
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "DepartementNaissance", ValeurCalcul = d.DepartementNaissance });
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "CommuneNaissance", ValeurCalcul = d.CommuneNaissance });
                                // une chaine "ddmmyyyy" avec 0 à gauche effacés...
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "DateNaissancePI", ValeurCalcul = d.DateNaissancePI == null ? null : (object)DateTime.ParseExact(d.DateNaissancePI.PadLeft(8, '0'), "ddMMyyyy", CultureInfo.InvariantCulture) });
                                // Padding restores a dropped leading zero: "1021990" becomes
                                // "01021990", which parses as 1 February 1990. A string that still
                                // fails the ddMMyyyy pattern throws FormatException, which aborts
                                // this task and the whole Initialiser.
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "DateNaissance", ValeurCalcul = d.DateNaissance == null ? null : (object)DateTime.ParseExact(d.DateNaissance.PadLeft(8, '0'), "ddMMyyyy", CultureInfo.InvariantCulture) });
                                // Stored as a bool: null and 0 give false, and any other number
                                // gives true.
                                MemoriserValeur(new ReferenceValorisee { Declaration = nomCalcul, Reference = "EtatCivilIdentiquePI", ValeurCalcul = (d.EtatCivilIdentiquePI != null && d.EtatCivilIdentiquePI != 0) });
                            }
                    }),

                new Task(()=>
                {
                    // Addresses of the household and of dependants are stored under each address's
                    // own Cle. Both reads must be IsOk, otherwise no address is stored.
                    var lesAdresses = dataStoreHorsDico.ObtenirListeAdresses(declaration);
                    var lesAdressesPersonnesACharge = dataStoreHorsDico.ObtenirListeAdressesPersonnesACharge(declaration);
                    if (lesAdresses.IsOk && lesAdressesPersonnesACharge.IsOk)
                    {
                        // The household list comes first, so a dependant address with the same Cle
                        // overwrites it.
                        var toutesLesAdresses = new List<Adresse>(lesAdresses.Result);
                        toutesLesAdresses.AddRange(lesAdressesPersonnesACharge.Result);

                        foreach (var a in toutesLesAdresses)
                        {
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Pays", ValeurCalcul = BidouillesOutil.ObtenirPays((ListePaysEnum?)a.Pays) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Departement", ValeurCalcul = a.Departement });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "CP", ValeurCalcul = a.CP });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Commune", ValeurCalcul = a.Commune });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "NomVoie", ValeurCalcul = a.NomVoie });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "NumVoie", ValeurCalcul = a.NumVoie });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Num", ValeurCalcul = a.Num });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Complement", ValeurCalcul = a.Complement });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Nature", ValeurCalcul = a.Nature });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "DateDepart", ValeurCalcul = a.DateDepart });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "DateRetour", ValeurCalcul = a.DateRetour });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "DateDemenagement", ValeurCalcul = a.DateDemenagement });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Titre", ValeurCalcul = a.Titre });
                            // Numeric flags become bools: 0 is false and any other value is true.
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "AdresseNonTrouvee", ValeurCalcul = (a.AdresseNonTrouvee != 0) });
                            // AdresseFrance keeps three states: null stays null, 0 gives false and
                            // any other value gives true. AdresseMonde below is its negation and
                            // has the same null case.
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "AdresseFrance", ValeurCalcul = a.AdresseFrance == null ? null : (object)(a.AdresseFrance != 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "BP", ValeurCalcul = a.BP });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "BureauDistributeur", ValeurCalcul = a.BureauDistributeur });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Telephone", ValeurCalcul = a.Telephone });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Fax", ValeurCalcul = a.Fax });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "EMail", ValeurCalcul = a.EMail });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "AdresseMonde", ValeurCalcul = a.AdresseFrance == null ? null : (object)(a.AdresseFrance == 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Changement", ValeurCalcul = (a.Changement != 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "NumAppt", ValeurCalcul = a.NumAppt });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "EtageAppt", ValeurCalcul = a.EtageAppt });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "EscalierAppt", ValeurCalcul = a.EscalierAppt });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "LieuDit", ValeurCalcul = a.LieuDit });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "ResidenceAppt", ValeurCalcul = a.ResidenceAppt });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "BatimentAppt", ValeurCalcul = a.BatimentAppt });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "NbPiecesAppt", ValeurCalcul = a.NbPiecesAppt });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Proprietaire", ValeurCalcul = (a.Proprietaire != 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Locataire", ValeurCalcul = (a.Locataire != 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Colocataire", ValeurCalcul = (a.Colocataire != 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "Heberge", ValeurCalcul = (a.Heberge != 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "NomProprietaire", ValeurCalcul = a.NomProprietaire });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "PrenomProprietaire", ValeurCalcul = a.PrenomProprietaire });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "NomColocataire", ValeurCalcul = a.NomColocataire });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "PrenomColocataire", ValeurCalcul = a.PrenomColocataire });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "NomHebergeur", ValeurCalcul = a.NomHebergeur });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "PrenomHebergeur", ValeurCalcul = a.PrenomHebergeur });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "RepartitionRevenus", ValeurCalcul = a.RepartitionRevenus });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "NomDestinataire", ValeurCalcul = a.NomDestinataire });
                            MemoriserValeur(new ReferenceValorisee { Declaration = a.Cle, Reference = "PrenomDestinataire", ValeurCalcul = a.PrenomDestinataire });
                        }
                    }
                }),

                new Task(()=>
                {
                    // Dependants are stored under their own Cle. Their names are stored as read,
                    // without decryption, and DateNaissance keeps its source form instead of being
                    // parsed.
                    var lesPersonnesACharge = dataStoreHorsDico.ObtenirListePersonneACharge(declaration);
                    if (lesPersonnesACharge.IsOk)
                        foreach (var d in lesPersonnesACharge.Result)
                        {
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "Nom", ValeurCalcul = d.Nom });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "NomUsageMarital", ValeurCalcul = d.NomUsageMarital });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "Prenom", ValeurCalcul = d.Prenom });
                            // Qualite is translated by an indexed lookup in
                            // BidouillesOutil.DicoTypePersonneACharge.
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "Qualite", ValeurCalcul = BidouillesOutil.DicoTypePersonneACharge[d.Qualite] });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "DateNaissance", ValeurCalcul = d.DateNaissance });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "PaysNaissance", ValeurCalcul = BidouillesOutil.ObtenirPays((ListePaysEnum?)d.PaysNaissance) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "CommuneNaissance", ValeurCalcul = d.CommuneNaissance });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "DepartementNaissance", ValeurCalcul = d.DepartementNaissance });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "TitulaireCICMI", ValeurCalcul = (d.TitulaireCICMI != 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "Profession", ValeurCalcul = d.Profession });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "NomAutreParent", ValeurCalcul = d.NomAutreParent });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "PrenomAutreParent", ValeurCalcul = d.PrenomAutreParent });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "RattachementLogementPrivatif", ValeurCalcul = (d.RattachementLogementPrivatif != 0) });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "RattachementDepartement", ValeurCalcul = d.RattachementDepartement });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "RattachementCodePostal", ValeurCalcul = d.RattachementCodePostal });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "RattachementCommune", ValeurCalcul = d.RattachementCommune });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "RattachementNomVoie", ValeurCalcul = d.RattachementNomVoie });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "RattachementNatureVoie", ValeurCalcul = d.RattachementNatureVoie });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "FoyerRattachement", ValeurCalcul = d.FoyerRattachement });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "NomPrenomConjoint", ValeurCalcul = d.NomPrenomConjoint });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "NomPrenomEnfant1", ValeurCalcul = d.NomPrenomEnfant1 });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "NomPrenomEnfant2", ValeurCalcul = d.NomPrenomEnfant2 });
                            MemoriserValeur(new ReferenceValorisee { Declaration = d.Cle, Reference = "NomPrenomEnfant3", ValeurCalcul = d.NomPrenomEnfant3 });
                        }
                }),

                new Task(()=>
                {
                    // Dictionary-defined values already arrive as ReferenceValorisee objects. They
                    // are stored unchanged under their own Declaration and Reference.
                    var lesValeurReference = dataStoreValeursDico.ObtenirListeValeurReference(declaration);
                    if (lesValeurReference.IsOk)
                        foreach (var d in lesValeurReference.Result)
                            MemoriserValeur(d);
                }),

                new Task(()=>
                {
                    // General information goes under the fixed declaration name
                    // "InformationsDeclaration", which gives keys such as
                    // "InformationsDeclaration.Nom".
                    var informationsGeneralesDeclaration = dataStoreHorsDico.ObtenirInformationsGeneralesDeclaration(declaration);
                    if (informationsGeneralesDeclaration.IsOk)
                    {
                        MemoriserValeur(new ReferenceValorisee { Declaration = "InformationsDeclaration", Reference = "Cle", ValeurCalcul = informationsGeneralesDeclaration.Result.Cle });
                        MemoriserValeur(new ReferenceValorisee { Declaration = "InformationsDeclaration", Reference = "Nom", ValeurCalcul = informationsGeneralesDeclaration.Result.Nom });
                        MemoriserValeur(new ReferenceValorisee { Declaration = "InformationsDeclaration", Reference = "DeclarationsProduites", ValeurCalcul = informationsGeneralesDeclaration.Result.DeclarationsProduites });
                    }
                }),
                new Task(()=>
                {
                    // Each address-typed reference is stored whole: ValeurCalcul holds the source
                    // object itself, not one of its fields.
                    var listeReferenceTypeAdresse = dataStoreValeursDico.ObtenirListeReferenceDeTypeAdresse(declaration);
                    if (listeReferenceTypeAdresse.IsOk)
                        foreach (var d in listeReferenceTypeAdresse.Result)
                            MemoriserValeur(new ReferenceValorisee
                            {
                                Declaration = d.Declaration,
                                Reference = d.Reference,
                                ValeurCalcul = d
                            });
                })
                };

            // Counts completed tasks, so on failure it equals the zero-based index of the task
            // that threw.
            var indiceTache = 0;
            try
            {
                // Each task is started and awaited before the next one starts. Categories
                // therefore load in list order, and a later category overwrites an earlier one on
                // a shared key.
                foreach (var tache in t)
                {
                    tache.Start();
                    tache.Wait();
                    indiceTache++;
                }
            }
            catch (Exception ex)
            {
                // Wait wraps the task's exception in an AggregateException, and that message is
                // embedded here. A failure in the dependants task gives "echec de la tache 2
                // (...)".
                throw new Exception($"echec de la tache {indiceTache} ({ex.Message})");
            }
            try
            {
                // The loop above has completed every task or has already thrown, so this waits on
                // finished tasks. Its catch joins the messages of every faulted task into one
                // exception.
                Task.WaitAll(t);
            }
            catch (Exception)
            {
                var message = string.Empty;
                foreach (var tache in t)
                {
                    if (tache.Exception != null)
                        message += tache.Exception.Message;
                }
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Case-insensitive substring test over every key. "DECLARANT1" is found through
        /// "DECLARANT1.Prenom", and "DECLARANT" matches either declarant. Cost grows linearly with
        /// the number of stored keys.
        /// </summary>
        public bool InstanceExiste(string nomInstance)
        {
            return dicoValeursReferences.Keys.Any(c => c.Contains(nomInstance, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// An entry without a Declaration or a Reference is ignored. The key trims both parts and
        /// joins them with a dot, so " DECLARANT1 " and "Prenom" give "DECLARANT1.Prenom". An
        /// existing key is replaced, so the last value written wins.
        /// </summary>
        public void MemoriserValeur(ReferenceValorisee referenceValorisee)
        {
            if (referenceValorisee.Declaration != null && referenceValorisee.Reference != null)
            {
                var cle = referenceValorisee.Declaration.Trim() + "." + referenceValorisee.Reference.Trim();
                if (!dicoValeursReferences.ContainsKey(cle))
                {
                    dicoValeursReferences.TryAdd(cle, referenceValorisee);
                }
                else
                    dicoValeursReferences[cle] = referenceValorisee;
            }
        }

        public void MemoriserValeur(string classe, string propriete, object valeur)
        {
            // Values from outside go through AdapterValeur first, so NaN and the long marker are
            // stored as null and a JObject is stored as an address-typed reference.
            MemoriserValeur(new ReferenceValorisee { Declaration = classe, Reference = propriete, ValeurCalcul = AdapterValeur(valeur) });
        }

        /// <summary>
        /// The requested type comes from the compiled node, and the typed overload does the work. A
        /// null node gives NonDefini, so dates and booleans stored as strings come back as raw
        /// strings.
        /// </summary>
        public BundleResult<object> ObtenirUneValeurSaisie(string declaration, string reference, NoeudReferenceSaisie noeudAsReferenceSaisie)
        {
            // A reference without a Calcul formula has no compiled node: its value is read untyped.
            return ObtenirUneValeurSaisie(declaration, reference, noeudAsReferenceSaisie?.Type ?? TypeReferenceEnum.NonDefini);
        }

        /// <summary>
        /// Looks up "declaration.reference" without trimming, so both parts must equal the stored
        /// trimmed form except for case. Only string values are converted. Other stored objects
        /// come back as stored, except an address object requested as TypeAdresse.
        /// </summary>
        public BundleResult<object> ObtenirUneValeurSaisie(string declaration, string reference, TypeReferenceEnum type)
        {
            DateTime date;
            if (declaration != null && reference != null)
            {
                var cle = declaration + "." + reference;
                if (dicoValeursReferences.TryGetValue(cle, out var referenceValorisee))
                {
                    // traitement particulier des dates et des booléens
                    if (referenceValorisee.ValeurCalcul is string)
                    {
                        // Date is matched by equality, but Bool below is tested as a flag, so a
                        // type that combines Bool with other bits still converts to bool.
                        if (type == TypeReferenceEnum.Date)
                        {
                            // Two forms are accepted: "05/01/2020" first, then the digit form
                            // padded to eight, where "5012020" becomes "05012020". Both give 5
                            // January 2020. Anything else throws ApplicationException carrying the
                            // raw value.
                            if (!DateTime.TryParseExact(referenceValorisee.ValeurCalcul.ToString(), "dd/MM/yyyy",
                                CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                            {
                                if (!DateTime.TryParseExact(referenceValorisee.ValeurCalcul.ToString().PadLeft(8, '0'), "ddMMyyyy",
                                    CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                                    throw new ApplicationException(string.Format(CultureInfo.InvariantCulture,
                                        "methode ObtenirUneValeurSaisie : la date a transformer n'est ni de la forme dd/mm/yyyy ni de la forme ddmmyyyy ({0})", referenceValorisee.ValeurCalcul));
                            }
                            return new BundleResult<object> { Result = date };
                        }
                        if ((type & TypeReferenceEnum.Bool) == TypeReferenceEnum.Bool)
                        {
                            // The string must parse as a 16-bit integer. "0" gives false, "1" or
                            // "-3" give true, and "true" or "" make Convert.ToInt16 throw
                            // FormatException.
                            return new BundleResult<object>
                            {
                                Result = Convert.ToBoolean(Convert.ToInt16(referenceValorisee.ValeurCalcul.ToString(), CultureInfo.InvariantCulture))
                            };
                        }

                        // Any other requested type, NonDefini included, gets the string unchanged.
                        return new BundleResult<object> { Result = referenceValorisee.ValeurCalcul };
                    }

                    // For a stored Adresse requested as TypeAdresse, the result is only its Pays
                    // value, not the whole object.
                    var a = referenceValorisee.ValeurCalcul as Adresse;
                    if (type == TypeReferenceEnum.TypeAdresse && a != null)
                    {
                        // extract pays
                        return new BundleResult<object> { Result = a.Pays.Value };
                    }

                    return new BundleResult<object> { Result = referenceValorisee.ValeurCalcul };
                }
                // An unknown key is not an error: the bundle comes back with a null Result.
                return new BundleResult<object> { Result = null };
            }
            // Reached only when declaration or reference is null. The bundle is returned with its
            // default Result.
            var res = new BundleResult<object>();
            MemoriserValeur(new ReferenceValorisee { ValeurCalcul = res.Result, Declaration = declaration, Reference = reference });
            return res;
        }

        public bool ObtenirValeurCalculee(string declaration, string reference, out ReferenceValorisee referenceValorisee)
        {
            // Raw access with no type conversion. The key is built without trimming, and when the
            // key is not found the out parameter receives its default value.
            return dicoValeursReferences.TryGetValue(declaration + "." + reference, out referenceValorisee);
        }

        public bool SaitTraiter(int millesime)
        {
            // Fits the selection pattern used in the constructor, First(d => d.SaitTraiter(...)).
            // It accepts only the exact vintage given at construction.
            return millesimeTraite == millesime;
        }

        /// <summary>
        /// Only two cases become null: a boxed long equal to Int32.MinValue + 1 (-2147483647) and a
        /// double NaN. Only those exact runtime types are tested, so an int with that value, or a
        /// float NaN, passes through unchanged.
        /// </summary>
        public static object AdapterValeur(object valeur)
        {
            if (valeur is Int64 && ((Int64)valeur == Int32.MinValue + 1))
                return null;

            if ((valeur is double) && Double.IsNaN((double)valeur))
                return null;
            // A JObject is converted with ToObject into ReferenceDeTypeAdresse. If that gives
            // null, the JObject itself is returned unchanged.
            if (valeur is JObject)
            {
                var complexe = (valeur as JObject).ToObject(typeof(ReferenceDeTypeAdresse)) as ReferenceDeTypeAdresse;
                if (complexe != null)
                    return complexe;
            }
            return valeur;
        }
    }
}
