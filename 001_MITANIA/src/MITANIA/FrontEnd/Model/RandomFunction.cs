/*
 * Static helpers: a key lookup by history id, a random string of three number groups, and the
 * machine name.
 */
using System;
using System.Data.SQLite;
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.FrontEnd.Model
{
    public class RandomFunction
    {
        /// <summary>
        /// Joins ApplicationKeys to CardHistory on KeyId = CardId and returns Keyvalue for the
        /// given HistoryId; no match makes Rows[0] throw.
        /// </summary>
        public static string SelectRegistrationKey(int keyid)
        {
            using (System.Data.DataTable dt = ConnectionHelper.ExecuteDataTable(@"select A.Keyvalue from ApplicationKeys A inner join CardHistory H on H.CardId = A.KeyId  where H.HistoryId=" + keyid.ToString()))
            { return dt.Rows[0][0].ToString(); }
        }
        public static string RandomString()
        {
            String newno = "";
            using (var random = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                return newno + NextNumber(random).ToString() + "-" + NextNumber(random).ToString() + "-" + NextNumber(random).ToString();
            }
        }

        /// <summary>
        /// Reads four random bytes as an unsigned value and maps it with modulo 8999 onto 1000 to
        /// 9998, so RandomString gives text like 1234-5678-9012.
        /// </summary>
        private static int NextNumber(System.Security.Cryptography.RandomNumberGenerator random)
        {
            byte[] buffer = new byte[4];
            random.GetBytes(buffer);
            return 1000 + (int)(BitConverter.ToUInt32(buffer, 0) % 8999);
        }

        internal static string GetThemeName()
        {
            return System.Environment.MachineName;
        }
    }
}
