/*
 * Sets the shared Read and Write flags for one form. In debug mode both are granted. Otherwise the
 * form is added to ObjectForPrivilege if it is not listed, admins get both flags, and other users
 * get the Read and Write columns of their UserSecurity row for that form, or neither if no row
 * exists.
 */
using System.Data;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace ObviRel
{
    public static class ModUserPrivileges
    {
        /// <summary>
        /// These flags are shared by all forms and overwritten on each call, so they reflect only
        /// the most recently checked form.
        /// </summary>
        public static bool Read = false;
        public static bool Write = false;

        public static void SetPrivilegeForForms(Form Frm)
        {
            if (GlobalVariablesFunctions.IsDebug == 1)
            {
                Read = true;
                Write = true;
            }
            else
            {
                // Adds the form's name and caption the first time it is checked, so the table
                // lists each form that has gone through this method.
                if (Operators.ConditionalCompareObjectLessEqual(GlobalVariablesFunctions.ExecuteScalarFunction("Select Count(*) as Count From ObjectForPrivilege Where FormName='" + SqlText(Frm.Name) + "'", null), 0, false))
                {
                    GlobalVariablesFunctions.ExecuteNonQueryFunction("Insert Into ObjectForPrivilege(FormName,Caption) Values('" + SqlText(Frm.Name) + "','" + SqlText(Frm.Text) + "')", null);
                }

                if (GlobalVariablesFunctions.GblUserLevel == "Admin" || GlobalVariablesFunctions.IsDebug == 1)
                {
                    Read = true;
                    Write = true;
                }
                else
                {
                    DataTable Tempdt;

                    Tempdt = GlobalVariablesFunctions.ReturnDataTable("Select * From UserSecurity Where FormName='" + SqlText(Frm.Name) + "' and userid='" + SqlText(GlobalVariablesFunctions.GblUser) + "'", null);

                    if (Tempdt.Rows.Count > 0)
                    {
                        // If several rows match, only the first is used.
                        Read = Conversions.ToBoolean(Tempdt.Rows[0]["Read"]);
                        Write = Conversions.ToBoolean(Tempdt.Rows[0]["Write"]);
                    }
                    else
                    {
                        Read = false;
                        Write = false;
                    }
                }
            }
        }

        /// <summary>
        /// Doubles single quotes so names containing an apostrophe stay inside the SQL string
        /// literal; null passes through as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
