/*
 * Gives data stores one place to build ADO.NET connections, commands and typed parameters for SQL
 * Server, Oracle or Firebird, picking the provider from the SgbdEnum value set at construction. A
 * derived store gets a connection and a command, then adds parameters through
 * AjouterParametreCommande, which maps a provider-neutral type enum onto each provider's own type.
 * For SQL Server, an insert can be wrapped so the generated technical id is captured and stored in
 * the ##MAPPING temporary table under the model's UID. A later command can then point at that
 * model by reading the id back from the table. The referenced insert must therefore run first,
 * while the temporary table still exists.
 */
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using Framework.Commun;
using Framework.Commun.Config;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using System.Text.RegularExpressions;
using System.Globalization;
using FirebirdSql.Data.FirebirdClient;
using BindingFlags = System.Reflection.BindingFlags;
using AssemblyName = System.Reflection.AssemblyName;
using Microsoft.Extensions.Options;

namespace Framework.Data.DAL
{
    /// <summary>
    /// Derived stores use the protected helpers. Every method that creates a connection or command
    /// reads the provider from sgbd. The parameter helpers instead look at the runtime type of the
    /// command they are given.
    /// </summary>
    public abstract class DataStoreBaseSGBD
    {
        /// <summary>
        /// Passed unchanged to each connection this class creates; nothing here checks it.
        /// </summary>
        readonly string connectionString;

        /// <summary>
        /// Backing field of Sgbd, read directly by the switches. When creating connections and
        /// commands, NotSet is treated as Firebird.
        /// </summary>
        SgbdEnum sgbd;

        /// <summary>
        /// Both values are read from the configuration service once and stored, so later changes in
        /// configuration are not seen by this instance.
        /// </summary>
        protected DataStoreBaseSGBD(IValvidexConfigurationService configuration)
        {
            this.connectionString = configuration.ObtientConnectionString();
            this.Sgbd = configuration.ObtientSgbd();
        }

        /// <summary>
        /// Uses the given connection string and provider as they are, without consulting
        /// configuration.
        /// </summary>
        protected DataStoreBaseSGBD(string connectionString, SgbdEnum sgbd)
        {
            this.connectionString = connectionString;
            this.Sgbd = sgbd;
        }

        /// <summary>
        /// Name of the table shared by the insert and reference helpers. The ## prefix makes it a
        /// SQL Server global temporary table, visible to every session. Any provider other than
        /// SqlServer or Oracle throws NotSupportedException.
        /// </summary>
        protected internal string TableMapping
        {
            get
            {
                switch (this.Sgbd)
                {
                    case SgbdEnum.SqlServer:
                        return "##MAPPING";
                    case SgbdEnum.Oracle:
                        return "##MAPPING";
                    default:
                        throw new NotSupportedException("Methode ObtenirTableMapping non implementée pour ce SGBD");
                }
            }
        }

        /// <summary>
        /// Creates a new connection on each call without opening it; the caller owns it and must
        /// open and dispose it.
        /// </summary>
        protected DbConnection ObtenirConnection()
        {
            switch (this.sgbd)
            {
                case SgbdEnum.SqlServer:
                    return new SqlConnection(this.connectionString);
                case SgbdEnum.Oracle:
                    return new OracleConnection(this.connectionString);
                // NotSet shares the Firebird branch, so a store whose provider was never set gets
                // Firebird objects.
                case SgbdEnum.Firebird:
                case SgbdEnum.NotSet:
                    return new FbConnection(this.connectionString);
            }

            // Interbase, MySql and any other value get null here, so callers relying on those
            // values must check the result.
            return null;
        }

        /// <summary>
        /// Protected so derived stores can change the provider after construction. The connection
        /// string is not changed with it, so the two must still agree.
        /// </summary>
        protected SgbdEnum Sgbd
        {
            get
            {
                return this.sgbd;
            }
            set
            {
                this.sgbd = value;
            }
        }

