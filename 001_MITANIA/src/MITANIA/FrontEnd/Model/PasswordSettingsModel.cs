/*
 * Stores and reads the PasswordSettings table as a single row: savepassword updates it when any
 * row exists and otherwise inserts one, and getpasswords returns it or null.
 */
using System;
using System.Data;
using System.Linq;
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.FrontEnd.Model
{
    #region Password Model
    public class PasswordSettingsModel
    {
        /// <summary>
        /// Static, so it is shared by all callers; it holds the last SQL text savepassword built.
        /// </summary>
        public static new string query = " ";
        public static void savepassword(string alphanumeric, int days, int length)
        {
            try
            {
                // Today's date, formatted by ToShortDateString, so the stored text depends on the
                // machine's culture settings.
                DateTime mytime = DateTime.Now;
                mytime = mytime.Date;
                string time = mytime.ToShortDateString();
                query = "select * from PasswordSettings";
                DataTable dt = ConnectionHelper.ExecuteDataTable(query);
                if (dt.Rows.Count > 0)
                {
                    // The update has no WHERE clause, so it rewrites every row in the table.
                    query = "update  PasswordSettings set  isAlpha_Numeric='" + SqlEscape(alphanumeric) + "' , PwdExpIntervel='" +
                            days + "' , PwdLength='" + length + "' ,Date ='" + time + "'";
                }
                else
                {
                    query = "insert into PasswordSettings (isAlpha_Numeric,PwdExpIntervel,PwdLength,Date) values "
                            + "('" + SqlEscape(alphanumeric) + "','" + days + "','" + length + "','" + time + "')";
                }
                // ExecuteNonQuery reports failure as false, which becomes an exception here; the
                // catch rethrows it, so callers must handle it.
                if (!ConnectionHelper.ExecuteNonQuery(query))
                    throw new Exception("The password settings could not be saved.");
            }
            catch (Exception)
            {
                throw;
            }
        }

        //to get values from passwordsettings
        public static DataTable getpasswords()
        {
            // Returns null both for an empty table and for any query error, so callers cannot tell
            // the two apart.
            try
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("select * from PasswordSettings");
                return dt.Rows.Count > 0 ? dt : null;
            }
            catch (Exception)
            { }
            return null;
        }

        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
    #endregion
}
