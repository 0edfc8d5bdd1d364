/*
 * Loads the User_List table into a bindable view, renaming per-database column names to common
 * ones and hiding the admin row unless the current user is admin. Instances look up or delete one
 * user. The static uid written by the int constructor is shared by all instances, so getuids
 * queries the id from the last such constructor call.
 */
using System.ComponentModel;
using System.Data;
using System.Windows.Data;
using MITANIA.FrontEnd.DataAccess;
namespace MITANIA.FrontEnd.Model
{
    public class MainWindowModel
    {
        public static ICollectionView GetUserlist
        {
            get
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("select * from User_List");
                // The renames let bindings use Description, Password, Uid and Uname whatever the
                // database calls these columns.
                if (dt.Columns.Contains("DESCRIPTION_USER"))
                    dt.Columns["DESCRIPTION_USER"].ColumnName = "Description";
                if (dt.Columns.Contains("PASSWORD_USER"))
                    dt.Columns["PASSWORD_USER"].ColumnName = "Password";
                if (dt.Columns.Contains("UID_USER"))
                    dt.Columns["UID_USER"].ColumnName = "Uid";
                if (dt.Columns.Contains("UNAME"))
                    dt.Columns["UNAME"].ColumnName = "Uname";
                if (!(Project.CurrentUser.Equals("admin")))
                {
                    DataRow adminRow = null;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["uname"].ToString().Equals("admin"))
                            adminRow = dr;
                    }
                    // Only the last matching row is kept, and removal waits until after the loop
                    // because changing Rows during enumeration throws.
                    if (adminRow != null)
                    {
                        dt.Rows.Remove(adminRow);
                    }

                }
                return CollectionViewSource.GetDefaultView(dt);
            }
            set
            {

            }
        }

        public static string query = " ";
        public static string isToV = "1";
        public static int uid = 0;
        public MainWindowModel()
        {

        }
        public MainWindowModel(int ud)
        {
            uid = ud;
        }
        public DataTable getuids()
        {
            // For uid 5, Oracle gets UID_USER='5', Access gets UID_USER=5, and other connections
            // filter on Uid=5.
            if (ConnectionHelper.ActiveConnection == "Oracle")
                return ConnectionHelper.ExecuteDataTable("select * from User_List where UID_USER='" + uid.ToString() + "'");
            else if (ConnectionHelper.ActiveConnection == "Access")
                return ConnectionHelper.ExecuteDataTable("select * from User_List where UID_USER=" + uid.ToString() + "");
            else
                return ConnectionHelper.ExecuteDataTable("select * from User_List where Uid=" + uid.ToString() + "");
        }
        public void deleteuser(string uname)
        {
            // Doubling single quotes keeps a name like a'b inside the literal, and a null name
            // matches an empty Uname.
            ConnectionHelper.ExecuteNonQuery("delete from  User_List where Uname='" + (uname ?? "").Replace("'", "''") + "'");
        }
    }
}
