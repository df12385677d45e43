/*
 * Maps ADO.NET query results onto model objects and runs write commands inside a TransactionScope,
 * for concrete data stores that derive from this class. Reads go through ObtenirListeModeles or
 * ObtenirModele, which open a connection, run the caller's command and pass the reader to
 * CreerListeModelesFromDataReader or CreerModeleFromDataReader. Those build objects row by row
 * with ConvertToObject, merge rows that share a key hash, and fill nested objects and lists with
 * CompleterModele. Writes go through ExecuterRequetesDansTransaction, which points every command
 * at a mapping table unique to the call and then copies the generated long IDs back into the
 * models through AttribuerLesIDTechniques. The nested MappageModele holds each type's
 * column-to-property map and key properties, while column ordinals per type are cached in
 * dictionnaireTypeIndices, which must be cleared before each new reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using System.Transactions;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Commun.Monitoring;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using FastMember;

namespace Framework.Data.DAL
{
    /// <summary>
    /// The caches below are instance dictionaries filled on first use. Only the ordinal cache is
    /// ever emptied, and each new reader resets it; the others last for the life of the store.
    /// </summary>
    public abstract class DataStoreBase : DataStoreBaseSGBD
    {
        /// <summary>
        /// Holds the column-to-property maps and key lists per model type. AjouterMappage fills
        /// them, and reads also add entries lazily by matching column names to member names.
        /// </summary>
        private MappageModele memoireMappage;

        /// <summary>
        /// Only the constructor that takes an ILoggingService sets this; the other two constructors
        /// leave it null.
        /// </summary>
        protected ILoggingService Logger { get; private set; }

        /// <summary>
        /// For each model type, maps the reader ordinal of every column that matches one of the
        /// type's properties to that column's name. These ordinals are valid only for the reader
        /// that produced them, so every entry point that starts a new reader clears the cache
        /// first.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<int, string>> dictionnaireTypeIndices =
           new Dictionary<Type, Dictionary<int, string>>();

        /// <summary>
        /// Member descriptions per accessor, keyed by member name without regard to case and built
        /// once by ObtenirProprietes.
        /// </summary>
        private readonly Dictionary<TypeAccessor, Dictionary<string, Member>> typeMembers =
            new Dictionary<TypeAccessor, Dictionary<string, Member>>();

        /// <summary>
        /// Times each SQL command and each mapping pass; every operation it starts is stopped in a
        /// finally block.
        /// </summary>
        private TelemetryClient telemetryClient;
        
        public DataStoreBase(IValvidexConfigurationService configuration) : base(configuration)
        {
            this.telemetryClient = new TelemetryClient();

            // Created after the base constructor has run, so it receives the Sgbd value the base
            // holds.
            this.memoireMappage = new MappageModele(this.Sgbd);
        }

        /// <summary> Constructeur Interne a l'valvidex
        /// <param name="connexionString"><see cref="DataStoreBaseSGBD.ConnexionString"/></param>
        /// <param name="sgbd"><see cref="DataStoreBaseSGBD.Sgbd"/></param>
        /// </summary>
        public DataStoreBase(string connexionString, SgbdEnum sgbd) : base(connexionString, sgbd)
        {
            this.telemetryClient = new TelemetryClient();

            this.memoireMappage = new MappageModele(this.Sgbd);
        }

        /// <summary> Constructeur De <see cref="DataStoreBase"/></summary>
        /// <remarks> Les AddMapping doivent etre effectués dans le ctor du projet concret heritant de <see cref="DataStoreBase"/></remarks>
        /// <param name="connexionString"><see cref="DataStoreBaseSGBD.ConnexionString"/></param>
        /// <param name="sgbd"><see cref="DataStoreBaseSGBD.Sgbd"/></param>
        /// <param name="logService">Utilisation du logger</param>
        public DataStoreBase(string connexionString, SgbdEnum sgbd, ILoggingService logService) : this(connexionString, sgbd)
        {
            // Chains to the two-argument constructor first, so the telemetry client and the
            // mapping store exist before the logger is set.
            this.Logger = logService;
        }

        /// <summary>
        /// Execute une requete sql brute, permet de faire des requetes non couverte par des methodes de plus haut niveau
        /// </summary>
        /// <param name="requeteSql"></param>
        /// <returns></returns>        
        public BundleResult<int> ExecuterRequeteSql(string requeteSql)
        {
            BundleResult<int> retour = new BundleResult<int>();

            // Null or empty text is never sent to the database; Result stays 0 and only a warning
            // is recorded.
            if (string.IsNullOrEmpty(requeteSql))
            {
                retour.AjouterAvertissement("aucune requete a executer");
            }
            else
            {
                // Delegates to the batch overload so that a single statement also runs inside the
                // unit-of-work scope; the batch's one affected-row count becomes the result.
                BundleResult<List<int>> retourMultiple = this.ExecuterRequeteSql(new List<string>() { requeteSql });
                retour.Result = retourMultiple.Result.FirstOrDefault();
            }

            return retour;
        }

        /// <summary>
        /// Execute un batch de requete sql brutes sur la base, permet de faire des requetes non couverte par des methodes de plus haut niveau
        /// </summary>
        /// <param name="requetesSql"></param>
        /// <returns></returns>
        public BundleResult<List<int>> ExecuterRequeteSql(List<string> requetesSql)
        {
            var retour = new BundleResult<List<int>> { Result = new List<int>() };

            // A null or empty batch returns an empty count list and a warning, without opening a
            // connection or a transaction.
            if (requetesSql == null || !requetesSql.Any())
            {
                retour.AjouterAvertissement("aucune requete a executer");
                return retour;
            }

            // The scope comes from UnitOfWorkHelper. If any statement throws, Complete is never
            // reached and this scope does not commit the work of the batch.
            using (TransactionScope scope = UnitOfWorkHelper.ObtenirInstanceTransactionScopeInternal())
            {
                try
                {
                    using (DbConnection connexion = this.ObtenirConnection())
                    {
                        connexion.Open();
                        // One command object is created for the first statement and reused for the
                        // rest by swapping its CommandText. No parameters are set on it, so each
                        // entry must be complete SQL.
                        DbCommand command = null;

                        foreach (string commandeSql in requetesSql)
                        {
                            if (command == null)
                            {
                                command = this.ObtenirCommande(commandeSql);
                                command.Connection = connexion;
                            }
                            else
                            {
                                command.CommandText = commandeSql;
                            }

                            // Counts are added in batch order, so Result[i] is the ExecuteNonQuery
                            // value of requetesSql[i]. For example, two updates that touch 3 and 0
                            // rows give [3, 0].
                            retour.Result.Add(command.ExecuteNonQuery());
                        }

                        command?.Dispose();

                        // Complete is reached only after every statement has run; the commit
                        // itself happens when the using block disposes the scope.
                        scope.Complete();
                        connexion.Close();
                    }
                }
                catch (DbException)
                {
                    // The exception propagates unchanged, and the scope is disposed without
                    // Complete on the way out.
                    throw;
                }
            }

            return retour;
        }

        /// <summary>
        /// Execute une requete sql brute, permet de faire des requetes non couverte par des methodes de plus haut niveau
        /// </summary>
        /// <param name="requeteSql"></param>
        /// <returns></returns>                
        public BundleResult<object> ExecuterRequeteSqlAvecResultat(string requeteSql)
        {
            var retour = new BundleResult<object>();

            if (string.IsNullOrEmpty(requeteSql))
            {
                // Empty text returns a null Result with a warning, without creating a command.
                retour.AjouterAvertissement("aucune requete a executer");
                return retour;
            }

            // The command created here is disposed once the overload below has executed it.
            using (DbCommand commandeSql = this.ObtenirCommande(requeteSql))
            {
                return this.ExecuterRequeteSqlAvecResultat(commandeSql);
            }
        }

        /// <summary>
        /// Execute une requete sql brute, permet de faire des requetes non couverte par des methodes de plus haut niveau
        /// </summary>
        /// <param name="commandeSql"></param>
        /// <returns></returns>
        public BundleResult<object> ExecuterRequeteSqlAvecResultat(DbCommand commandeSql)
        {
            // Runs a command built by the caller, who keeps ownership of it; only its Connection
            // is replaced.
            var retour = new BundleResult<object>();

            using (TransactionScope scope = UnitOfWorkHelper.ObtenirInstanceTransactionScopeInternal())
            {
                try
                {
                    using (DbConnection connexion = this.ObtenirConnection())
                    {
                        // Any connection already set on the command is overwritten with one of
                        // this store's connections.
                        commandeSql.Connection = connexion;

                        connexion.Open();
                        // ExecuteScalar returns the first column of the first row, or null when
                        // there is no row. A database NULL in that cell arrives as DBNull.Value
                        // and is returned as is.
                        retour.Result = commandeSql.ExecuteScalar();
                        connexion.Close();
                    }

                    // Reached only if ExecuteScalar succeeded; otherwise the exception leaves the
                    // scope without Complete.
                    scope.Complete();
                }
                catch (DbException)
                {
                    throw;
                }
            }

            return retour;
        }

        /// <summary>
        /// Permet de rajouter du mapping pour un modele à l'exterieur du framework
        /// </summary>
        /// <param name="typeModele">Type du modele</param>
        /// <param name="dicoMappage">Collection de mappage Clé = nom dans la base, valeur = nom propriété dans la classe</param>
        /// <param name="listeProprietesCle">Liste des propriétés qui constituent la clé de la classe</param>
        public void AjouterMappage(Type typeModele,
            Dictionary<string, string> dicoMappage,
            List<string> listeProprietesCle)
        {
            // The accessor comes from the mapping store's own cache, so later lookups for the same
            // type find this mapping under the same key.
            TypeAccessor accesseurPourTypeModele = memoireMappage.ObtenirTypeAccessor(typeModele);
            // Replaces any mapping the type already had rather than merging with it, including
            // entries built by name matching during earlier reads.
            memoireMappage.AjouterMappage(accesseurPourTypeModele, dicoMappage, listeProprietesCle);
        }

        #region MappageAutomatique

        /// <summary>
        /// Maps the current row of a reader the caller has already advanced; Read is not called
        /// here. Returns null when the row has no value for some key property.
        /// </summary>
        protected T ConvertToObject<T>(IDataReader rd)
        {
            // The reader comes from the caller's own query: ordinals cached for an earlier reader
            // do not apply to it.
            this.dictionnaireTypeIndices.Clear();
            return (T)this.ConvertToObject(rd, typeof(T));
        }

        /// <summary>
        /// Fills the nested objects and lists of modele from the current reader row, after
        /// ConvertToObject has set its scalar columns. It is called once per row, so rows that
        /// repeat a parent key add their child to the existing parent's list instead of creating a
        /// new parent. A null modele ends the recursion.
        /// </summary>
        protected void CompleterModele<T>(IDataReader reader, ref T modele)
        {
            if (modele == null)
            {
                return;
            }

            KeyValuePair<TypeAccessor, Dictionary<string, Member>> descriptionDuModele =
                this.ObtenirProprietes(modele.GetType());

            // Properties from the System namespace and enums are skipped as scalars that
            // ConvertToObject has already set. An interface type has no base type and is kept.
            foreach (KeyValuePair<string, Member> kvp in descriptionDuModele.Value.Where(m => !m.Value.Type.Namespace.Equals("System", StringComparison.OrdinalIgnoreCase) && m.Value.Type.BaseType != typeof(Enum)))
            {
                // A property whose type implements IList<> is treated as a child collection, with
                // its first generic argument as the item type. A list type that has no generic
                // arguments of its own gives a null item type and is skipped.
                if (kvp.Value.Type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)))
                {
                    Type typeItemListe = kvp.Value.Type.GenericTypeArguments.FirstOrDefault();
                    if (typeItemListe != null)
                    {
                        Type typeDeListePourColPropName = kvp.Value.Type.GenericTypeArguments.FirstOrDefault();
                        // A null collection is replaced by a new List of the item type before any
                        // item is added.
                        if (descriptionDuModele.Key[modele, kvp.Value.Name] == null)
                        {
                            Type tObject = typeof(List<>).MakeGenericType(typeItemListe);
                            descriptionDuModele.Key[modele, kvp.Value.Name] = Activator.CreateInstance(tObject);
                        }

                        // Children are merged only for item types that have keys, because only a
                        // key hash can tell whether the row's child is already in the collection.
                        // For other item types the collection is only created.
                        if (this.memoireMappage.HasCle(typeItemListe))
                        {
                            object listePourColProp = descriptionDuModele.Key[modele, kvp.Value.Name];
                            object itemProprieteTrouvee = null;
                            bool trouve = false;

                            // Appel la méthode ObtenirHashCode sur le type qui reference la classe qui contient les attributs cle
                            int tempHashCodeItemListeAInserer = this.ConvertToHashCode(
                                reader,
                                typeDeListePourColPropName);

                            // This is a linear search: the row's key hash is compared with
                            // ObtenirHashCode of each existing item, so a parent with n children
                            // costs n hash computations per row. The two hashes agree only when
                            // each key property holds a value that hashes like the column it was
                            // read from.
                            foreach (dynamic itemListe in (IEnumerable)listePourColProp)
                            {
                                // Application du HashCode à l'item de la liste
                                trouve = this.ObtenirHashCode(itemListe) == tempHashCodeItemListeAInserer;
                                if (trouve)
                                {
                                    itemProprieteTrouvee = itemListe;
                                    break;
                                }
                            }

                            // A row whose child key matches no existing item produces a new child.
                            // ConvertToObject returns null when a child key column is NULL, as in
                            // a row that carries no child, and then nothing is added.
                            if (!trouve)
                            {
                                itemProprieteTrouvee = this.ConvertToObject(reader, typeDeListePourColPropName);
                                if (itemProprieteTrouvee != null)
                                {
                                    // Add is called by reflection on the collection's runtime
                                    // type, since the item type is known only at run time.
                                    descriptionDuModele.Key[modele, kvp.Value.Name].GetType()
                            .GetMethod("Add")
                            .Invoke(descriptionDuModele.Key[modele, kvp.Value.Name], new[] { itemProprieteTrouvee });
                                }
                            }

                            // Test sur le type qui cherche les propriétés qui sont elles mêmes de type de modele de collections
                            this.CompleterModele<object>(reader, ref itemProprieteTrouvee);
                        }
                    }
                }
                else
                {
                    // A non-collection property is a single sub-model. It is built from the row
                    // only while still null, so the first row that supplies it wins and later rows
                    // only fill its own nested members.
                    object sousModele = descriptionDuModele.Key[modele, kvp.Value.Name];
                    if (sousModele == null)
                    {
                        sousModele = this.ConvertToObject(reader, kvp.Value.Type);
                        descriptionDuModele.Key[modele, kvp.Value.Name] = sousModele;
                    }
                    
                    CompleterModele<object>(reader, ref sousModele);
                }
            }
        }

        /// <summary>
        /// After the write commands have run, reads back from the mapping table the IDs generated
        /// for each long property of a WithID model, matched by the model's UID and property name.
        /// It then walks nested sub-models and list items the same way. The connection passed in
        /// must be the open one of the current transaction, because the query looks the table up
        /// through it.
        /// </summary>
        private void AttribuerLesIDTechniques(object modeleOuListeModeles, DbConnection connexion, string nomTableMapping)
        {
            if (connexion == null || connexion.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Methode AttribuerLesIDTechniques : la connexion passée en parametre doit etre ouverte");
            }

            if (modeleOuListeModeles == null)
            {
                return;
            }

            // A single model is wrapped in a one-item list; anything already enumerable as
            // objects, such as a list of models, is walked item by item.
            IEnumerable<object> listeIteree = modeleOuListeModeles as IEnumerable<object> ?? new List<object> { modeleOuListeModeles }; //on crée la liste qui va contenir les objets de chaque ligne du résultat

            foreach (object modele in listeIteree)
            {
                var modeleAvecUID = (modele as WithID);
                // The first item that is not a WithID ends the whole method, so the items after it
                // in the same list are not processed either.
                if (modeleAvecUID == null)
                {
                    return;
                }

                KeyValuePair<TypeAccessor, Dictionary<string, Member>> descriptionDuModele =
                    this.ObtenirProprietes(modele.GetType());

                #region Mapping des id techniques
                // Lancement des mappages d'id technique indépendament des id techniques parents
                DbCommand commandeRequeteMapping = null;
                // The base class decides from the UID whether there is a mapping to read and
                // supplies the command. When it returns false no ID is read for this model, but
                // its children are still walked below.
                if (this.ObtenirCommandeSelectMappingWhileInsert(modeleAvecUID.UID.ToString(), out commandeRequeteMapping))
                {
                    commandeRequeteMapping.Connection = connexion;

                    // Recuperer pour chaque propriété de type long du modele la valeur inséré dans la table de mappage
                    foreach (var prop in descriptionDuModele.Value.Where(m => m.Value.Type.Equals(typeof(long))))
                    {
                        // The IF OBJECT_ID guard makes the query return no result set when the
                        // mapping table does not exist in tempdb, so ExecuteScalar returns null
                        // instead of failing.
                        commandeRequeteMapping.CommandText = string.Format(
                            CultureInfo.InvariantCulture,
                            "IF OBJECT_ID('tempdb..{0}') IS NOT NULL select id from {0} where uid = @uid and propertyname = @propertyname",
                            nomTableMapping);
                        // The parameters are cleared on each pass because the same command is
                        // reused for every long property.
                        commandeRequeteMapping.Parameters.Clear();

                        DbParameter parametreUid = commandeRequeteMapping.CreateParameter();
                        parametreUid.ParameterName = "@uid";
                        parametreUid.Value = modeleAvecUID.UID.ToString();
                        commandeRequeteMapping.Parameters.Add(parametreUid);

                        DbParameter parametreNomPropriete = commandeRequeteMapping.CreateParameter();
                        parametreNomPropriete.ParameterName = "@propertyname";
                        parametreNomPropriete.Value = prop.Key;
                        commandeRequeteMapping.Parameters.Add(parametreNomPropriete);

                        object idTechnique = commandeRequeteMapping.ExecuteScalar();
                        // A null scalar leaves the property's current value untouched; a found
                        // value is written through the accessor unchanged.
                        if (idTechnique != null)
                        {
                            descriptionDuModele.Key[modele, prop.Key] = idTechnique;
                        }
                    }

                    commandeRequeteMapping.Dispose();
                }

                // The recursion covers the same non-System, non-enum properties that
                // CompleterModele walks, so IDs reach every nested object the mapping can build.
                foreach (var prop in descriptionDuModele.Value.Where(m => !m.Value.Type.Namespace.Equals("System", StringComparison.OrdinalIgnoreCase) && m.Value.Type.BaseType != typeof(Enum)))
                {
                    if (prop.Value.Type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)))
                    {
                        Type typeItemListe = prop.Value.Type.GenericTypeArguments.FirstOrDefault();
                        if (typeItemListe != null)
                        {
                            // Null collections are created here as empty lists, so after a write
                            // the model's collection properties are no longer null even when
                            // nothing was inserted into them.
                            if (descriptionDuModele.Key[modele, prop.Value.Name] == null)
                            {
                                Type tObject = typeof(List<>).MakeGenericType(typeItemListe);
                                descriptionDuModele.Key[modele, prop.Value.Name] = Activator.CreateInstance(tObject);
                            }

                            dynamic listePourColProp = descriptionDuModele.Key[modele, prop.Value.Name];
                            foreach (var item in listePourColProp)
                            {
                                this.AttribuerLesIDTechniques(item, connexion, nomTableMapping);
                            }
                        }
                    }
                    else
                    {
                        object sousModele = descriptionDuModele.Key[modele, prop.Value.Name];
                        // For a null sub-model the recursive call returns at once.
                        this.AttribuerLesIDTechniques(sousModele, connexion, nomTableMapping);
                    }
                }
                #endregion
            }
        }

        #endregion

        #region Creation commandes et execution requetes sql

        /// <summary>
        /// Opens a connection, runs the command returned by the first delegate and lets the second
        /// delegate turn the whole reader into models. The delegate must consume the reader before
        /// it returns, because the reader, the command and the connection are disposed right
        /// afterwards.
        /// </summary>
        protected BundleResult<IEnumerable<T>> ObtenirListeModeles<T>(
            Func<DbCommand> methodeCreationCommande,
            Func<IDataReader, IEnumerable<T>> methodeCreationListeModeles)
        {
            var listeModeles = new List<T>();
            var resultat = new BundleResult<IEnumerable<T>>();

            using (DbConnection cnx = this.ObtenirConnection())
            {
                try
                {
                    using (DbCommand cmd = methodeCreationCommande())
                    {
                        cmd.Connection = cnx;
                        // The connection is opened only after the command exists, so a delegate
                        // that throws leaves it unopened; the Close in the finally block runs in
                        // both cases.
                        cmd.Connection.Open();
                        using (IDataReader rd = cmd.ExecuteReader())
                        {
                            listeModeles.AddRange(methodeCreationListeModeles(rd));
                        }
                    }
                }
                catch (DbException)
                {
                    // Rethrown unchanged; only the finally block runs on the way out.
                    throw;
                }
                finally
                {
                    cnx.Close();
                }
            }

            resultat.Result = listeModeles;

            return resultat;
        }

        /// <summary>
        /// Works like the overload above, but rows are mapped automatically from the registered or
        /// name-matched columns of T, and rows that share T's key are merged.
        /// </summary>
        protected BundleResult<IEnumerable<T>> ObtenirListeModeles<T>(
            Func<DbCommand> methodeCreationCommande)
            where T : class, new()
        {
            var listeModeles = new List<T>();
            var resultat = new BundleResult<IEnumerable<T>>();

            using (DbConnection cnx = this.ObtenirConnection())
            {
                try
                {
                    using (DbCommand cmd = methodeCreationCommande())
                    {
                        cmd.Connection = cnx;
                        cmd.Connection.Open();
                        using (IDataReader rd = cmd.ExecuteReader())
                        {
                            listeModeles.AddRange(this.CreerListeModelesFromDataReader<T>(rd));
                        }
                    }
                }
                catch (DbException)
                {
                    throw;
                }
                finally
                {
                    cnx.Close();
                }
            }

            resultat.Result = listeModeles;

            return resultat;
        }

        /// <summary>
        /// The identifier is passed only to methodeCreationCommande and is not used otherwise.
        /// </summary>
        protected BundleResult<IEnumerable<T>> ObtenirListeModeles<T, TU>(
            TU identifiant,
            Func<TU, DbCommand> methodeCreationCommande,
            Func<IDataReader, IEnumerable<T>> methodeCreationListeModeles)
        {
            var listeModeles = new List<T>();
            var resultat = new BundleResult<IEnumerable<T>>();

            using (DbConnection cnx = this.ObtenirConnection())
            {
                try
                {
                    using (DbCommand cmd = methodeCreationCommande(identifiant))
                    {
                        cmd.Connection = cnx;
                        cmd.Connection.Open();
                        using (IDataReader rd = cmd.ExecuteReader())
                        {
                            listeModeles.AddRange(methodeCreationListeModeles(rd));
                        }
                    }
                }
                catch (DbException)
                {
                    throw;
                }
                finally
                {
                    cnx.Close();
                }
            }

            resultat.Result = listeModeles;
            return resultat;
        }

        /// <summary>
        /// Variant driven by an identifier that maps rows automatically through
        /// CreerListeModelesFromDataReader.
        /// </summary>
        protected BundleResult<IEnumerable<T>> ObtenirListeModeles<T, TU>(
            TU identifiant,
            Func<TU, DbCommand> methodeCreationCommande)
            where T : class, new()
        {
            var listeModeles = new List<T>();
            var resultat = new BundleResult<IEnumerable<T>>();

            using (DbConnection cnx = this.ObtenirConnection())
            {
                try
                {
                    using (DbCommand cmd = methodeCreationCommande(identifiant))
                    {
                        cmd.Connection = cnx;
                        cmd.Connection.Open();
                        using (IDataReader rd = cmd.ExecuteReader())
                        {
                            listeModeles.AddRange(this.CreerListeModelesFromDataReader<T>(rd));
                        }
                    }
                }
                catch (DbException)
                {
                    throw;
                }
                finally
                {
                    cnx.Close();
                }
            }

            resultat.Result = listeModeles;
            return resultat;
        }

        /// <summary>
        /// Returns a single model built from the reader by the caller's delegate; Result is null
        /// when the delegate returns null.
        /// </summary>
        protected BundleResult<T> ObtenirModele<T, TU>(
            TU identifiant,
            Func<TU, DbCommand> methodeCreationCommande,
            Func<IDataReader, T> methodeCreationModele)
            where T : class
        {
            T modele = default(T);
            var resultat = new BundleResult<T>();

            using (DbConnection cnx = this.ObtenirConnection())
            {
                // Unlike the list readers, this opens the connection before the command is built,
                // so it is already open while methodeCreationCommande runs.
                cnx.Open();
                try
                {
                    using (DbCommand cmd = methodeCreationCommande(identifiant))
                    {
                        cmd.Connection = cnx;
                        using (IDataReader rd = cmd.ExecuteReader())
                        {
                            modele = methodeCreationModele(rd);
                        }
                    }
                }
                catch (DbException)
                {
                    throw;
                }
                finally
                {
                    cnx.Close();
                }
            }

            resultat.Result = modele;
            return resultat;
        }

        /// <summary>
        /// Maps the reader with CreerModeleFromDataReader, which throws when the rows hold more
        /// than one distinct key. An empty result gives a null Result.
        /// </summary>
        protected BundleResult<T> ObtenirModele<T, TU>(
            TU identifiant,
            Func<TU, DbCommand> methodeCreationCommande)
            where T : class, new()
        {
            T modele = default(T);
            var resultat = new BundleResult<T>();

            using (DbConnection cnx = this.ObtenirConnection())
            {
                cnx.Open();
                try
                {
                    using (DbCommand cmd = methodeCreationCommande(identifiant))
                    {
                        cmd.Connection = cnx;
                        using (IDataReader rd = cmd.ExecuteReader())
                        {
                            modele = this.CreerModeleFromDataReader<T>(rd);
                        }
                    }
                }
                catch (DbException)
                {
                    throw;
                }
                finally
                {
                    cnx.Close();
                }
            }

            resultat.Result = modele;
            return resultat;
        }

        /// <summary>
        /// The delegate builds the commands before the transaction opens, and they then run in one
        /// transaction. On success Result is the same entiteAjouter instance, with the generated
        /// IDs written into it.
        /// </summary>
        protected BundleResult<T> AjouterModele<T>(T entiteAjouter,
            Func<T, IEnumerable<DbCommand>> methodeCreationCommande)
        {
            return this.ExecuterRequetesDansTransaction(
                entiteAjouter,
                methodeCreationCommande(entiteAjouter));
        }

        /// <summary>
        /// Same as above, with the identifier passed through to the command builder only.
        /// </summary>
        protected BundleResult<T> AjouterModele<T, TU>(TU identifiant, T entiteAjouter,
            Func<TU, T, IEnumerable<DbCommand>> methodeCreationCommande)
        {
            return this.ExecuterRequetesDansTransaction(
                entiteAjouter,
                methodeCreationCommande(identifiant, entiteAjouter));
        }
        
        /// <summary>
        /// Ajoute une liste de modèles à la base dans une seule et unique transaction
        /// </summary>
        /// <remarks>
        /// Attention il peut etre difficile de recuperer les enfants d'id techniques dans certains cas si la liste de modele contient des enfants ayant différentes cles
        /// Dans ce cas, le Framework est là mais être utilisé avec précaution
        /// </remarks>
        /// <typeparam name="T"></typeparam>
        /// <param name="listeModeles"></param>
        /// <param name="methodeCreationCommandeParModele"></param>
        /// <returns></returns>
        protected BundleResult<IEnumerable<T>> AjouterListeModeles<T>(IEnumerable<T> listeModeles,
            Func<T, IEnumerable<DbCommand>> methodeCreationCommandeParModele)
        {
            var listeCommandes = new List<DbCommand>();

            // listeModeles is enumerated here to build the commands and again when IDs are
            // assigned, so the IDs land on the objects yielded by that second pass.
            foreach (T modele in listeModeles)
            {
                listeCommandes.AddRange(methodeCreationCommandeParModele(modele));
            }

            // All commands of all models run in one transaction, in list order, so a failure in
            // any of them leaves none committed.
            return this.ExecuterRequetesDansTransaction(
                listeModeles,
                listeCommandes);
        }

        protected BundleResult<T> ModifierModele<T, TU>(TU identifiant, T entiteAModifier,
            Func<TU, T, IEnumerable<DbCommand>> methodeCreationCommande)
        {
            // AttribuerLesIDTechniques still runs after the update commands, so a WithID model
            // receives any IDs found in the mapping table.
            return this.ExecuterRequetesDansTransaction(
                entiteAModifier,
                methodeCreationCommande(identifiant, entiteAModifier));
        }

        protected BundleResult<T> SupprimerModele<T>(T identifiant,
            Func<T, IEnumerable<DbCommand>> methodeCreationCommande)
        {
            // The same value builds the commands and serves as the manipulated model, so on
            // success Result holds that value.
            return this.ExecuterRequetesDansTransaction(
                identifiant,
                methodeCreationCommande(identifiant));
        }

        protected BundleResult<bool> SupprimerModeleSansRetour<T>(T identifiant,
            Func<T, IEnumerable<DbCommand>> methodeCreationCommande)
        {
            // Converts the outcome to a bool: true when the inner result is OK, otherwise false,
            // with each inner error message copied in order.
            var retourInterne = this.SupprimerModele(identifiant, methodeCreationCommande);

            var leRetour = new BundleResult<bool>();
            leRetour.Result = retourInterne.IsOk;

            // The IsOk test in the loop condition skips the copy entirely when the delete
            // succeeded.
            for (int i = 0; !retourInterne.IsOk && i < retourInterne.Erreurs.Count; i++)
            {
                leRetour.AjouterErreur(retourInterne.Erreurs[i].Message);
            }

            return leRetour;
        }
        #endregion

        #region Executor Transaction

        /// <summary>
        /// Runs the commands in order on one connection inside a unit-of-work TransactionScope,
        /// then reads the generated IDs back into modeleManipule. The mapping-table name in each
        /// command text is rewritten to a name unique to this call, so separate calls never share a
        /// mapping table.
        /// </summary>
        private BundleResult<T> ExecuterRequetesDansTransaction<T>(T modeleManipule, IEnumerable<DbCommand> listeCommandes)
        {
            var leRetour = new BundleResult<T>();

            // Créer une table de mappage unique pour cette requete
            string tableMapping = $"{TableMapping}{Guid.NewGuid().ToString().Replace('-', '0')}";

            // The name built just above replaces each GUID hyphen with '0', so the 36-character
            // GUID text adds only hex digits to the base name. Both the commands and
            // AttribuerLesIDTechniques use this same name.
            using (TransactionScope scope = UnitOfWorkHelper.ObtenirInstanceTransactionScopeInternal())
            {
                try
                {
                    using (DbConnection connexion = this.ObtenirConnection())
                    {
                        connexion.Open();

                        // listeCommandes is enumerated only here, so if it is lazy its commands
                        // are built while the transaction is open.
                        foreach (DbCommand commande in listeCommandes)
                        {
                            // Each command gets its own telemetry operation. The finally block
                            // stops it and logs a dependency with the final command text and
                            // duration, even when the command throws.
                            using (IOperationHolder<RequestTelemetry> operation = this.telemetryClient.StartOperation<RequestTelemetry>("Execution requete SQL"))
                            {
                                try
                                {
                                    // Attribution de la table de mapping temporaire à la commande
                                    commande.CommandText = commande.CommandText.Replace(
                                        TableMapping,
                                        tableMapping,
                                        StringComparison.OrdinalIgnoreCase);

                                    // Every command runs on the same open connection, so temporary
                                    // objects created by one statement are visible to the later
                                    // statements and to the ID read-back.
                                    commande.Connection = connexion;
                                    commande.ExecuteNonQuery();
                                }
                                finally
                                {
                                    this.telemetryClient.StopOperation(operation);

                                    this.telemetryClient.Track(
                                        new DependencyTelemetry()
                                        {
                                            Name = "DataStore SQL",
                                            Type = this.Sgbd.GetDescription(),
                                            Data = commande.CommandText,
                                            Duration = operation.Telemetry.Duration
                                        });
                                }
                            }
                        }

                        // IDs are read after all commands have run and before the scope is
                        // completed, using the same connection and table name.
                        AttribuerLesIDTechniques(modeleManipule, connexion, tableMapping);

                        // Result is set and the scope completed only when the status is below NOK;
                        // otherwise the scope is disposed without Complete and nothing is
                        // committed.
                        if (leRetour.Status < ResultStatus.NOK)
                        {
                            scope.Complete();
                            leRetour.Result = modeleManipule;
                        }

                        connexion.Close();
                    }
                }
                catch (DbException dbex)
                {
                    // A database error whose message contains this text is rewrapped with advice
                    // about ObtenirCommandeInsertWithIDTechnique, keeping the original as inner
                    // exception. Any other database error propagates unchanged.
                    if (Regex.IsMatch(dbex.Message, "Impossible d'insérer la valeur NULL dans la colonne"))
                    {
                        throw new MauvaiseUtilisationFramewokException(
                            $"Une mauvaise utilisation du framework provoque une erreur de requetage(voir l'inner exception) " +
                            $"=> Conseil : si la table concernée contient un champ qui référence un id technique d'une autre table, " +
                            $"vérifiez que la commande d'insertion dans la table maitre a éété créée avec la méthode ObtenirCommandeInsertWithIDTechnique", dbex);
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (PlatformNotSupportedException p)
                {
                    // A PlatformNotSupportedException raised inside the scope is reported as an
                    // attempt to span several databases in one transaction, with the original kept
                    // as inner exception.
                    throw new MauvaiseUtilisationFramewokException(
                        $"Vous tentez d'éxécuter des requetes sur plusieurs bases de données dans une transaction unique qui doit donc être promue en transaction distribuée.",
                        p);
                }
            }

            return leRetour;
        }

        /// <summary>
        /// Instancie un typeAccessor avec la memoire de mapping
        /// </summary>
        /// <param name="typeModele"></param>
        /// <returns></returns>
        private KeyValuePair<TypeAccessor, Dictionary<string, Member>> ObtenirProprietes(
            Type typeModele)
        {
            // Resolves the accessor through the mapping store's cache, so the key used in
            // typeMembers is the same instance each time.
            return this.ObtenirProprietes(this.memoireMappage.ObtenirTypeAccessor(typeModele));
        }

        private KeyValuePair<TypeAccessor, Dictionary<string, Member>> ObtenirProprietes(TypeAccessor accessor)
        {
            // Built on first request and kept for the life of the store. Names are compared
            // without regard to case, so two members that differ only in case would make Add
            // throw.
            if (!this.typeMembers.ContainsKey(accessor))
            {
                var membres = new Dictionary<string, Member>(StringComparer.OrdinalIgnoreCase);
                foreach (var prop in accessor.GetMembers())
                {
                    membres.Add(prop.Name, prop);
                }

                this.typeMembers.Add(accessor, membres);
            }

            // Finds the entry by a linear scan that compares accessors with Equals, and returns
            // the accessor paired with its member map.
            return this.typeMembers.First(m => m.Key.Equals(accessor));
        }

        /// <summary> Méthode qui génère un hashcode en fonction des propriétés Cle du modele </summary>
        /// <param name="modele"></param>
        /// <returns></returns>
        private int ObtenirHashCode(
            object modele)
        {
            Type typeModele = modele.GetType();
            TypeAccessor accessorModele = this.memoireMappage.ObtenirTypeAccessor(typeModele);
            KeyValuePair<TypeAccessor, Dictionary<string, Member>> descriptionModele =
                this.ObtenirProprietes(accessorModele);

            // Exact arithmetic: a large term does not absorb the smaller ones.
            BigInteger valeurPrimitive = 0;
            List<string> propsCles = this.memoireMappage.ObtenirListeCles(accessorModele);

            foreach (string propCle in propsCles)
            {
                // Each key at 1-based position p adds (hash * 31)^p. For example, keys [Id, Code]
                // holding the ints 2 and 3 give (2*31)^1 + (3*31)^2 = 62 + 8649 = 8711, whose
                // BigInteger hash is returned. ConvertToHashCode applies the same formula to
                // reader columns so that the two results can be compared.
                valeurPrimitive += BigInteger.Pow(new BigInteger(descriptionModele.Key[modele, propCle].GetHashCode()) * 31, (propsCles.IndexOf(propCle) + 1));
            }

            return valeurPrimitive.GetHashCode();
        }

        /// <summary>
        /// Reads every row of the reader. For a keyed T, rows with the same key hash merge into one
        /// object whose collections gain a child per row: rows (order 1, line A), (order 1, line
        /// B), (order 2, line C) give two orders, the first with two lines. A T without keys yields
        /// one object per row.
        /// </summary>
        private List<T> CreerListeModelesFromDataReader<T>(IDataReader reader) where T : class, new()
        {
            List<T> listeModeles = new List<T>();

            using (IOperationHolder<RequestTelemetry> operation = this.telemetryClient.StartOperation<RequestTelemetry>("Mapping dynamique liste modèles"))
            {
                try
                {
                    var dictionnaireClesObjInstancies = new Dictionary<int, T>();
                    // Ordinals cached for a previous reader would point at the wrong columns here,
                    // so the cache is reset before the first row.
                    this.dictionnaireTypeIndices.Clear();

                    while (reader.Read())
                    {
                        T obj = default(T);

                        if (this.memoireMappage.HasCle(typeof(T)))
                        {
                            // The key hash is taken from the reader before the object is built.
                            // This call also fills T's ordinal cache, so ConvertToObject then
                            // takes its cached path.
                            int tempHashCode = this.ConvertToHashCode(reader, typeof(T));

                            if (!dictionnaireClesObjInstancies.ContainsKey(tempHashCode))
                            {
                                obj = (T)this.ConvertToObject(reader, typeof(T));
                                // A row whose key columns are NULL makes ConvertToObject return
                                // null; that null is still stored under its hash and appears in
                                // the returned list.
                                this.CompleterModele(reader, ref obj);

                                dictionnaireClesObjInstancies.Add(
                                    tempHashCode,
                                    obj);
                            }
                            else
                            {
                                // A repeated key reuses the stored object and only adds this row's
                                // nested data.
                                obj = dictionnaireClesObjInstancies[tempHashCode];
                                this.CompleterModele(reader, ref obj);
                            }
                        }
                        else
                        {
                            // A type without keys gives one object per row, stored under its row
                            // number only because the values are kept in a dictionary.
                            obj = (T)this.ConvertToObject(reader, typeof(T));
                            this.CompleterModele(reader, ref obj);
                            dictionnaireClesObjInstancies.Add(dictionnaireClesObjInstancies.Count, obj);
                        }
                    }

                    // The result list is built from the dictionary's values once the last row has
                    // been read.
                    listeModeles = new List<T>(dictionnaireClesObjInstancies.Values);
                }
                finally
                {
                    // Runs even when mapping throws, so the operation is always stopped and a
                    // dependency is logged with the elapsed time.
                    this.telemetryClient.StopOperation(operation);

                    this.telemetryClient.Track(
                         new DependencyTelemetry()
                         {
                             Name = "DataStore SQL",
                             Type = this.Sgbd.GetDescription(),
                             Duration = operation.Telemetry.Duration
                         });
                }
            }

            return listeModeles;
        }

        /// <summary>
        /// Builds at most one model from all rows; rows that repeat the first row's key only add
        /// nested data. An empty reader returns null.
        /// </summary>
        private T CreerModeleFromDataReader<T>(IDataReader reader) where T : class, new()
        {
            using (IOperationHolder<RequestTelemetry> operation = this.telemetryClient.StartOperation<RequestTelemetry>("Mapping dynamique modèle"))
            {
                try
                {
                    this.dictionnaireTypeIndices.Clear();
                    var listeModeles = new Dictionary<int, T>();
                    T obj = default(T);

                    while (reader.Read())
                    {
                        obj = (T)this.ConvertToObject(reader, typeof(T));

                        // The hash comes from the built object's key properties, not from the
                        // reader. For a type without keys every row hashes alike, so all rows
                        // merge into the first object.
                        int objAvecCleHashCode = this.ObtenirHashCode(obj);
                        if (!listeModeles.ContainsKey(objAvecCleHashCode))
                        {
                            this.CompleterModele(reader, ref obj);

                            listeModeles.Add(objAvecCleHashCode, obj);

                            // A second distinct key means the query returned several models; this
                            // is reported with an IndexOutOfRangeException once the second model
                            // has been added.
                            if (listeModeles.Count > 1)
                            {
                                throw new IndexOutOfRangeException("Méthode CreerModeleFromDataReader : la requete retourne plusieurs modeles alors que la méthode en retourne un seul");
                            }
                        }
                        else
                        {
                            obj = listeModeles[objAvecCleHashCode];
                            this.CompleterModele(reader, ref obj);
                        }
                    }

                    // After the loop, obj is the single stored model, since any other key would
                    // already have thrown.
                    return obj;
                }
                finally
                {
                    this.telemetryClient.StopOperation(operation);

                    this.telemetryClient.Track(
                         new DependencyTelemetry()
                         {
                             Name = "DataStore SQL",
                             Type = this.Sgbd.GetDescription(),
                             Duration = operation.Telemetry.Duration
                         });
                }
            }
        }

        /// <summary>
        /// Builds one instance of typeModele from the current row, setting each mapped non-null
        /// column. Returns null when no mapped column has a value, or when fewer key properties
        /// were set than the type declares: for keys [Id, Code] and a row where Code is NULL the
        /// counter ends at 1 and null is returned.
        /// </summary>
        private object ConvertToObject(IDataReader reader, Type typeModele)
        {
            object modele = null;

            KeyValuePair<TypeAccessor, Dictionary<string, Member>> descriptionDuModele =
                this.ObtenirProprietes(typeModele);
            // Starts at the number of key properties and drops by one for each key property
            // assigned from a non-null column.
            int nbProprietesClesRestantes =
                this.memoireMappage.ObtenirListeCles(this.memoireMappage.ObtenirTypeAccessor(typeModele)).
                    Count;

            // On the first call for a type with this reader, columns are matched by name and their
            // ordinals cached. Later calls reuse the cached ordinals and skip the name matching.
            if (!this.dictionnaireTypeIndices.TryGetValue(typeModele, out Dictionary<int, string> dicoIndices))
            {
                var newDictionnaireIndices = new Dictionary<int, string>();

                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string fieldName = reader.GetName(i);
                    string nomProp = string.Empty;

                    // Si le modele définit un mappage pour ce champs
                    if (this.memoireMappage.TryGetMappageProprieteFromBDD(
                        descriptionDuModele.Key,
                        fieldName,
                        out nomProp))
                    {
                        // The ordinal is cached even when this row's value is NULL, so later rows
                        // that do have a value still read it.
                        newDictionnaireIndices.Add(i, fieldName);

                        if (!reader.IsDBNull(i))
                        {
                            if (modele == null)
                            {
                                // The instance is created only at the first non-null mapped value,
                                // so a row holding only NULLs for this type yields null.
                                // CompleterModele relies on that null to skip an absent child.
                                modele = Activator.CreateInstance(typeModele);
                            }

                            AttribuerValeur(
                                descriptionDuModele,
                                modele,
                                nomProp,
                                reader.GetValue(i));

                            if (this.memoireMappage.ObtenirListeCles(this.memoireMappage.ObtenirTypeAccessor(typeModele)).Contains(nomProp))
                            {
                                nbProprietesClesRestantes--;
                            }
                        }
                    }
                }

                // La magie de la chose ! : Mettre en cache des index de champs à prendre si un mappage existe pour le Type.
                this.dictionnaireTypeIndices.Add(typeModele, newDictionnaireIndices);
            }
            else
            {
                // SI cache déjà constitué
                foreach (KeyValuePair<int, string> ordinalNomDuChamp in dicoIndices)
                {
                    // Property names are resolved again through ObtenirMappage from the cached
                    // column name, then looked up without regard to case in the member map.
                    if (!reader.IsDBNull(ordinalNomDuChamp.Key))
                    {
                        if (modele == null)
                        {
                            modele = Activator.CreateInstance(typeModele);
                        }

                        Member membrePropriete;

                        if (descriptionDuModele.Value.TryGetValue(
                            this.memoireMappage.ObtenirMappage(typeModele, ordinalNomDuChamp.Value).Value,
                            out membrePropriete))
                        {
                            AttribuerValeur(descriptionDuModele, modele, membrePropriete.Name, reader.GetValue(ordinalNomDuChamp.Key));

                            if (this.memoireMappage.ObtenirListeCles(this.memoireMappage.ObtenirTypeAccessor(typeModele)).Contains(membrePropriete.Name))
                            {
                                nbProprietesClesRestantes--;
                            }
                        }
                    }
                }
            }
            
            // If any key property is still unset, the whole object is treated as absent.
            if (nbProprietesClesRestantes != 0)
            {
                // Pas trouvé assez de champs pour corréler les infos dans le dataReader et la cle du type
                return null;
            }

            return modele;
        }

        /// <summary>
        /// Computes from the reader's current row the same key hash that ObtenirHashCode gives for
        /// an object, so a row can be matched to an already built model before a new one is
        /// created. Throws when the type has no key properties.
        /// </summary>
        private int ConvertToHashCode(IDataReader reader, Type typeModele)
        {
            if (!this.memoireMappage.HasCle(typeModele))
            {
                throw new MauvaiseUtilisationFramewokException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Aucune cle n'est définie sur le type {0}. Impossible de mapper correctement. Veuillez décorer au moins une propriété de la classe avec l'attribut [Cle]",
                        typeModele.ToString()));
            }

            BigInteger valeurPrimitive = 0;

            TypeAccessor accessorModele = this.memoireMappage.ObtenirTypeAccessor(typeModele);
            KeyValuePair<TypeAccessor, Dictionary<string, Member>> descriptionDuModele = this.ObtenirProprietes(accessorModele);

            // When the type's ordinal cache is missing, fills it by name matching alone, without
            // reading values; ConvertToObject will then use it.
            if (!this.dictionnaireTypeIndices.TryGetValue(typeModele, out Dictionary<int, string> dicoIndices))
            {
                var newDictionaryIndices = new Dictionary<int, string>();

                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string fieldName = reader.GetName(i);
                    string nomProp = string.Empty;

                    if (this.memoireMappage.TryGetMappageProprieteFromBDD(
                        descriptionDuModele.Key,
                        fieldName,
                        out nomProp))
                    {
                        newDictionaryIndices.Add(i, fieldName);
                    }
                }

                this.dictionnaireTypeIndices.Add(typeModele, newDictionaryIndices);
                dicoIndices = this.dictionnaireTypeIndices[typeModele];
            }

            foreach (string cle in this.memoireMappage.ObtenirListeCles(accessorModele))
            {
                string nomChampPourCle;
                if (this.memoireMappage.TryGetMappageBDDFromPropriete(
                    typeModele,
                    cle,
                    out nomChampPourCle))
                {
                    // Finds the key's column ordinal among the cached ones, ignoring case. When
                    // the row has no such column the default pair has a null name and the key adds
                    // nothing to the hash.
                    KeyValuePair<int, string> kvp = dicoIndices.FirstOrDefault(m => m.Value.Equals(nomChampPourCle, StringComparison.OrdinalIgnoreCase));

                    if (!string.IsNullOrEmpty(kvp.Value))
                    {
                        // This is the same term as in ObtenirHashCode: (hash of value * 31) raised
                        // to the key's 1-based position. A NULL column contributes the hash of
                        // DBNull.Value.
                        valeurPrimitive += BigInteger.Pow(
                            new BigInteger(reader.GetValue(kvp.Key).GetHashCode()) * 31,
                            (this.memoireMappage.ObtenirListeCles(accessorModele).IndexOf(cle) + 1));
                    }
                }
            }

            return valeurPrimitive.GetHashCode();
        }

        #endregion

        #region Sql tools
        /// <summary>
        /// Looks up the column mapped to T's ID property and passes it, with the command text and
        /// the model, to ObtenirCommandeInsertWithIDTechniqueInternal. A member named ID with no
        /// explicit mapping is matched to a column of the same name; if no column can be found, it
        /// throws.
        /// </summary>
        protected DbCommand ObtenirCommandeInsertWithIDTechnique<T>(string texteCommande, T modele)
            where T : WithID
        {
            if (this.memoireMappage.TryGetMappageBDDFromPropriete(typeof(T), "ID", out string nomChampPourId))
            {
                return this.ObtenirCommandeInsertWithIDTechniqueInternal(texteCommande, modele, nomChampPourId);
            }

            throw new MauvaiseUtilisationFramewokException("Aucun Mappage trouvé pour la propriété {0} du modèle {1}", "ID", modele.GetType().FullName);
        }
        #endregion

        #region Meta
        /// <summary>
        /// Writes a column value through the type accessor. Only a nullable enum property gets the
        /// Enum.ToObject conversion, so an int 2 read for a Status? property becomes the enum
        /// member with value 2; every other property receives the raw reader value.
        /// </summary>
        private static void AttribuerValeur(
            KeyValuePair<TypeAccessor, Dictionary<string, Member>> descriptionModele,
            object modele,
            string nomPropriete,
            object valeur)
        {
            // GetUnderlyingType returns null for a non-nullable type, so a plain enum property
            // takes the raw-value branch.
            Type typeDeTraitement = Nullable.GetUnderlyingType(descriptionModele.Value[nomPropriete].Type);
            if (!(typeDeTraitement == null) && typeDeTraitement.IsEnum)
            {
                descriptionModele.Key[modele, nomPropriete] = Enum.ToObject(typeDeTraitement, valeur);
            }
            else
            {
                descriptionModele.Key[modele, nomPropriete] = valeur;
            }
        }
        #endregion

        #region Classes Internes

        /// <summary>
        /// Classe servant a l'indexation des typeAccessors par rapport à leur type cible, pour optimiser les performances de reflection
        /// </summary>
        private class MappageModele
        {
            private readonly SgbdEnum sgbd = SgbdEnum.SqlServer;
            /// <summary>
            /// Maps each accessor's column names to property names. Entries from AjouterMappage sit
            /// in a case-insensitive dictionary, and lookups also compare without regard to case.
            /// </summary>
            private Dictionary<TypeAccessor, Dictionary<string, string>> mappage =
                new Dictionary<TypeAccessor, Dictionary<string, string>>();
            /// <summary>
            /// The key property names per accessor, in order. Their positions are the exponents of
            /// the key hash, so reordering them changes every hash.
            /// </summary>
            private Dictionary<TypeAccessor, List<string>> cles =
                new Dictionary<TypeAccessor, List<string>>();        
            /// <summary>
            /// Keeps one TypeAccessor per type, so every dictionary keyed by accessor sees the same
            /// instance for a given type.
            /// </summary>
            private Dictionary<Type, TypeAccessor> cacheTypesConnus =
                new Dictionary<Type, TypeAccessor>();

            public MappageModele(SgbdEnum sgbd)
            {
                this.sgbd = sgbd;
            }

            /// <summary>
            /// Creates the accessor on first request and returns the cached instance afterwards.
            /// </summary>
            public TypeAccessor ObtenirTypeAccessor(Type typeADecrire)
            {
                if (!this.cacheTypesConnus.ContainsKey(typeADecrire))
                {
                    this.cacheTypesConnus.Add(typeADecrire, TypeAccessor.Create(typeADecrire));
                }

                return this.cacheTypesConnus[typeADecrire];
            }

            /// <summary>
            /// Returns the column/property pair for a column name. A name that matches a member and
            /// is neither a mapped column nor a mapped property is first added as column name to
            /// member name. An unknown name gives a default pair whose Value is null.
            /// </summary>
            public KeyValuePair<string, string> ObtenirMappage(Type typeModele, string fieldName)
            {
                TypeAccessor accesseurPourTypeModele = this.ObtenirTypeAccessor(typeModele);

                if (!this.mappage.ContainsKey(accesseurPourTypeModele))
                {
                    this.InitialiserMappageEtClesParReflection(accesseurPourTypeModele);
                }

                bool fieldNameExistInClass = accesseurPourTypeModele.GetMembers().Any(m => m.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
                if (fieldNameExistInClass)
                {
                    if (!this.mappage[accesseurPourTypeModele].Any(m => m.Key.Equals(fieldName, StringComparison.OrdinalIgnoreCase)))
                    {
                        if (!this.mappage[accesseurPourTypeModele].Any(kvp => kvp.Value.Equals(fieldName, StringComparison.OrdinalIgnoreCase)))
                        {
                            this.mappage[accesseurPourTypeModele].Add(
                                fieldName,
                                accesseurPourTypeModele.GetMembers().First(m => m.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase)).Name);

                            // The ambiguity test runs only when this call has just added the
                            // entry; it throws if another type already maps the same column name,
                            // and the new entry stays in the map when it does.
                            if (this.mappage.Any(
                                t => !t.Key.Equals(accesseurPourTypeModele) &&
                                t.Value.Keys.Contains(fieldName)))
                            {
                                throw new MauvaiseUtilisationFramewokException(string.Format(
                                    CultureInfo.InvariantCulture,
                                    "Il existe un mappage ambigu dans le datastore {0} pour le champ {1}",
                                    this.GetType().FullName,
                                    fieldName));
                            }
                        }
                    }
                }

                return this.mappage[accesseurPourTypeModele].FirstOrDefault(
                    m => m.Key.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
            }

            /// <summary>
            /// Maps a column name to a property name. With the mapping {NOM_CLIENT: Nom}, column
            /// NOM_CLIENT gives Nom, and column Age with a member Age is added as Age to Age and
            /// gives Age. Column Nom matches only a mapped property, is not added and returns
            /// false, so that column is ignored.
            /// </summary>
            internal bool TryGetMappageProprieteFromBDD(TypeAccessor accesseurPourTypeModele, string nomChamp, out string nomPropriete)
            {
                nomPropriete = string.Empty;

                if (!this.mappage.ContainsKey(accesseurPourTypeModele))
                {
                    this.InitialiserMappageEtClesParReflection(accesseurPourTypeModele);
                }

                if (!this.mappage[accesseurPourTypeModele].Any(kvp => kvp.Key.Equals(nomChamp, StringComparison.OrdinalIgnoreCase) || kvp.Value.Equals(nomChamp, StringComparison.OrdinalIgnoreCase)))
                {
                    Member member = accesseurPourTypeModele.GetMembers().FirstOrDefault(m => m.Name.Equals(nomChamp, StringComparison.OrdinalIgnoreCase));
                    if (member != null)
                    {
                        this.mappage[accesseurPourTypeModele].Add(nomChamp, member.Name);
                    }
                }

                nomPropriete = this.mappage[accesseurPourTypeModele].FirstOrDefault(
                    m => m.Key.Equals(nomChamp, StringComparison.OrdinalIgnoreCase)).Value;

                return !string.IsNullOrEmpty(nomPropriete);
            }

            /// <summary>
            /// Reverse lookup, from property to column. A property that is not yet mapped but
            /// exists as a member is added with its own name as the column name; returns false when
            /// no member has that name.
            /// </summary>
            internal bool TryGetMappageBDDFromPropriete(Type typeModele, string nomPropriete, out string nomChamp)
            {
                TypeAccessor accesseurPourTypeModele = this.ObtenirTypeAccessor(typeModele);
                nomChamp = string.Empty;

                if (!this.mappage.ContainsKey(accesseurPourTypeModele))
                {
                    this.InitialiserMappageEtClesParReflection(accesseurPourTypeModele);
                }

                if (!this.mappage[accesseurPourTypeModele].Any(kvp => kvp.Value.Equals(nomPropriete, StringComparison.OrdinalIgnoreCase)))
                {
                    Member member = accesseurPourTypeModele.GetMembers().FirstOrDefault(m => m.Name.Equals(nomPropriete, StringComparison.OrdinalIgnoreCase));
                    if (member != null)
                    {
                        this.mappage[accesseurPourTypeModele].Add(member.Name, member.Name);
                    }
                }

                nomChamp = this.mappage[accesseurPourTypeModele].FirstOrDefault(
                    m => m.Value.Equals(nomPropriete, StringComparison.OrdinalIgnoreCase)).Key;

                return !string.IsNullOrEmpty(nomChamp);
            }

            /// <summary>
            /// Returns the stored list itself, not a copy.
            /// </summary>
            public List<string> ObtenirListeCles(TypeAccessor accesseurPourTypeModele)
            {
                if (!this.mappage.ContainsKey(accesseurPourTypeModele))
                {
                    this.InitialiserMappageEtClesParReflection(accesseurPourTypeModele);
                }

                return this.cles[accesseurPourTypeModele];
            }

            /// <summary>
            /// Replaces the type's whole mapping with a fresh case-insensitive map. Property names
            /// must match a member exactly, case included. The first unknown name throws, leaving
            /// the entries added before it in place and the key list unchanged.
            /// </summary>
            public void AjouterMappage(
                TypeAccessor accesseurPourType,
                Dictionary<string, string> dicoMappage,
                List<string> listeProprietesCle)
            {
                this.mappage[accesseurPourType] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                if (dicoMappage != null)
                {
                    foreach (KeyValuePair<string, string> kvpMappage in dicoMappage)
                    {
                        if (accesseurPourType.GetMembers().Any(m => m.Name.Equals(kvpMappage.Value, StringComparison.Ordinal)))
                        {
                            this.mappage[accesseurPourType].Add(kvpMappage.Key, kvpMappage.Value);
                        }
                        else
                        {
                            throw new MauvaiseUtilisationFramewokException("la propriété {0} n'existe pas dans le modele {1}. Elle est peut-être mal orthographiée ou la casse n'est pas identique.", kvpMappage.Value, accesseurPourType.GetType().FullName);
                        }
                    }
                }

                // The caller's list object is stored as is; a null list means the type has no
                // keys.
                this.cles[accesseurPourType] = listeProprietesCle ?? new List<string>();
            }

            /// <summary>
            /// A type has keys only if AjouterMappage was given a non-empty key list for it.
            /// </summary>
            public bool HasCle(Type typeModele)
            {
                TypeAccessor accesseurPourTypeModele = this.ObtenirTypeAccessor(typeModele);

                if (!this.mappage.ContainsKey(accesseurPourTypeModele))
                {
                    this.InitialiserMappageEtClesParReflection(accesseurPourTypeModele);
                }

                return this.cles[accesseurPourTypeModele].Count > 0;
            }

            /// <summary>
            /// Registers an empty mapping and an empty key list and passes them through
            /// AjouterMappage. A type first seen this way maps columns only by matching member
            /// names, and has no keys until AjouterMappage is called for it. Every caller checks
            /// that the accessor is unseen, so the two Add calls do not meet an existing entry.
            /// </summary>
            private void InitialiserMappageEtClesParReflection(TypeAccessor accesseurPourTypeModele)
            {
                var dicoMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var listeProprietesCle = new List<string>();

                this.mappage.Add(accesseurPourTypeModele, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
                this.cles.Add(accesseurPourTypeModele, new List<string>());

                this.AjouterMappage(accesseurPourTypeModele, dicoMapping, listeProprietesCle);
            }
        }
        #endregion        
    }
}
