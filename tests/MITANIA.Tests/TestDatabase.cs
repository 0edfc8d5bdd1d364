/*
 * Gives each test its own uniquely named temporary database file through the static
 * ConnectionHelper, then closes the connection and deletes the file in Dispose, which xUnit calls
 * after each test.
 */
using System;
using System.IO;
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.Tests
{
    /// <summary>Points ConnectionHelper at a new "Default" database file for one test.</summary>
    public abstract class TestDatabase : IDisposable
    {
        protected TestDatabase()
        {
            ConnectionHelper.ActiveConnection = "Default";
            ConnectionHelper.DatabasePath = Path.Combine(Path.GetTempPath(), "mitania-test-" + Guid.NewGuid().ToString("N") + ".db");
        }

        public void Dispose()
        {
            // The connection is closed first so the file is not held open when it is deleted.
            ConnectionHelper.sqlCon().Close();
            File.Delete(ConnectionHelper.DatabasePath);
        }
    }
}