        /// <summary>
        /// Creates a command with only its text set; the caller must attach a connection. The
        /// concrete type returned decides which branch AjouterParametreCommande and
        /// AjouterParametreReferenceIdTechnique take. Unhandled providers get null, as in
        /// ObtenirConnection.
        /// </summary>
        protected DbCommand ObtenirCommande(string texteCommande)
        {
            switch (this.sgbd)
            {
                case SgbdEnum.SqlServer:
                    return new SqlCommand(texteCommande);
                case SgbdEnum.Oracle:
                    return new OracleCommand(texteCommande);
                case SgbdEnum.Firebird:
                case SgbdEnum.NotSet:
                    return new FbCommand(texteCommande);
            }

            return null;
        }

        /// <summary>
        /// Builds a query that reads every mapping row for one UID: the model's own 'id' row plus
        /// one row per reference recorded by AjouterParametreReferenceIdTechnique. The result is
        /// true with a command for SQL Server, and false with a null command for Oracle and
        /// unlisted values. Firebird, Interbase, NotSet and MySql throw.
        /// </summary>
        protected internal bool ObtenirCommandeSelectMappingWhileInsert(string uidModeleAsString, out DbCommand commande)
        {
            switch (this.sgbd)
            {
                case SgbdEnum.SqlServer:
                    {
                        commande = new SqlCommand(String.Format(CultureInfo.InvariantCulture, "select propertyName, id, uid from {0} where uid = @uid", this.TableMapping));
                        // The UID is sent as a real parameter rather than spliced into the text. A
                        // null UID is sent as DBNull, which, under SQL comparison rules, matches
                        // no row.
                        commande.Parameters.Add(new SqlParameter("@uid", (object)uidModeleAsString ?? DBNull.Value));
                        return commande != null;
                    }

                case SgbdEnum.Oracle:
                    {
                        commande = null;
                        return commande != null;
                    }

                // Unlike ObtenirConnection, NotSet is not treated as Firebird here.
                case SgbdEnum.Firebird:
                case SgbdEnum.Interbase:
                case SgbdEnum.NotSet:
                case SgbdEnum.MySql:
                    throw new NotImplementedException("Methode ObtenirCommandeSelectMappingWhileInsert non implementée pour ce SGBD");

                default:
                    commande = null;
                    return false;
            }
        }

