/*
 * Checks credentials against User_List, records a login-state code in MainWindowModel.isToV, reads
 * the current user's roles and, in the derived ChangePasswordModel, updates a password. Oracle and
 * Access use UID_USER and PASSWORD_USER columns where other databases use Uid and Password, so
 * each query branches on ConnectionHelper.ActiveConnection. User input is quote-escaped by the
 * shared protected SqlEscape.
 */
using System;
using System.Data;
using System.Linq;
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using MITANIA.FrontEnd.DataAccess;
using Microsoft.Win32;
using ObviRel;
using KeyGenerator;

namespace MITANIA.FrontEnd.Model
{
    #region LoginModel

    public class LoginModel
    {
        int dv = 0;

        #region Login

        /// <summary>
        /// Returns the first matching user's id as a short, or 0 when no row matches, so 0 means
        /// the credentials were rejected. The password is compared as stored text, and
        /// Convert.ToInt16 throws OverflowException for ids above 32767.
        /// </summary>
        public short Validity(string UserName, string Password)
        {
            DataTable dt;
            if (ConnectionHelper.ActiveConnection.Equals("Oracle") ||
                ConnectionHelper.ActiveConnection.Equals("Access"))
                dt = ConnectionHelper.ExecuteDataTable("select UID_USER from User_List where Uname='" + SqlEscape(UserName) +
                                                       "' and PASSWORD_USER='" + SqlEscape(Password) + "'");
            else
                dt = ConnectionHelper.ExecuteDataTable("select Uid from User_List where Uname='" + SqlEscape(UserName) +
                                                       "' and Password='" + SqlEscape(Password) + "'");
            return dt.Rows.Count > 0 ? Convert.ToInt16(dt.Rows[0][0]) : (short)0;
        }

        private void DOVACCUM()
        {
            dv = 1;
        }

        /// <summary>
        /// Sets isToV to "0" when logtable is empty, to "1" after DEntry.FinalLogProcess runs on a
        /// non-empty table, and to "3" if either step throws; every path replaces the initial "2".
        /// </summary>
        public static void UserExists()
        {
            MainWindowModel.isToV = "2";
            try
            {
                if (ConnectionHelper.ExecuteDataTable("select * from logtable").Rows.Count == 0)
                {
                    MainWindowModel.isToV = "0";
                }
                else
                {
                    DEntry.FinalLogProcess();
                    MainWindowModel.isToV = "1";

                }


            }
            catch (Exception ex)
            {
                MainWindowModel.isToV = "3";
            }

        }

        /// <summary>
        /// Reads the roles of Project.CurrentUId. The id is quoted for Oracle and for the default
        /// branch, and left unquoted for Access's UID column.
        /// </summary>
        public DataTable user_rolls()
        {
            if (ConnectionHelper.ActiveConnection == "Oracle")
                return ConnectionHelper.ExecuteDataTable("select * from User_roll where UID_USER='" + Project.CurrentUId.ToString() + "'");
            if (ConnectionHelper.ActiveConnection == "Access")
                return ConnectionHelper.ExecuteDataTable("select * from User_roll where UID=" + Project.CurrentUId.ToString());
            return ConnectionHelper.ExecuteDataTable("select * from User_roll where Uid='" + Project.CurrentUId.ToString() + "'");
        }

        /// <summary>
        /// Protected so that ChangePasswordModel can use it too.
        /// </summary>
        protected static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }

    public class ChangePasswordModel : LoginModel
    {
        #region ChangePassword

        /// <summary>
        /// Updates every User_List row with this Uname; this method does no old-password check.
        /// </summary>
        public void ChangePassword(string UserName, string Password)
        {
            if (ConnectionHelper.ActiveConnection.Equals("Oracle") ||
                ConnectionHelper.ActiveConnection.Equals("Access"))
                ConnectionHelper.ExecuteNonQuery("update User_List set PASSWORD_USER='" + SqlEscape(Password) + "' where Uname='" + SqlEscape(UserName) + "' ");
            else
                ConnectionHelper.ExecuteNonQuery("update User_List set Password='" + SqlEscape(Password) + "' where Uname='" + SqlEscape(UserName) + "' ");
        }
        #endregion
    }
    #endregion
}
