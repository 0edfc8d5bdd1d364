/*
 * Settings tests. Changing the language must leave exactly one default. Saving system paths must
 * keep a single row. The database choice written to the config file must survive a restart only
 * when the chosen server opened. Each simulated start is a new AppDomain that loads a temporary
 * copy of MITANIA.exe.config, so static state starts fresh and the real config file is never
 * written.
 */
using System;
using System.Data;
using System.IO;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Xunit;

namespace MITANIA.Tests
{
    public class SettingsTests : TestDatabase
    {
        [Fact]
        public void ChangedDefaultLanguageIsTheOnlyDefault()
        {
            // The fresh database holds two languages, and after the change only French carries the
            // default flag.
            LanguageModel.changelanguage("French");

            DataTable dt = ConnectionHelper.ExecuteDataTable("select Language from LanguageMaster where Ldefault='True'");
            Assert.Single(dt.Rows);
            Assert.Equal("French", dt.Rows[0]["Language"]);
            Assert.Equal(2, LanguageModel.getalllanguages().Rows.Count);
        }

        [Fact]
        public void SystemPathsAreSavedAndReadBack()
        {
            SystemPathModel.savesystemPath(@"C:\Photo", @"C:\Sign");
            // The second save replaces the first row instead of adding one, and the apostrophe in
            // the path is stored as written.
            SystemPathModel.savesystemPath(@"D:\Bob's photos", @"C:\Sign");

            DataTable dt = SystemPathModel.retrivepath();
            Assert.Single(dt.Rows);
            Assert.Equal(@"D:\Bob's photos", dt.Rows[0]["Photo"]);
            Assert.Equal(@"C:\Sign", dt.Rows[0]["Signature"]);
        }

        [Fact]
        public void DatabaseChoiceIsKeptForTheNextStartOnlyWhenTheServerOpens()
        {
            // Each AppDomain stands for one start of the program on a copy of its config file.
            string config = Path.GetTempFileName();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MITANIA.exe.config"), config, true);
            try
            {
                // Save throws when the server cannot be opened, and the next start must still read
                // "Default".
                Assert.ThrowsAny<Exception>(() => InProgram(config, SaveUnreachableServer));
                // The value is passed back through the domain's data slot, because static fields
                // set inside the child domain are not visible here.
                Assert.Equal("Default", InProgram(config, ReadActiveConnection).GetData("ActiveConnection"));

                InProgram(config, KeepSqlServer);
                Assert.Equal("Sql Server", InProgram(config, ReadActiveConnection).GetData("ActiveConnection"));
            }
            finally
            {
                File.Delete(config);
            }
        }

        private static AppDomain InProgram(string config, CrossAppDomainDelegate run)
        {
            // Using the same ApplicationBase lets the program's assemblies load, and
            // ConfigurationFile points each start at the shared temporary copy.
            AppDomain start = AppDomain.CreateDomain("start", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            start.DoCallBack(run);
            return start;
        }

        private static void SaveUnreachableServer()
        {
            // Nothing listens on port 1 here; the short timeout keeps the failing open quick.
            SetDatabaseModel.Server = "127.0.0.1,1;Connect Timeout=1";
            SetDatabaseModel.Database = "MITANIA";
            new SetDatabaseModel().Save();
        }

        private static void KeepSqlServer()
        {
            // Writes the setting directly, without opening any server, so the next start must read
            // "Sql Server".
            ConnectionHelper.SaveSetting("ActiveConnection", "Sql Server");
        }

        private static void ReadActiveConnection()
        {
            AppDomain.CurrentDomain.SetData("ActiveConnection", ConnectionHelper.ActiveConnection);
        }
    }
}