        /// <summary>
        /// Turns a plain SQL Server INSERT into a batch that also stores the new row's technical id
        /// in the mapping table under the model's UID, so later reference helpers can find it.
        /// Oracle gets the text unchanged with no mapping row. The listed providers throw, and any
        /// other value returns null.
        /// </summary>
        protected DbCommand ObtenirCommandeInsertWithIDTechniqueInternal<T>(string texteCommande, T modele, string champBDDIdTechnique)
            where T : WithID
        {
            switch (this.sgbd)
            {
                case SgbdEnum.SqlServer:
                    {
                        // Group 5 captures the table name (letters, digits, dot, underscore,
                        // brackets, hyphen) and group 7 the remainder. At least one space must
                        // follow the name. 'INSERT INTO dbo.Client (Nom) VALUES (@nom)' gives
                        // group 5 = dbo.Client, while 'INSERT INTO Client(Nom) ...' does not match
                        // and ends in the FormatException below.
                        const string REGEXINSERTINTO = @"(INSERT)( +)(INTO)( +)([A-Za-z0-9._\[\]-]+)( +)([\w\W^\(]+)";
                        // IgnoreCase lets a lower-case 'insert into' match as well.
                        var matches = Regex.Match(texteCommande, REGEXINSERTINTO, RegexOptions.IgnoreCase);

                        // The VALUES replacement covers the prefix plus the caller's text and is
                        // applied before the mapping insert is appended, so that insert's own
                        // 'values' keyword is left alone. The replacement is case-insensitive and
                        // rewrites every VALUES in that part. The id column's values must fit
                        // bigint, because @Retour.Cle and @id are bigint.
                        if (matches.Success)
                        {
                            // Traced for the dbo.Client example with champBDDIdTechnique = ID:
                            // declare @Retour and @id; create ##MAPPING if it does not exist yet.
                            // If dbo.Client has an ID column, run the insert with ' OUTPUT
                            // inserted.ID into @Retour' placed before VALUES, copy the key into
                            // @id, and add the row ('id', @id, UID) to the mapping table.
                            // Otherwise run the original insert untouched, and no mapping row is
                            // written.
                            return new SqlCommand(
                                (
                                // 1) Initialisation @Res
                                "DECLARE @Retour TABLE(Cle bigint) " +
                                // 2) recup ou creation de la table mapping
                                "declare @id bigint " + 
                                String.Format(CultureInfo.InvariantCulture, " IF OBJECT_ID('tempdb..{0}') IS NULL BEGIN CREATE TABLE {0} (propertyname nvarchar(100), id bigint, uid uniqueidentifier) END ", TableMapping) +
                                // 3) Vérification existence de la propriété ID
                                String.Format(CultureInfo.InvariantCulture, "IF COL_LENGTH('{0}', '{1}') IS NOT NULL BEGIN ", matches.Groups[5].Value, champBDDIdTechnique) +
                                // 4) commande text
                                texteCommande).Replace("VALUES", String.Format(CultureInfo.InvariantCulture, " OUTPUT inserted.{0} into @Retour VALUES ", champBDDIdTechnique), StringComparison.OrdinalIgnoreCase) + 
                                " select @id = cle from @Retour" +
                                // 5) mapping uid / id
                                String.Format(CultureInfo.InvariantCulture, " insert into {0} (propertyname, id, uid) values('id', @id, '{1}') ", this.TableMapping, modele.UID.ToString()) + 
                                " END ELSE BEGIN " + 
                                texteCommande + 
                                " END");
                        }

                        // Reached whenever the text does not match the pattern above; no command
                        // is built.
                        throw new FormatException("Methode ObtenirCommandeInsertWithIDTech : la requete n'est pas reconnue comme un insert");
                    }

                case SgbdEnum.Oracle:
                    {
                        // Oracle gets the text as it is: no id capture and no mapping row.
                        return new OracleCommand(texteCommande);
                    }

                case SgbdEnum.Firebird:
                case SgbdEnum.Interbase:
                case SgbdEnum.NotSet:
                case SgbdEnum.MySql:
                    throw new NotImplementedException("Methode ObtenirCommandeInsertWithIDTech non implementée pour ce SGBD");

                // Values not named in any case get null instead of an exception.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lets a SQL Server command refer to another model by its technical id without knowing
        /// that id in .NET. The parameter placeholder becomes a subquery on the mapping table, and
        /// a row recording the reference is appended. The command must already hold its final text,
        /// because this method edits and extends it. Any other command type is left unchanged.
        /// </summary>
        protected void AjouterParametreReferenceIdTechnique<T,TR>(DbCommand command, string nomParametre, T modele, string propertyName, TR modeleReference)
            where T : ModeleBase
            where TR : ModeleBase
        {
            SqlCommand sqlCommand = command as SqlCommand;
            if (sqlCommand != null)
            {
                // The referenced model must already have been inserted with
                // ObtenirCommandeInsertWithIDTechniqueInternal earlier in the same session's
                // lifetime of the temporary table. Otherwise the subquery yields NULL.
                // Only the referenced model's own 'id' row is read: its UID may also carry the rows
                // of its own references.
                string paramReferenceModeleReference = String.Format(CultureInfo.InvariantCulture, @" (SELECT ID FROM {0} WHERE UID = '{1}' AND propertyname = 'id')", TableMapping, modeleReference.UID.ToString());
                // The parameter name is replaced as a whole word, so @ref leaves @ref2 untouched.
                sqlCommand.CommandText = Regex.Replace(sqlCommand.CommandText, Regex.Escape(nomParametre) + @"(?!\w)", m => paramReferenceModeleReference, RegexOptions.IgnoreCase);

                // Appended after the whole text, including the END of a batch built by
                // ObtenirCommandeInsertWithIDTechniqueInternal, so it runs whichever IF branch was
                // taken. For propertyName Client, the stored row is ('Client', id of the
                // referenced model, UID of this model). Single quotes in propertyName are doubled
                // so it stays one literal, and a null propertyName is stored as an empty string.
                sqlCommand.CommandText = sqlCommand.CommandText + String.Format(CultureInfo.InvariantCulture, @" insert into {0} (propertyname, id, uid) values('{1}', {2}, '{3}') ", TableMapping, propertyName?.Replace("'", "''"), paramReferenceModeleReference, modele.UID.ToString());
            }

        }

        /// <summary>
        /// Branches on the runtime type of the command passed in, not on sgbd, so the type mapping
        /// used always follows that command. A type with no counterpart in the chosen provider
        /// throws from its mapping function before any parameter is added. A null value is sent as
        /// DBNull.Value; for a non-nullable value type T the null test never succeeds.
        /// </summary>
        protected void AjouterParametreCommande<T>(DbCommand command, string nom, AgnosticDbTypeEnum type, T valeur)
        {
            SqlCommand sqlCommand = command as SqlCommand;
            if (sqlCommand != null)
            {
                if (valeur == null)
                {
                    var param = sqlCommand.Parameters.Add(nom, ObtenirSQLServerTypeDbReel(type));
                    param.Value = DBNull.Value;
                    return;
                }

                var param2 = sqlCommand.Parameters.Add(nom, ObtenirSQLServerTypeDbReel(type));
                param2.Value = valeur;
                return;
            }

            // Same two steps as the SQL Server branch, using the Oracle type mapping.
            OracleCommand oracleCommand = command as OracleCommand;
            if (oracleCommand != null)
            {
                if (valeur == null)
                {
                    var param = oracleCommand.Parameters.Add(nom, ObtenirOracleTypeDbReel(type));
                    param.Value = DBNull.Value;
                    return;
                }

                var param2 = oracleCommand.Parameters.Add(nom, ObtenirOracleTypeDbReel(type));
                param2.Value = valeur;
                return;
            }

            // Same two steps again, using the Firebird type mapping.
            FbCommand fbCommand = command as FbCommand;
            if (fbCommand != null)
            {
                if (valeur == null)
                {
                    var param = fbCommand.Parameters.Add(nom, ObtenirFirebirdTypeDbReel(type));
                    param.Value = DBNull.Value;
                    return;
                }

                var param2 = fbCommand.Parameters.Add(nom, ObtenirFirebirdTypeDbReel(type));
                param2.Value = valeur;
                return;
            }

            // Reached for a null command or a command of any other provider type. The message
            // shows sgbd, which need not match the command's actual type.
            throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "SGBD non reconnu : {0}", Sgbd));
        }

