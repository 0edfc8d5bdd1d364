/*
 * Keeps the photo and signature folder settings in the single-row SystemPathSettings table, and
 * applies a rename of one property name in Fieldtype_Details.
 */
using System;
using System.Data;
using System.Linq;
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.FrontEnd.Model
{
    #region SystemPathModel
    public class SystemPathModel
    {

        public static new string query = " ";
        /// <summary>
        /// Updates all rows when any exist and otherwise inserts one. A null path is written as
        /// empty text, since SqlEscape returns null and concatenation turns it into ''.
        /// </summary>
        public static void savesystemPath(string photo, string signature)
        {
            DataTable dt = ConnectionHelper.ExecuteDataTable("select * from SystemPathSettings");
            if (dt.Rows.Count > 0)
            {
                query = "update  SystemPathSettings set  Photo='" + SqlEscape(photo) + "' , Signature='" + SqlEscape(signature) + "' ";
                ConnectionHelper.ExecuteNonQuery(query);

            }
            else
            {
                query = "insert into SystemPathSettings (Photo,Signature) values "
                    + "('" + SqlEscape(photo) + "','" + SqlEscape(signature) + "')";
                ConnectionHelper.ExecuteNonQuery(query);


            }
        }
        // retrive the value of ststem path;

        public static DataTable retrivepath()
        {
            // Returns an empty table when no path has been saved yet.
            DataTable dt = ConnectionHelper.ExecuteDataTable("select * from SystemPathSettings");
            return dt;

        }
        /// <summary>
        /// Renames the old property name to 'BORDER THICKNESS'; a second run matches no rows, so
        /// repeating it changes nothing.
        /// </summary>
        public static void MakeDBChanges()
        {
            ConnectionHelper.ExecuteNonQuery("UPDATE Fieldtype_Details SET PropertyName='BORDER THICKNESS' WHERE PropertyName='BORDER WIDTH (L,T,R,B)'");
        }

        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
    #endregion
}
