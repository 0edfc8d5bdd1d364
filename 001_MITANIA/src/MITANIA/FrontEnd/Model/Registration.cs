/*
 * Stores the client's registration details in the LocalUser table with SQLite commands bound to
 * ConnectionHelper.sqlCon() and run by ConnectionHelper.ExecuteNonQuery. SaveClientDetails inserts
 * a new row. UpdateClientDetails changes only the row with AutoId 1, while CreateProductKey and
 * UpdateFldValues update every LocalUser row. No method catches exceptions, so database errors
 * reach the caller.
 */
using System;
using System.Text;
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.FrontEnd.Model
{
    public class Registration
    {
        public static void SaveClientDetails(string name, string companyname, string state, string country, string address, string productkey)
        {
            // Every value has its single quotes doubled so it stays inside its SQL literal: it's
            // is written as it''s.
            var sqlCommand = new System.Data.SQLite.SQLiteCommand("INSERT INTO LocalUser(Name, CompanyName, StateName, CountryName, Address, productKey)" +
                "VALUES('" + name.Replace("'", "''") + "','" + companyname.Replace("'", "''") + "','" + state.Replace("'", "''") + "','" + country.Replace("'", "''") + "','" + address.Replace("'", "''") + "','" + productkey.Replace("'", "''") + "')", ConnectionHelper.sqlCon());
            sqlCommand.CommandType = System.Data.CommandType.Text;

            ConnectionHelper.ExecuteNonQuery(sqlCommand);
        }

        public static void UpdateClientDetails(string name, string companyname, string state, string country, string address, string productkey)
        {
            // Only the descriptive columns change here; the stored productKey is left as it is.
            var sqlCommand = new System.Data.SQLite.SQLiteCommand("UPDATE LocalUser SET Name = '" + name.Replace("'", "''") + "', CompanyName='" + companyname.Replace("'", "''") + "', StateName='" + state.Replace("'", "''") + "', CountryName='" + country.Replace("'", "''") + "', Address='" + address.Replace("'", "''") + "' WHERE AutoId = 1", ConnectionHelper.sqlCon());
            sqlCommand.CommandType = System.Data.CommandType.Text;

            ConnectionHelper.ExecuteNonQuery(sqlCommand);
        }

        public static void CreateProductKey(string productkey)
        {
            // There is no WHERE clause, so every LocalUser row receives the key.
            var sqlCommand = new System.Data.SQLite.SQLiteCommand("UPDATE LocalUser SET productKey='" + productkey.Replace("'", "''") + "'", ConnectionHelper.sqlCon());
            sqlCommand.CommandType = System.Data.CommandType.Text;

            ConnectionHelper.ExecuteNonQuery(sqlCommand);

        }

        /// <summary>
        /// Field ids for UpdateFldValues. name is 1 and the following members count up, so
        /// productkey is 6, CDKey 7 and RegKey 8. phone restarts at 10 and email is 11, leaving 9
        /// unassigned.
        /// </summary>
        enum ClientDetails
        {
            name = 1,
            CompanyName,
            StateName,
            CountryName,
            Address,
            productkey,
            CDKey,
            RegKey,
            phone = 10,
            email
        }

        public static void UpdateFldValues(string value, int fldid)
        {
            var sb = new System.Text.StringBuilder();
            // fldid picks the column: 8 updates RegistrationKey and 11 updates email, on every
            // row. An id with no case, such as 9 or 0, leaves the builder empty, and that empty
            // text is still sent to ExecuteNonQuery.
            switch (fldid)
            {
                case (int)ClientDetails.name:
                    sb.Append("UPDATE LocalUser SET Name = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.CompanyName:
                    sb.Append("UPDATE LocalUser SET CompanyName = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.StateName:
                    sb.Append("UPDATE LocalUser SET StateName = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.CountryName:
                    sb.Append("UPDATE LocalUser SET CountryName = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.Address:
                    sb.Append("UPDATE LocalUser SET Address = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.productkey:
                    sb.Append("UPDATE LocalUser SET productkey = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.CDKey:
                    sb.Append("UPDATE LocalUser SET CDKey = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.RegKey:
                    sb.Append("UPDATE LocalUser SET RegistrationKey = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.phone:
                    sb.Append("UPDATE LocalUser SET phone = '" + value.Replace("'", "''") + "'");
                    break;
                case (int)ClientDetails.email:
                    sb.Append("UPDATE LocalUser SET email = '" + value.Replace("'", "''") + "'");
                    break;
            }
            var sqlCommand = new System.Data.SQLite.SQLiteCommand(sb.ToString(), ConnectionHelper.sqlCon());
            sqlCommand.CommandType = System.Data.CommandType.Text;

            ConnectionHelper.ExecuteNonQuery(sqlCommand);
        }
    }
}