        /// <summary>
        /// Provider-neutral parameter types. The implicit values run from 0 to 23, and the explicit
        /// ones skip 24 and 26 to 28, so the numbers line up with SqlDbType. The three mapping
        /// functions switch on names, so this class does not rely on those numbers.
        /// </summary>
        protected enum AgnosticDbTypeEnum
        {
            DbBigInt,
            DbBinary,
            DbBit,
            DbChar,
            DbDateTime,
            DbDecimal,
            DbFloat,
            DbImage,
            DbInt,
            DbMoney,
            DbNChar,
            DbNText,
            DbNVarChar,
            DbReal,
            DbUniqueIdentifier,
            DbSmallDateTime,
            DbSmallInt,
            DbSmallMoney,
            DbText,
            DbTimestamp,
            DbTinyInt,
            DbVarBinary,
            DbVarChar,
            DbVariant,
            DbXml = 25,
            DbUdt = 29,
            DbStructured = 30,
            DbDate = 31,
            DbTime = 32,
            DbDateTime2 = 33,
            DbDateTimeOffset = 34
        }

        /// <summary>
        /// Each member maps to the SqlDbType of the same name; the default branch is reached only
        /// by a value cast from an undefined integer.
        /// </summary>
        static SqlDbType ObtenirSQLServerTypeDbReel(AgnosticDbTypeEnum typeSource)
        {
            switch (typeSource)
            {
                case AgnosticDbTypeEnum.DbBigInt:
                    return SqlDbType.BigInt;
                case AgnosticDbTypeEnum.DbBinary:
                    return SqlDbType.Binary;
                case AgnosticDbTypeEnum.DbBit:
                    return SqlDbType.Bit;
                case AgnosticDbTypeEnum.DbChar:
                    return SqlDbType.Char;
                case AgnosticDbTypeEnum.DbDateTime:
                    return SqlDbType.DateTime;
                case AgnosticDbTypeEnum.DbDecimal:
                    return SqlDbType.Decimal;
                case AgnosticDbTypeEnum.DbFloat:
                    return SqlDbType.Float;
                case AgnosticDbTypeEnum.DbImage:
                    return SqlDbType.Image;
                case AgnosticDbTypeEnum.DbInt:
                    return SqlDbType.Int;
                case AgnosticDbTypeEnum.DbMoney:
                    return SqlDbType.Money;
                case AgnosticDbTypeEnum.DbNChar:
                    return SqlDbType.NChar;
                case AgnosticDbTypeEnum.DbNText:
                    return SqlDbType.NText;
                case AgnosticDbTypeEnum.DbNVarChar:
                    return SqlDbType.NVarChar;
                case AgnosticDbTypeEnum.DbReal:
                    return SqlDbType.Real;
                case AgnosticDbTypeEnum.DbUniqueIdentifier:
                    return SqlDbType.UniqueIdentifier;
                case AgnosticDbTypeEnum.DbSmallDateTime:
                    return SqlDbType.SmallDateTime;
                case AgnosticDbTypeEnum.DbSmallInt:
                    return SqlDbType.SmallInt;
                case AgnosticDbTypeEnum.DbSmallMoney:
                    return SqlDbType.SmallMoney;
                case AgnosticDbTypeEnum.DbText:
                    return SqlDbType.Text;
                case AgnosticDbTypeEnum.DbTimestamp:
                    return SqlDbType.Timestamp;
                case AgnosticDbTypeEnum.DbTinyInt:
                    return SqlDbType.TinyInt;
                case AgnosticDbTypeEnum.DbVarBinary:
                    return SqlDbType.VarBinary;
                case AgnosticDbTypeEnum.DbVarChar:
                    return SqlDbType.VarChar;
                case AgnosticDbTypeEnum.DbVariant:
                    return SqlDbType.Variant;
                case AgnosticDbTypeEnum.DbXml:
                    return SqlDbType.Xml;
                case AgnosticDbTypeEnum.DbUdt:
                    return SqlDbType.Udt;
                case AgnosticDbTypeEnum.DbStructured:
                    return SqlDbType.Structured;
                case AgnosticDbTypeEnum.DbDate:
                    return SqlDbType.Date;
                case AgnosticDbTypeEnum.DbTime:
                    return SqlDbType.Time;
                case AgnosticDbTypeEnum.DbDateTime2:
                    return SqlDbType.DateTime2;
                case AgnosticDbTypeEnum.DbDateTimeOffset:
                    return SqlDbType.DateTimeOffset;
                default:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non transposable : {0}", typeSource.ToString()));

            }
        }

