/*
 * Routes queries either to one shared SQLite connection or to a fresh SQL Server, Oracle or Access
 * connection per call, chosen by ActiveConnection. The Execute methods switch on that value, and
 * the string properties at the end give matching SQL fragments, so callers can build column
 * definitions and identity lookups for the same engine. The SQLite file is created from the Db
 * scripts the first time sqlCon finds it missing. Its open connection is then reused until it is
 * disposed or DatabasePath changes.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.IO;

namespace MITANIA.FrontEnd.DataAccess
{
    /// <summary>
    /// The program's data layer. ActiveConnection ("Default", "Sql Server", "Oracle" or "Access") and the
    /// connection strings come from the program's config file; "Default" is a SQLite file beside the exe,
    /// made from Db/schema.sql and Db/seed*.sql on first use.
    /// </summary>
    public static class ConnectionHelper
    {
        /// <summary>
        /// Both are read when the class is first used. DatabasePath is compared on each sqlCon
        /// call, so assigning a new path makes the next call open that file.
        /// </summary>
        public static string ActiveConnection = Setting("ActiveConnection", "Default");
        public static string DatabasePath = Setting("DefaultDatabase", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MITANIA.db"));

        /// <summary>
        /// Kept open across calls, so state tied to one SQLite session, such as ATTACHed files and
        /// last_insert_rowid, carries from one statement to the next.
        /// </summary>
        private static SQLiteConnection shared;

        public static string Setting(string name, string fallback)
        {
            string value = ConfigurationManager.AppSettings[name];
            // An empty value counts as missing, so a blank entry in the config file still gives
            // the fallback.
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>Keeps a setting in the program's config file, where Setting reads it at the next start.</summary>
        public static void SaveSetting(string name, string value)
        {
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
            // Remove before Add, so the key ends up holding this value alone rather than having it
            // appended to an old one.
            config.AppSettings.Settings.Remove(name);
            config.AppSettings.Settings.Add(name, value);
            config.Save(ConfigurationSaveMode.Modified);
            // RefreshSection drops the cached appSettings so the next Setting call reads the saved
            // file; the static fields above keep the values they got at start.
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static string SqlServerConnectionString { get { return Setting("SqlServerConnection", ""); } }
        public static string OracleConnectionString { get { return Setting("OracleConnection", ""); } }
        public static string AccessConnectionString { get { return Setting("AccessConnection", ""); } }

        /// <summary>The one shared SQLite connection: ATTACHed files stay on it; it is reopened when a caller disposed it.</summary>
        public static SQLiteConnection sqlCon()
        {
            bool reuse;
            // If reading State or FileName throws ObjectDisposedException, the connection counts
            // as not reusable. FileName is compared with the full path, so a changed DatabasePath
            // opens the new file.
            try { reuse = shared != null && shared.State == ConnectionState.Open && shared.FileName == Path.GetFullPath(DatabasePath); }
            catch (ObjectDisposedException) { reuse = false; }
            if (!reuse)
            {
                // Checked before Open, because opening creates an empty file; this is how a first
                // run is told apart and sent to CreateDatabase.
                bool isNew = !File.Exists(DatabasePath);
                shared = new SQLiteConnection("Data Source=" + DatabasePath);
                shared.Open();
                if (isNew)
                    CreateDatabase(shared);
            }
            return shared;
        }

        private static void CreateDatabase(SQLiteConnection con)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Db");
            string[] seeds = Directory.GetFiles(dir, "seed*.sql");
            // An ordinal sort runs seeds by file name: seed1.sql, then seed10.sql, then seed2.sql.
            // Names of equal width, such as seed01 and seed02, keep numeric order.
            Array.Sort(seeds, StringComparer.Ordinal);
            using (var cmd = con.CreateCommand())
            {
                // Each script's whole text runs as one command, schema first. An exception from
                // any script passes on to the caller of sqlCon.
                cmd.CommandText = File.ReadAllText(Path.Combine(dir, "schema.sql"));
                cmd.ExecuteNonQuery();
                foreach (string seed in seeds)
                {
                    cmd.CommandText = File.ReadAllText(seed);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static SqlConnection sqlServerCon()
        {
            // Each call opens a new connection that the caller owns and disposes, as the using
            // blocks below do.
            var con = new SqlConnection(SqlServerConnectionString);
            con.Open();
            return con;
        }

        public static OracleConnection OracleCon()
        {
            var con = new OracleConnection(OracleConnectionString);
            con.Open();
            return con;
        }

        public static OleDbConnection AccessCon()
        {
            var con = new OleDbConnection(AccessConnectionString);
            con.Open();
            return con;
        }

        public static SQLiteCommand NewSqlLiteCommand(string sql)
        {
            // The command runs on the shared connection, so disposing the command leaves the
            // connection open.
            return new SQLiteCommand(sql, sqlCon());
        }

        /// <summary>Runs the statements and gives one table per result set.</summary>
        public static DataSet ExecuteDataSet(string sql)
        {
            return ExecuteDataSet(new DataSet(), sql);
        }

        public static DataSet ExecuteDataSet(SQLiteCommand cmd)
        {
            var ds = new DataSet();
            // A command built without an open connection is moved to the shared one before Fill.
            if (cmd.Connection == null || cmd.Connection.State != ConnectionState.Open)
                cmd.Connection = sqlCon();
            using (var adapter = new SQLiteDataAdapter(cmd))
                adapter.Fill(ds);
            return ds;
        }

        /// <summary>Appends the result sets of sql to ds.</summary>
        public static DataSet ExecuteDataSet(DataSet ds, string sql)
        {
            switch (ActiveConnection)
            {
                case "Sql Server":
                    using (var con = sqlServerCon())
                        Fill(new SqlDataAdapter(sql, con), ds);
                    break;
                case "Oracle":
                    using (var con = OracleCon())
                        Fill(new OracleDataAdapter(sql, con), ds);
                    break;
                case "Access":
                    using (var con = AccessCon())
                        Fill(new OleDbDataAdapter(sql, con), ds);
                    break;
                default:
                    // No using block here, since this is the shared connection and it has to stay
                    // open.
                    Fill(new SQLiteDataAdapter(sql, sqlCon()), ds);
                    break;
            }
            return ds;
        }

        private static void Fill(DbDataAdapter adapter, DataSet ds)
        {
            using (adapter)
            {
                // Each result set becomes a new table, after those the DataSet holds already.
                var added = new DataSet();
                adapter.Fill(added);
                // Tables move one at a time out of a scratch DataSet, because a DataTable can
                // belong to only one DataSet. If ds already holds two tables, the next one is
                // named Table2; an empty ds gets Table.
                while (added.Tables.Count > 0)
                {
                    DataTable table = added.Tables[0];
                    added.Tables.Remove(table);
                    table.TableName = "Table" + (ds.Tables.Count == 0 ? "" : ds.Tables.Count.ToString());
                    ds.Tables.Add(table);
                }
            }
        }

        /// <summary>Runs the statements and gives the last result set (e.g. "insert ...; " + GetLastInsertRowID),
        /// unnamed and free of any DataSet, so a caller can add several to its own.</summary>
        public static DataTable ExecuteDataTable(string sql)
        {
            DataSet ds = ExecuteDataSet(sql);
            // No result set, as with statements that return no rows, gives an empty table instead
            // of an index error.
            if (ds.Tables.Count == 0)
                return new DataTable();
            DataTable dt = ds.Tables[ds.Tables.Count - 1];
            ds.Tables.Remove(dt);
            // Blanking the name lets a receiving DataSet assign its own default name, so adding
            // several such tables does not clash on "Table".
            dt.TableName = "";
            return dt;
        }

        /// <summary>As ExecuteDataTable(sql); with throwOnError false, a failing query gives an empty table.</summary>
        public static DataTable ExecuteDataTable(string sql, bool throwOnError)
        {
            try
            {
                return ExecuteDataTable(sql);
            }
            catch (Exception)
            {
                if (throwOnError)
                    throw;
                return new DataTable();
            }
        }

        /// <summary>True when the statements ran, whether or not a row changed; false when one failed.</summary>
        public static bool ExecuteNonQuery(string sql)
        {
            try
            {
                // Each engine branch opens and disposes its own connection, except SQLite, where
                // only the command is disposed.
                switch (ActiveConnection)
                {
                    case "Sql Server":
                        using (var con = sqlServerCon())
                            new SqlCommand(sql, con).ExecuteNonQuery();
                        break;
                    case "Oracle":
                        using (var con = OracleCon())
                            new OracleCommand(sql, con).ExecuteNonQuery();
                        break;
                    case "Access":
                        using (var con = AccessCon())
                            new OleDbCommand(sql, con).ExecuteNonQuery();
                        break;
                    default:
                        using (var cmd = new SQLiteCommand(sql, sqlCon()))
                            cmd.ExecuteNonQuery();
                        break;
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, whether from connecting or from the SQL, becomes false, and the
                // exception itself is dropped.
                return false;
            }
        }

        /// <summary>Runs the command on its own connection, so that what was ATTACHed there stays.</summary>
        public static int ExecuteNonQuery(SQLiteCommand cmd)
        {
            // Only a missing or closed connection is replaced, so a command made on a connection
            // with ATTACHed files runs there. Unlike ExecuteNonQuery(string), errors propagate and
            // the changed-row count is returned.
            if (cmd.Connection == null || cmd.Connection.State != ConnectionState.Open)
                cmd.Connection = sqlCon();
            return cmd.ExecuteNonQuery();
        }

        public static string GetLastInsertRowID
        {
            get
            {
                // Each fragment starts with a space so it can be appended right after a statement,
                // as in ExecuteDataTable("insert ...;" + GetLastInsertRowID).
                switch (ActiveConnection)
                {
                    case "Sql Server": return " select SCOPE_IDENTITY()";
                    case "Access": return " select @@IDENTITY";
                    case "Oracle": return " select MAX(ROWID) from dual";
                    default: return " select last_insert_rowid()";
                }
            }
        }

        /// <summary>The RecId column of a Card_ table.</summary>
        public static string RecId
        {
            get
            {
                switch (ActiveConnection)
                {
                    // Written into CREATE TABLE text, so each string is a full column definition
                    // for its engine.
                    case "Sql Server": return "RecId int IDENTITY(1,1) PRIMARY KEY";
                    case "Access": return "RecId COUNTER PRIMARY KEY";
                    case "Oracle": return "RecId NUMBER GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY";
                    default: return "RecId INTEGER PRIMARY KEY AUTOINCREMENT";
                }
            }
        }

        public static string DataTypeString
        {
            get
            {
                switch (ActiveConnection)
                {
                    // DataTypeString is for long text and DataTypeStringShort caps at 255 where
                    // the engine takes a size. DataTypeStringImage is also a text type, so images
                    // are stored as strings. On SQLite all three are TEXT.
                    case "Sql Server": return " nvarchar(max)";
                    case "Access": return " MEMO";
                    case "Oracle": return " NVARCHAR2(2000)";
                    default: return " TEXT";
                }
            }
        }

        public static string DataTypeStringShort
        {
            get
            {
                switch (ActiveConnection)
                {
                    case "Sql Server": return " nvarchar(255)";
                    case "Access": return " TEXT(255)";
                    case "Oracle": return " NVARCHAR2(255)";
                    default: return " TEXT";
                }
            }
        }

        public static string DataTypeStringImage
        {
            get
            {
                switch (ActiveConnection)
                {
                    case "Sql Server": return " nvarchar(max)";
                    case "Access": return " MEMO";
                    case "Oracle": return " CLOB";
                    default: return " TEXT";
                }
            }
        }

        /// <summary>The column that names a column in the schema query (PRAGMA table_info or INFORMATION_SCHEMA).</summary>
        public static string ColumnFieldName
        {
            get { return ActiveConnection == "Default" ? "name" : "COLUMN_NAME"; }
        }
    }
}
