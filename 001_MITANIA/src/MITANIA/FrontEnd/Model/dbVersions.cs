/*
 * Declares a static version check whose body is empty, so calling it has no effect.
 */
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.FrontEnd.Model
{
    public class dbVersions
    {
        public static void CheckVersions()
        {
        }
    }
}
