using System.IO;

namespace MITANIA.FrontEnd.Common
{
    /// <summary>
    /// Checks the record import makes on its source file and values.
    /// </summary>
    public static class Common_Functions
    {
        /// <summary>
        /// True when another program holds the file open so it cannot be read.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }

        public static bool IsInteger(string value)
        {
            int number;
            return int.TryParse(value, out number);
        }
    }
}
