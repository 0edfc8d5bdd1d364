/*
 * Reads user records from User_List and a value from the registry. load_users renames Oracle's
 * upper-case columns to the names used elsewhere. user looks up one name by id, choosing the id
 * column and its quoting per database. Queries go through all, a thin wrapper over
 * ConnectionHelper.ExecuteDataTable.
 */
using System;
using System.Data;
using System.Linq;
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using MITANIA.FrontEnd.DataAccess;
using static MITANIA.Card.FrontEnd.GlobalServices;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Win32;
using MITANIA.FrontEnd.Model;
using ObviRel;
using System.Data.Linq;
using KeyGenerator;
using System.Management;
using System.Windows.Threading;

namespace MITANIA.FrontEnd.Model
{
    #region Previlege1Model
    public class Privilege1Model
    {

        /// <summary>
        /// Static and shared; only load_users writes it.
        /// </summary>
        public static new string query = " ";
        #region users

        public static DataTable load_users()
        {
            query = "select * from User_List";
            DataTable dt = all(query);
            // Oracle returns these columns in upper case; other databases return User_List with
            // its stored names unchanged.
            if (ConnectionHelper.ActiveConnection == "Oracle")
            {
                if (dt.Columns.Contains("DESCRIPTION_USER"))
                    dt.Columns["DESCRIPTION_USER"].ColumnName = "Description";
                if (dt.Columns.Contains("PASSWORD_USER"))
                    dt.Columns["PASSWORD_USER"].ColumnName = "Password";
                if (dt.Columns.Contains("UID_USER"))
                    dt.Columns["UID_USER"].ColumnName = "Uid";
                if (dt.Columns.Contains("UNAME"))
                    dt.Columns["UNAME"].ColumnName = "Uname";
            }
            return dt;
        }

        internal static string SelectLanguageModel()
        {
            string language = "";
            // Returns "" when the key under HKEY_CURRENT_USER is missing. If the key exists
            // without the named value, GetValue returns null and ToString throws.
            if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Properties.RegKey) != null)
                language = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Properties.RegKey).GetValue(Properties.ActivationKeyName).ToString();
            return language;
        }


        public static DataTable all(string qry)
        {

            DataTable dt = ConnectionHelper.ExecuteDataTable(qry);
            return dt;

        }

        /// <summary>
        /// Returns "" for an unknown id. In the Oracle branch "Uname" still finds the upper-case
        /// UNAME column, because DataTable column lookup falls back to a case-insensitive match.
        /// </summary>
        public static string user(int uid)
        {
            DataTable dt;
            if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
            {
                DataTable dt1 = all("select * from User_List where UID_USER=" + uid);
                return dt1.Rows.Count > 0 ? dt1.Rows[0]["Uname"].ToString() : "";
            }
            else
            {
                dt = all("select * from User_List where Uid='" + uid + "'");
                return dt.Rows.Count > 0 ? dt.Rows[0]["Uname"].ToString() : "";
            }

        }

        #endregion

    }
    #endregion
}
