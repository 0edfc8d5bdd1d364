/*
 * Reads and writes rows of the User_List table using the name, id, description and password held
 * by the view model passed to the constructor. Every method branches on
 * ConnectionHelper.ActiveConnection because the id and column names differ by backend: UID_USER,
 * DESCRIPTION_USER and PASSWORD_USER under Oracle, a mix under Access, and Uid, Description and
 * Password otherwise. SQL is built by concatenation, with text values passed through SqlText, and
 * run through ConnectionHelper. Reads go through all, which turns any failure into null. The
 * constructor that takes the view model must be used before any method that reads edvm.
 */
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.ViewModel;
using System;
using System.Data;

namespace MITANIA.FrontEnd.Model
{
    public class EditUserModel
    {
        /// <summary>
        /// Source of every value the user queries use. It stays null after the parameterless
        /// constructor, and each method that reads it then fails; insertvalue catches that and
        /// returns 0.
        /// </summary>
        public EditUserViewModel edvm;
        public static string Username = "activated";
        /// <summary>
        /// Static, so it is shared by every instance and every call. The methods that build SQL
        /// into it overwrite it, so it holds only the most recent such statement.
        /// </summary>
        public static string query = " ";

        public EditUserModel()
        { }

        public EditUserModel(EditUserViewModel c)
        {
            edvm = c;
        }

        /// <summary>
        /// Turns a value into text fit for a single-quoted SQL literal by doubling each quote, e.g.
        /// it's becomes it''s. A null value gives an empty string, and the caller adds the outer
        /// quotes.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Returns the User_List rows whose Uname equals the view model's name; both branches send
        /// the same SQL. The result has no rows when the name is unused and is null if the query
        /// fails.
        /// </summary>
        public DataTable checkuname()
        {
            if (ConnectionHelper.ActiveConnection == "Oracle")
            {

                query = "select * from User_List where Uname='" + SqlText(edvm.uname) + "'";
                return all(query);
            }
            else
            {
                query = "select * from User_List where Uname='" + SqlText(edvm.uname) + "'";
                return all(query);
            }
        }
        /// <summary>
        /// Looks the user up by id and returns the first matching row's Uname. No match, or a
        /// failed query that makes all return null, makes the Rows[0] access throw.
        /// </summary>
        public string retrive_uname()
        {
            {
                if (ConnectionHelper.ActiveConnection == "Oracle")
                {

                    query = "select * from User_List where UID_USER='" + edvm.uid.ToString() + "'";
                    return all(query).Rows[0]["Uname"].ToString();
                }
                else
                {
                    query = "select * from User_List where Uid=" + edvm.uid.ToString();
                    // Replaces the Uid query above for Access, which matches an unquoted UID_USER;
                    // Oracle instead compares UID_USER to a quoted id.
                    if (ConnectionHelper.ActiveConnection == "Access") query = "select * from User_List where UID_USER=" + edvm.uid.ToString();
                    return all(query).Rows[0]["Uname"].ToString();
                }
            }

        }
        /// <summary>
        /// Inserts the view model's user, then reads the row back by Uname to get its id and
        /// returns it. Any failure, including a missing view model or no row found, is swallowed
        /// and gives 0. If several rows share the name, the first one returned supplies the id.
        /// </summary>
        public int insertvalue()
        {
            int uid = 0;

            try
            {

                if (ConnectionHelper.ActiveConnection == "Oracle")
                {

                    query = "insert into User_List (DESCRIPTION_USER,PASSWORD_USER, Uname)  values ('" + SqlText(edvm.description) + "','" + SqlText(edvm.password) + "','" + SqlText(edvm.uname) + "')";
                    ConnectionHelper.ExecuteNonQuery(query);
                }
                else if (ConnectionHelper.ActiveConnection == "Access")
                {
                    query = "insert into User_List (Description, PASSWORD_USER, Uname)  values ('" + SqlText(edvm.description) + "','" + SqlText(edvm.password) + "','" + SqlText(edvm.uname) + "')";
                    ConnectionHelper.ExecuteNonQuery(query);
                }
                else
                {

                    query = "insert into User_List (Description,Password, Uname)  values ('" + SqlText(edvm.description) + "','" + SqlText(edvm.password) + "','" + SqlText(edvm.uname) + "')";
                    ConnectionHelper.ExecuteNonQuery(query);
                }
                // The insert leaves the id to the database, so the new row is found again by its
                // user name.
                query = "select * from User_List where Uname='" + SqlText(edvm.uname) + "'";

                DataRow dr = all(query).Rows[0];

                if (ConnectionHelper.ActiveConnection == "Oracle")
                    uid = Convert.ToInt32(dr["UID_USER"]);
                if (ConnectionHelper.ActiveConnection == "Access")
                {
                    uid = Convert.ToInt32(dr["UID_USER"]);
                }
                else
                {
                    uid = Convert.ToInt32(dr["Uid"]);
                }
            }
            catch (Exception)
            {

            }
            return uid;
        }
        /// <summary>
        /// Writes the view model's description, password and name over the row with its id. Oracle
        /// and Access match UID_USER as a number, while other backends match Uid as quoted text. An
        /// id with no row changes nothing.
        /// </summary>
        public void updatevalue()
        {

            if (ConnectionHelper.ActiveConnection == "Oracle")
            {
                query = "update User_List set DESCRIPTION_USER='" + SqlText(edvm.description) + "',PASSWORD_USER='" + SqlText(edvm.password) + "', Uname='" + SqlText(edvm.uname) + "' where UID_USER=" + edvm.uid.ToString();
                ConnectionHelper.ExecuteNonQuery(query);
            }
            else if (ConnectionHelper.ActiveConnection == "Access")
            {
                query = "update User_List set DESCRIPTION='" + SqlText(edvm.description) + "',PASSWORD_USER='" + SqlText(edvm.password) + "', Uname='" + SqlText(edvm.uname) + "' where UID_USER=" + edvm.uid.ToString();
                ConnectionHelper.ExecuteNonQuery(query);
            }
            else
            {

                query = "update User_List set Description='" + SqlText(edvm.description) + "',Password='" + SqlText(edvm.password) + "', Uname='" + SqlText(edvm.uname) + "'where Uid='" + edvm.uid.ToString() + "' ";
                ConnectionHelper.ExecuteNonQuery(query);
            }
        }
        /// <summary>
        /// Deletes the row with the view model's id, using UID_USER for Oracle and Access and a
        /// quoted Uid otherwise. Errors from ExecuteNonQuery are not caught here.
        /// </summary>
        public void deletevalue()
        {

            if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                ConnectionHelper.ExecuteNonQuery("delete from  User_List where UID_USER=" + edvm.uid.ToString());
            else
                ConnectionHelper.ExecuteNonQuery("delete from  User_List where Uid='" + edvm.uid.ToString() + "' ");



        }

        //Advanced password settings

        public DataTable advancedpasswordsetting()
        {
            // Returns every PasswordSettings row, or null when the query throws.
            DataTable pwdsett = null;
            try
            {
                pwdsett = ConnectionHelper.ExecuteDataTable("select * from PasswordSettings");
            }
            catch (Exception)
            {

            }
            return pwdsett;

        }
        /// <summary>
        /// Runs any SELECT through ConnectionHelper and returns its table. A failure is swallowed
        /// and gives null, so callers must expect null as well as an empty table.
        /// </summary>
        public DataTable all(string qry)
        {
            DataTable dt = null;
            try
            {
                dt = ConnectionHelper.ExecuteDataTable(qry);
            }
            catch (Exception)
            {

            }
            return dt;
        }
    }
}