        /// <summary>
        /// Several mappings are approximations: DbBit goes to Char, DbFloat to Decimal and
        /// DbDateTime2 to Date. Unsupported types throw instead of picking a fallback.
        /// </summary>
        static OracleDbType ObtenirOracleTypeDbReel(AgnosticDbTypeEnum typeSource)
        {
            // Any member not given an Oracle type below throws ArgumentOutOfRangeException, so a
            // parameter declared with it fails before the command runs. DbVarBinary becomes Blob,
            // and DbDateTime, DbDate and DbDateTime2 all become Date.
            switch (typeSource)
            {
                case AgnosticDbTypeEnum.DbBigInt:
                    return OracleDbType.Int64;
                case AgnosticDbTypeEnum.DbBinary:
                    return OracleDbType.Raw;
                case AgnosticDbTypeEnum.DbBit:
                    return OracleDbType.Char;
                case AgnosticDbTypeEnum.DbChar:
                    return OracleDbType.Char;
                case AgnosticDbTypeEnum.DbDateTime:
                    return OracleDbType.Date;
                case AgnosticDbTypeEnum.DbDecimal:
                    return OracleDbType.Decimal;
                case AgnosticDbTypeEnum.DbFloat:
                    return OracleDbType.Decimal;
                case AgnosticDbTypeEnum.DbImage:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbInt:
                    return OracleDbType.Int32;
                case AgnosticDbTypeEnum.DbMoney:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbNChar:
                    return OracleDbType.NChar;
                case AgnosticDbTypeEnum.DbNText:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbNVarChar:
                    return OracleDbType.NVarchar2;
                case AgnosticDbTypeEnum.DbReal:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbUniqueIdentifier:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbSmallDateTime:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbSmallInt:
                    return OracleDbType.Int16;
                case AgnosticDbTypeEnum.DbSmallMoney:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbText:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbTimestamp:
                    return OracleDbType.TimeStamp;
                case AgnosticDbTypeEnum.DbTinyInt:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbVarBinary:
                    return OracleDbType.Blob;
                case AgnosticDbTypeEnum.DbVarChar:
                    return OracleDbType.Varchar2;
                case AgnosticDbTypeEnum.DbVariant:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbXml:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbUdt:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbStructured:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbDate:
                    return OracleDbType.Date;
                case AgnosticDbTypeEnum.DbTime:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbDateTime2:
                    return OracleDbType.Date;
                case AgnosticDbTypeEnum.DbDateTimeOffset:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en Oracle {0}", typeSource.ToString()));
                default:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non transposable : {0}", typeSource.ToString()));

            }
        }

