using System.Data.SqlClient;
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
   
       
    }
}
