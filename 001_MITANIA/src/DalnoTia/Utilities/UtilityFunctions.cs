using System.Data;
using System.Data.SQLite;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;

namespace DalnoTia.Utilities
{
    /// <summary>
    /// Licence members: the registered state, the print counter of an unregistered copy and the
    /// client values kept in the SQLite LocalUser table (row AutoId 1), as Model.Registration keeps them.
    /// </summary>
    public static partial class UtilityFunctions
    {
        /// <summary>
        /// LocalUser columns by field id (ClientDetails: 1 name ... 9 ProductKeyValid, 10 phone, 11 email).
        /// </summary>
        private static readonly string[] ClientColumns = { "", "Name", "CompanyName", "StateName", "CountryName", "Address", "productKey", "CDKey", "RegistrationKey", "ProductKeyValid", "phone", "email" };

        public static bool CheckRegisteredOrNot()
        {
            return RegisterFunctions.SelectVersions() != "Not Registered";
        }

        /// <summary>
        /// "a-b-N", N being the cards printed; a new counter starts from RandomFunction.RandomString.
        /// </summary>
        public static string GetPrintCount()
        {
            string value = GetClientValue("PrintCount");
            if (value == "")
            {
                value = RandomFunction.RandomString();
                UpdatePrintCount(value);
            }
            return value;
        }

        public static void UpdatePrintCount(string value)
        {
            UpdateClientValue("PrintCount", value);
        }

        public static string GetClientValues(int fldid)
        {
            return GetClientValue(ClientColumns[fldid]);
        }

        public static void UpdateClientValues(int fldid, string value)
        {
            UpdateClientValue(ClientColumns[fldid], value);
        }

        /// <summary>
        /// Keeps the registration key that the licence server accepted.
        /// </summary>
        public static void Registered(string regKey)
        {
            UpdateClientValues(8, regKey);
        }

        public static void WriteRegistry(string name, string value)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(MITANIA.FrontEnd.Model.Properties.RegKey))
                key.SetValue(name, value);
        }

        private static string GetClientValue(string column)
        {
            DataTable dt = ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT " + column + " FROM LocalUser WHERE AutoId = 1")).Tables[0];
            return dt.Rows.Count == 0 ? "" : dt.Rows[0][0].ToString();
        }

        private static void UpdateClientValue(string column, string value)
        {
            SQLiteCommand cmd = ConnectionHelper.NewSqlLiteCommand("INSERT OR IGNORE INTO LocalUser(AutoId) VALUES(1); UPDATE LocalUser SET " + column + " = @value WHERE AutoId = 1");
            cmd.Parameters.AddWithValue("@value", value);
            ConnectionHelper.ExecuteNonQuery(cmd);
        }
    }
}
