/*
 * Reads and changes the default language in LanguageMaster, lists all languages, and reads the
 * version row from DllInfo. All of it goes through ConnectionHelper, and the shared static query
 * field holds the last SQL built.
 */
using MITANIA.FrontEnd.DataAccess;
using System.Data;

namespace MITANIA.FrontEnd.Model
{
    public class LanguageModel
    {
        public static string query = " ";

        /// <summary>
        /// Returns the Language of the row with Ldefault 'True'. With no such row, Rows[0] throws
        /// before the count is checked, so the catch inserts English as default and French, shows a
        /// message and returns nolanguage; the next call then finds English.
        /// </summary>
        public static string getdefaultlanguage()
        {
            DataTable langlist = ConnectionHelper.ExecuteDataTable("select Language from LanguageMaster where  Ldefault='True'");

            try
            {
                DataRow dr = langlist.Rows[0];
                return langlist.Rows.Count > 0 ? dr["Language"].ToString() : "nolanguage";
            }
            catch
            {
                query = "insert into  LanguageMaster (Ldefault,Language) values ('True','English') ";
                ConnectionHelper.ExecuteNonQuery(query);
                query = "insert into  LanguageMaster (Ldefault,Language) values ('False','French') ";
                ConnectionHelper.ExecuteNonQuery(query);
                System.Windows.MessageBox.Show("No language in db");
                return "nolanguage";
            }
        }

        /// <summary>
        /// Returns 'version,ReleaseDate' joined from the first matching row, or an empty string
        /// when there is none.
        /// </summary>
        public static string SelectVersion()
        {
            DataSet version = ConnectionHelper.ExecuteDataSet("SELECT version, ReleaseDate FROM DllInfo WHERE DllName='LORVOTO'");
            if (version.Tables[0].Rows.Count == 0) return "";
            return version.Tables[0].Rows[0][0].ToString() + "," + version.Tables[0].Rows[0][1].ToString();
        }

        /// <summary>
        /// it will select and return all the languages available 
        /// </summary>

        public static DataTable getalllanguages()
        {
            try
            {

                DataTable langlist = ConnectionHelper.ExecuteDataTable("select Language from LanguageMaster");

                return langlist;
            }
            catch (System.Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// it will change the selected language to default 
        /// </summary>
        /// <param name="language"></param>

        public static void changelanguage(string language)
        {
            // Clears the current default, then sets it on the given language; quotes in the name
            // are doubled and null counts as empty. With no current default nothing changes, and a
            // name not in the table leaves no default at all. getdefaultlanguage then inserts
            // English and French again.
            try
            {
                

                DataTable langlist = ConnectionHelper.ExecuteDataTable("select Language from LanguageMaster where  Ldefault = 'True'");
                if (langlist.Rows.Count > 0)
                {
                    query = "update  LanguageMaster set  Ldefault='False' where Language='" + langlist.Rows[0]["Language"].ToString() + "' ";
                    ConnectionHelper.ExecuteNonQuery(query);

                    query = "update  LanguageMaster set  Ldefault='True' where Language='" + (language ?? "").Replace("'", "''") + "' ";
                    ConnectionHelper.ExecuteNonQuery(query);
                }
            }
            catch (System.Exception)
            {



            }
        }
    }
}
