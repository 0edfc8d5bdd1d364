using System;
using System.Data;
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
            SystemPathModel.savesystemPath(@"D:\Bob's photos", @"C:\Sign");

            DataTable dt = SystemPathModel.retrivepath();
            Assert.Single(dt.Rows);
            Assert.Equal(@"D:\Bob's photos", dt.Rows[0]["Photo"]);
            Assert.Equal(@"C:\Sign", dt.Rows[0]["Signature"]);
        }

        [Fact]
        public void FailedServerOpenLeavesTheDefaultDatabase()
        {
            // Nothing listens on port 1 here; the short timeout keeps the failing open quick.
            SetDatabaseModel.Server = "127.0.0.1,1;Connect Timeout=1";
            SetDatabaseModel.Database = "MITANIA";

            Assert.ThrowsAny<System.Data.SqlClient.SqlException>(() => new SetDatabaseModel().Save());
            Assert.Equal("Default", ConnectionHelper.Setting("ActiveConnection", "Default"));
        }
    }
}