        /// <summary>
        /// Several members share a target. Bit and Char go to Char, NChar and NVarChar to VarChar,
        /// and Binary and VarBinary to Binary. DateTime, Timestamp and DateTime2 go to TimeStamp.
        /// Unlike the Oracle mapping, Float stays Float and Time is supported; the remaining
        /// members throw ArgumentOutOfRangeException.
        /// </summary>
        static FbDbType ObtenirFirebirdTypeDbReel(AgnosticDbTypeEnum typeSource)
        {
            switch (typeSource)
            {
                case AgnosticDbTypeEnum.DbBigInt:
                    return FbDbType.BigInt;
                case AgnosticDbTypeEnum.DbBinary:
                    return FbDbType.Binary;
                case AgnosticDbTypeEnum.DbBit:
                    return FbDbType.Char;
                case AgnosticDbTypeEnum.DbChar:
                    return FbDbType.Char;
                case AgnosticDbTypeEnum.DbDateTime:
                    return FbDbType.TimeStamp;
                case AgnosticDbTypeEnum.DbDecimal:
                    return FbDbType.Decimal;
                case AgnosticDbTypeEnum.DbFloat:
                    return FbDbType.Float;
                case AgnosticDbTypeEnum.DbImage:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbInt:
                    return FbDbType.Integer;
                case AgnosticDbTypeEnum.DbMoney:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbNChar:
                    return FbDbType.VarChar;
                case AgnosticDbTypeEnum.DbNText:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbNVarChar:
                    return FbDbType.VarChar;
                case AgnosticDbTypeEnum.DbReal:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbUniqueIdentifier:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbSmallDateTime:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbSmallInt:
                    return FbDbType.SmallInt;
                case AgnosticDbTypeEnum.DbSmallMoney:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbText:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbTimestamp:
                    return FbDbType.TimeStamp;
                case AgnosticDbTypeEnum.DbTinyInt:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbVarBinary:
                    return FbDbType.Binary;
                case AgnosticDbTypeEnum.DbVarChar:
                    return FbDbType.VarChar;
                case AgnosticDbTypeEnum.DbVariant:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbXml:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbUdt:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbStructured:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                case AgnosticDbTypeEnum.DbDate:
                    return FbDbType.Date;
                case AgnosticDbTypeEnum.DbTime:
                    return FbDbType.Time;
                case AgnosticDbTypeEnum.DbDateTime2:
                    return FbDbType.TimeStamp;
                case AgnosticDbTypeEnum.DbDateTimeOffset:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non connu en firebird {0}", typeSource.ToString()));
                // Only a value cast from an undefined integer gets here, since every named member
                // has a case above.
                default:
                    throw new ArgumentOutOfRangeException(String.Format(CultureInfo.InvariantCulture, "Type non transposable en firebird: {0}", typeSource.ToString()));

            }
        }
    }
}
