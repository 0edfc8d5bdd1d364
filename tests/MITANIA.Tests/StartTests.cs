/*
 * Startup tests. The rights stored for Project.CurrentUId decide which main-window sections are
 * visible. LoginModel.Validity returns a user id, or 0 when the name or password does not match. A
 * changed password replaces the old one. The last module a user opened is kept as a single row.
 */
using System.Data;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using Xunit;

namespace MITANIA.Tests
{
    public class StartTests : TestDatabase
    {
        [Fact]
        public void UserRightsDecideTheVisibleSections()
        {
            Privileges2model rights = new Privileges2model();
            rights.insertvalues_chk(2, 5);
            rights.insertvalues_chk(2, 12);
            // MainWindowViewModel reads the rights of Project.CurrentUId when it is built, so the
            // id must be set before construction.
            Project.CurrentUId = 2;

            MainWindowViewModel menu = new MainWindowViewModel();
            Assert.True(menu.DataEntryView);
            Assert.True(menu.ReportView);
            Assert.False(menu.CardView);
        }

        [Fact]
        public void WrongPasswordFindsNoUser()
        {
            // In a fresh database the admin user has id 1; a wrong password and an unknown name
            // both give 0.
            Assert.Equal(0, new LoginModel().Validity("admin", "wrong"));
            Assert.Equal(0, new LoginModel().Validity("nobody", "admin"));
            Assert.Equal(1, new LoginModel().Validity("admin", "admin"));
        }

        [Fact]
        public void ChangedPasswordLogsInAndTheOldOneNoLonger()
        {
            ChangePasswordModel model = new ChangePasswordModel();
            model.ChangePassword("admin", "n3w");
            Assert.Equal(0, model.Validity("admin", "admin"));
            Assert.Equal(1, model.Validity("admin", "n3w"));
        }
    
        [Fact]
        public void LastOpenedModuleIsRecordedPerUser()
        {
            Project.CurrentUser = "admin";
            // The second call overwrites this user's row rather than adding another one.
            DefaultModule.UpdateDefaultModuleMaster("Admin");
            DefaultModule.UpdateDefaultModuleMaster("Reports");
            Assert.Equal("Reports", DefaultModule.SelectDefaultModuleByUserName()["ModuleName"]);
            Assert.Equal(1L, MITANIA.FrontEnd.DataAccess.ConnectionHelper.ExecuteDataTable("select count(*) from Default_Module").Rows[0][0]);
        }
    }
}
