/*
 * Wraps one SQL Server connection that is built from nullable settings, each left at the
 * connection-string builder's default while null. CreateConnection turns the settings into a
 * SqlConnection for one of three cases: an .mdf file attached to a server, any other file path
 * used as the data source, or a server plus a database name. Connect and OpenConnection store that
 * connection in Connection and open it. TryConnect and TryOpenConnection record a failure in
 * ExecContext.LastException instead of throwing. CreateCommand, and the table helpers built on it,
 * use whatever Connection holds, so one of the open methods has to run first.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace BELRIDOR.FoundationLibrary
{
    public class SqlDatabase : DisposableController
    {
        /// <summary>
        /// Default data source, used by Detach and by the .mdf branch of CreateConnection when
        /// ServerName is null.
        /// </summary>
        public static string SqlExpressName = @".\SQLEXPRESS";

        /// <summary>
        /// LogEvents
        /// </summary>
        public bool LogEvents { get; set; }

        /// <summary>
        /// Pooling
        /// </summary>
        public bool? Pooling { get; set; }

        /// <summary>
        /// IntegratedSecurity
        /// </summary>
        public bool? IntegratedSecurity { get; set; }

        /// <summary>
        /// UserInstance
        /// </summary>
        public bool? UserInstance { get; set; }

        /// <summary>
        /// CommandTimeout
        /// </summary>
        public int? CommandTimeout { get; set; }

        /// <summary>
        /// ConnectTimeout
        /// </summary>
        public int? ConnectTimeout { get; set; }

        /// <summary>
        /// MultipleActiveResultSets
        /// </summary>
        public bool MultipleActiveResultSets { get; set; }

        /// <summary>
        /// File of database
        /// </summary>
        public IUrl DatabaseFile { get; set; }

        /// <summary>
        /// Database name
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// ServerName
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// User id
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// Connection, this is the connection to the database.
        /// </summary>
        public DbConnection Connection { get; private set; }

        /// <summary>
        /// IsOpen, returns connection IsOpen
        /// </summary>
        public bool IsOpen
        {
            get
            {
                // The null check comes first, so a connection that was never created reads as
                // closed instead of throwing.
                return Connection != null && Connection.State == System.Data.ConnectionState.Open;
            }
        }

        /// <summary>
        /// Does nothing when UserInstance is true. Otherwise it opens its own connection, separate
        /// from Connection and with no initial catalog, and runs sp_detach_db on DatabaseName.
        /// SqlException number 15010 is swallowed and the method returns normally; any other
        /// SqlException is rethrown.
        /// </summary>
        public void Detach()
        {
            if ( UserInstance.IsTrue() )
            {
                return;
            }

            var ssb = new SqlConnectionStringBuilder();
            if ( ServerName != null )
            {
                ssb.DataSource = ServerName;
            }
            else
            {
                ssb.DataSource = SqlExpressName;
            }

            ssb.MultipleActiveResultSets = MultipleActiveResultSets;
            if ( Pooling != null )
            {
                ssb.Pooling = (bool)Pooling;
            }
            if ( IntegratedSecurity != null )
            {
                ssb.IntegratedSecurity = (bool)IntegratedSecurity;
            }
            // SQL login credentials are set when IntegratedSecurity is null or false, so Password
            // must not be null here, or ToString throws.
            if ( !IntegratedSecurity.IsTrue() )
            {
                ssb.UserID = UserID;
                ssb.Password = Password.ToString();
            }

            // The using block disposes tgt on the normal path, on the early return and on the
            // rethrow.
            using ( SqlConnection tgt = new SqlConnection(ssb.ToString()) )
            {
                tgt.Open();
                try
                {
                    SqlCommand detachCmd = new SqlCommand("sp_detach_db", tgt);
                    detachCmd.CommandType = System.Data.CommandType.StoredProcedure;
                    // A null DatabaseName is sent as an empty string rather than a null parameter
                    // value.
                    detachCmd.Parameters.AddWithValue("@dbname", (object)DatabaseName ?? "");
                    detachCmd.ExecuteNonQuery();
                }
                catch ( SqlException e )
                {
                    if ( e.Number == 15010 )
                    {
                        return;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// CreateConnection
        /// </summary>
        /// <returns></returns>

        public virtual DbConnection CreateConnection()
        {
            // Only builds the connection; it never opens it. Example: DatabaseFile is
            // C:\data\app.mdf and ServerName is null, which gives DataSource .\SQLEXPRESS,
            // AttachDBFilename C:\data\app.mdf and InitialCatalog DatabaseName. The server-name
            // branch reads fewer settings: it does not apply UserInstance or
            // MultipleActiveResultSets.
            SqlConnectionStringBuilder ssb;

            if ( DatabaseFile != null )
            {
                ssb = new SqlConnectionStringBuilder();
                if (DatabaseFile.HasExtensionIn("mdf") )
                {
                    ssb.InitialCatalog = DatabaseName;

                    if ( ServerName != null )
                    {
                        ssb.DataSource = ServerName;
                    }
                    else
                    {
                        ssb.DataSource = SqlExpressName;
                    }

                    ssb.AttachDBFilename = DatabaseFile.ToFileSystemPath();
                    ssb.MultipleActiveResultSets = MultipleActiveResultSets;
                    if ( Pooling != null )
                    {
                        ssb.Pooling = (bool)Pooling;
                    }
                    if ( UserInstance != null )
                    {
                        ssb.UserInstance = (bool)UserInstance;
                    }
                    if ( ConnectTimeout != null )
                    {
                        ssb.ConnectTimeout = (int)ConnectTimeout;
                    }
                    if ( IntegratedSecurity != null )
                    {
                        ssb.IntegratedSecurity = (bool)IntegratedSecurity;
                    }
                    if ( !IntegratedSecurity.IsTrue() )
                    {
                        ssb.UserID = UserID;
                        ssb.Password = Password.ToString();
                    }
                }
                else
                {
                    // For any extension other than mdf, the file path becomes the whole data
                    // source. No credentials, pooling or timeout are applied.
                    ssb.DataSource = DatabaseFile.ToFileSystemPath();
                }

                return new SqlConnection(ssb.ToString());
            }
            else if ( ServerName != null )
            {
                ssb = new SqlConnectionStringBuilder();
                ssb.DataSource = ServerName;
                ssb.InitialCatalog = DatabaseName;
                if ( ConnectTimeout != null )
                {
                    ssb.ConnectTimeout = (int)ConnectTimeout;
                }
                if ( IntegratedSecurity != null )
                {
                    ssb.IntegratedSecurity = (bool)IntegratedSecurity;
                }
                if ( Pooling != null )
                {
                    ssb.Pooling = (bool)Pooling;
                }
                if ( !IntegratedSecurity.IsTrue() )
                {
                    ssb.UserID = UserID;
                    ssb.Password = Password.ToString();
                }
                return new SqlConnection(ssb.ToString());
            }
            else
            {
                // Thrown when neither DatabaseFile nor ServerName is set, for example after
                // Create(null) with no server assigned later.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Connect
        /// </summary>

        public virtual void Connect()
        {
            // Reuses an existing but closed Connection object and reopens it. A new one is created
            // only when Connection is null.
            if ( IsOpen )
            {
                return;
            }
            if ( Connection == null )
            {
                Connection = CreateConnection();
            }
            if ( !IsOpen )
            {
                Connection.Open();
            }
        }

        /// <summary>
        /// Disconnect
        /// </summary>

        public virtual void Disconnect()
        {
            if ( IsOpen )
            {
                Connection.Close();
            }
        }

        /// <summary>
        /// OpenConnection
        /// </summary>
        /// <returns></returns>

        public DbConnection OpenConnection()
        {
            // Unlike Connect, this replaces Connection with a freshly created object whenever the
            // current one is not open.
            if ( IsOpen )
            {
                return Connection;
            }
            Connection = CreateConnection();
            Connection.Open();
            return Connection;
        }

        /// <summary>
        /// TryConnect
        /// </summary>
        /// <returns></returns>

        public bool TryConnect()
        {
            // Any exception from creating or opening the connection becomes a false result, and
            // the exception is kept in ExecContext.LastException.
            try
            {
                Connect();
            }
            catch ( Exception x )
            {
                ExecContext.LastException = x;
                return false;
            }
            return true;
        }

        /// <summary>
        /// TryOpenConnection
        /// </summary>
        /// <returns></returns>

        public DbConnection TryOpenConnection()
        {
            // Returns null on failure, storing the exception the same way TryConnect does.
            try
            {
                return OpenConnection();
            }
            catch ( Exception x )
            {
                ExecContext.LastException = x;
                return null;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SqlDatabase()
        {
            // Pooling starts as false, so built connection strings turn pooling off unless a
            // caller sets it to true, or to null to keep the builder default.
            Pooling = false;
        }

        /// <summary>
        /// mdb is dereferenced without a check, so it must be non-null. The file path also becomes
        /// DatabaseName, which the .mdf branch uses as InitialCatalog.
        /// </summary>
        public SqlDatabase(string server, IUrl mdb) : this()
        {
            DatabaseFile = mdb;
            DatabaseName = mdb.ToFileSystemPath();
            ServerName = server;
        }

        /// <summary>
        /// A null mdb is accepted and leaves DatabaseName null. CreateConnection then needs
        /// ServerName set before use.
        /// </summary>
        public SqlDatabase(IUrl mdb) : this()
        {
            DatabaseFile = mdb;
            if ( mdb != null )
            {
                DatabaseName = mdb.ToFileSystemPath();
            }
        }

        public SqlDatabase(string server, string dbname) : this()
        {
            ServerName = server;
            DatabaseName = dbname;
        }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>

        public static SqlDatabase Create(IUrl url)
        {
            // Urls with extension sdf or bwud are handed to a type loaded by name, with the url as
            // its argument. Every other url, null included, gets this base class.
            if ( url != null && url.HasExtensionIn("sdf;bwud") )
            {
                return AssemblyHelpers.CreateObject<SqlDatabase>("BELRIDOR.LinqSqlLibrary.SqlServerCompactDatabase", url);
            }

            return new SqlDatabase(url);
        }

        /// <summary>
        /// Close
        /// </summary>

        public void Close()
        {
            // Closing is the same as disposing the object.
            Dispose();
        }

        /// <summary>
        /// Clear
        /// </summary>

        protected override void Clear()
        {
            // Errors from Close are swallowed. Connection is set to null only after Close
            // succeeds, so a failed close leaves the reference in place.
            base.Clear();
            if ( Connection != null )
            {
                try
                {
                    Connection.Close();
                    Connection = null;
                }
                catch( Exception )
                {

                }
            }
        }

        /// <summary>
        /// CreateCommand
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>

        public virtual DbCommand CreateCommand(string text)
        {
            // The cast requires Connection to be a SqlConnection; subclasses override this for
            // other connection types. Connection should be set through Connect or OpenConnection
            // first.
            return new SqlCommand(text, (SqlConnection)Connection);
        }

        /// <summary>
        /// Escapes a name for use inside square brackets.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>

        private static string EscapeBracketName(string name)
        {
            // Doubling ] keeps the name inside the brackets: a]b becomes a]]b, so it reads as
            // [a]]b]. A null name becomes empty.
            return (name ?? "").Replace("]", "]]");
        }

        /// <summary>
        /// DropTables
        /// </summary>
        /// <param name="names"></param>

        public void DropTables( params string [] names)
        {
            // For each name that names an existing dbo table, all rows are deleted and then the
            // table is dropped, each in its own command. Names with no matching table are skipped.
            foreach (string tableName in names) 
            {
                if (DoesTableExist(tableName))
                {
                    using ( var delCmd = CreateCommand("DELETE FROM [dbo].[{0}];".Fmt(EscapeBracketName(tableName))) )
                    {
                        delCmd.ExecuteNonQuery();
                    }
                    using ( var dropCmd = CreateCommand("DROP TABLE [dbo].[{0}];".Fmt(EscapeBracketName(tableName))) )
                    {
                        dropCmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// DoesTableExist
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>

        public bool DoesTableExist(string name)
        {
            // The query returns 1 only when OBJECT_ID resolves the bracketed dbo name to a user
            // table (type U). Any other scalar result counts as absent.
            using ( var cmd = CreateCommand("(SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID(@objectName) AND type in (N'U'));") )
            {
                var param = cmd.CreateParameter();
                param.ParameterName = "@objectName";
                // The name travels as a parameter value rather than being spliced into the SQL,
                // and it is bracket-escaped the same way DropTables escapes it.
                param.Value = "[dbo].[{0}]".Fmt(EscapeBracketName(name));
                cmd.Parameters.Add(param);
                return cmd.ExecuteScalarInt(0) == 1;
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>

        public override string ToString()
        {
            // Example: DatabaseName Sales, ServerName srv1 and an open connection give "SQLDB:
            // Sales on srv1 [Connected]".
            string s = "";
            if ( ServerName.IsNull() )
            {
                s = "SQLDB: {0}".Fmt(DatabaseName);
            }
            else
            {
                s = "SQLDB: {0} on {1}".Fmt(DatabaseName, ServerName);
            }
            if ( IsOpen )
            {
                s += " [Connected]";
            }
            else
            {
                s += " [Disconnected]";
            }
            return s;
        }
    }
}
