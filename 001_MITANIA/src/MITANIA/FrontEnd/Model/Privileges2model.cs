/*
 * Reads and edits User_Roll links between user ids and role ids, and looks up a user id by name in
 * User_List. Each method picks column names and quoting from ConnectionHelper.ActiveConnection:
 * under Oracle the user column is UID_USER with quoted values, otherwise it is Uid. The static
 * query and Uid fields are shared by all instances, so the last call or constructor to set them
 * wins. Exceptions are caught and dropped, and callers get an empty table, no change or 0.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using MITANIA.FrontEnd.DataAccess;
using System.Windows;
 
namespace MITANIA.FrontEnd.Model
{
    public class Privileges2model
    {
        public static string query = " ";
        public static int Uid = 0;

        public Privileges2model()
        {
        }

        /// <summary>
        /// Sets the shared static Uid, not a per-instance value.
        /// </summary>
        public Privileges2model(int uid)
        {
            Uid = uid;
          
        }
        /// <summary>
        /// The parameter hides the static Uid field, so the argument, not the stored value, goes
        /// into the query.
        /// </summary>
        public System.Data.DataTable GetRollid(int Uid)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                if (ConnectionHelper.ActiveConnection == "Oracle")
                    return ConnectionHelper.ExecuteDataTable("select Rid from User_Roll where UID_USER='" + Uid.ToString() + "'");
                dt = ConnectionHelper.ExecuteDataTable("select Rid from User_Roll where Uid=" + Uid.ToString());
            }
            catch (Exception)
            {
                
            }
            return dt;
        }

        public void insertvalues_chk(int ud,int rd)
        {
            try
            {
                if (ConnectionHelper.ActiveConnection == "Oracle")
                {
                    query = "select * from User_Roll where UID_USER='" + ud.ToString() + "' and Rid='" + rd.ToString() + "'";
                    // When the link already exists, query still holds the SELECT. The
                    // ExecuteNonQuery below then only re-runs that select, so user 5 with role 2
                    // is stored once however often this is called.
                    if (ConnectionHelper.ExecuteDataTable(query).Rows.Count <= 0)
                        query = "insert into User_Roll (Rid,UID_USER) values('" + rd.ToString() + "','" + ud.ToString() + "')";
                    ConnectionHelper.ExecuteNonQuery(query);
                }
                else
                {
                    // Same check-then-insert rule, using the Uid column and unquoted numbers.
                    query = "select * from User_Roll where Uid=" + ud.ToString() + " and Rid=" + rd.ToString();
                    if (ConnectionHelper.ExecuteDataTable(query).Rows.Count <= 0)
                        query = "insert into User_Roll (Rid,Uid) values(" + rd.ToString() + "," + ud.ToString() + ")";
                    ConnectionHelper.ExecuteNonQuery(query);
                }
             
            }
            catch (Exception)
            {
                
            }
        }

        public void deletevalues_unchk(int ud,int rd)
        {
            try
            {
                if (ConnectionHelper.ActiveConnection == "Oracle")
                {
                    query = "select * from User_Roll where UID_USER='" + ud.ToString() + "' and Rid='" + rd.ToString() + "'";
                    // Deletes only after confirming the row exists, so removing an absent link
                    // does nothing.
                    if (ConnectionHelper.ExecuteDataTable(query).Rows.Count > 0)
                    {
                        query = "delete from User_Roll where UID_USER='" + ud.ToString() + "' and Rid='" + rd.ToString() + "'";
                        ConnectionHelper.ExecuteNonQuery(query);
                    }
                }
                else
                {
                    query = "select * from User_Roll where Uid='" + ud.ToString() + "' and Rid='" + rd.ToString() + "'";
                    if (ConnectionHelper.ExecuteDataTable(query).Rows.Count > 0)
                    {
                        query = "delete from User_Roll where Uid='" + ud.ToString() + "' and Rid='" + rd.ToString() + "'";
                        ConnectionHelper.ExecuteNonQuery(query);
                    }
                }
            
                   
                    
            }
            catch (Exception)
            {
                
            }
        }

        public int getuid(string name)
        {
            try
            {

                // Oracle and Access first try the UID_USER column. If no row matches, control
                // falls through to the Uid query below. An error in either query yields 0.
                if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                {
                    System.Data.DataTable dt0 =  ConnectionHelper.ExecuteDataTable("select UID_USER from User_List where Uname='" + name.Replace("'", "''") + "'");
                    if (dt0.Rows.Count > 0)
                        return Convert.ToInt32(dt0.Rows[0]["UID_USER"]);  
                }
                System.Data.DataTable dt = ConnectionHelper.ExecuteDataTable("select Uid from User_List where Uname='" + name.Replace("'", "''") + "'");
                if (dt.Rows.Count > 0)
                    return Convert.ToInt32(dt.Rows[0]["Uid"]);  
            }
            catch (Exception)
            {     
            }
            // On no match or error this returns zero.
            return 0;
        }
    }
}
