using System.Data.SqlClient;
using MITANIA.FrontEnd.DataAccess;
namespace MITANIA.FrontEnd.Model
{
    /// <summary>
    /// Static fields hold one server setting for the whole application.
    /// </summary>
    public class SetDatabaseModel
    {
        public static string Server = "";
        public static string Database = "";
        public static string UserName = "";
        public static string Password = "";

        /// <summary>
        /// Returns an unopened connection; the caller opens and disposes it.
        /// </summary>
        public SqlConnection sCon()
        {
            SqlConnection sqlCon = new SqlConnection();
            sqlCon.ConnectionString = @"Data Source=" + Server + ";Initial Catalog=" + Database+";User Id=" + UserName + ";Password="+ Password + ";";
            return sqlCon;
        }

        /// <summary>
        /// Test-opens the server; only when that works is it kept as the program's database for
        /// the next start.
        /// </summary>
        public void Save()
        {
            // Read before Open, which drops the password from ConnectionString.
            string connectionString = sCon().ConnectionString;
            using (SqlConnection sqlCon = new SqlConnection(connectionString))
                sqlCon.Open();
            ConnectionHelper.SaveSetting("SqlServerConnection", connectionString);
            ConnectionHelper.SaveSetting("ActiveConnection", "Sql Server");
        }
   
       
    }
}
