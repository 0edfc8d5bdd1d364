/*
 * User and rights tests on a fresh database. Users are inserted directly into User_List, and
 * Privileges2model looks up their ids and grants or removes rights by id. Logging in must give
 * exactly the granted rights, and copying rights must reproduce them. An unknown name must find no
 * user. The password policy must stay a single updated row, and a failed save must surface as an
 * exception.
 */
using System.Data;
using System.Linq;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Xunit;

namespace MITANIA.Tests
{
    // The user screens' view models (password policy check, refusing to delete Uid 1 or oneself) hold WPF fields and
    // can't load under Mono, nor can EditUserModel.insertvalue, which reads one; a user is added here as insertvalue adds it.
    public class UsersTests : TestDatabase
    {
        /// <summary>
        /// The name goes into both Description and Uname; getuid then finds the new id by that
        /// name.
        /// </summary>
        private static int AddUser(string name, string password)
        {
            ConnectionHelper.ExecuteNonQuery("insert into User_List (Description,Password, Uname)  values ('" + name + "','" + password + "','" + name + "')");
            return new Privileges2model().getuid(name);
        }

        private static long[] Rights(int uid)
        {
            // The right ids are sorted so the comparison does not depend on row order.
            return new Privileges2model().GetRollid(uid).Rows.Cast<DataRow>().Select(r => (long)r["Rid"]).OrderBy(r => r).ToArray();
        }

        [Fact]
        public void NewUserWithChosenRightsLogsInWithExactlyThoseRights()
        {
            int uid = AddUser("clerk", "pw1");
            Privileges2model rights = new Privileges2model();
            // Right 1 is granted first and then removed in the loop, which shows that
            // deletevalues_unchk takes back an earlier grant. Only 5 and 8 remain.
            rights.insertvalues_chk(uid, 1);
            for (int rid = 1; rid <= 14; rid++)
                if (rid == 5 || rid == 8) rights.insertvalues_chk(uid, rid); else rights.deletevalues_unchk(uid, rid);

            // On success Validity returns the user's own id, not just 1.
            Assert.Equal(uid, new LoginModel().Validity("clerk", "pw1"));
            Project.CurrentUId = uid;
            Assert.Equal(new long[] { 5, 8 }, new LoginModel().user_rolls().Rows.Cast<DataRow>().Select(r => (long)r["Rid"]).OrderBy(r => r));
        }

        [Fact]
        public void CopyingFromAnotherUserGivesItsRights()
        {
            int source = AddUser("source", "pw");
            Privileges2model rights = new Privileges2model();
            rights.insertvalues_chk(source, 9);
            rights.insertvalues_chk(source, 11);
            int copy = AddUser("copy", "pw");
            foreach (long rid in Rights(rights.getuid("source")))
                rights.insertvalues_chk(copy, (int)rid);
            Assert.Equal(new long[] { 9, 11 }, Rights(copy));
        }

        [Fact]
        public void UnknownUserNameFindsNoUserEvenAfterAnotherWasChosen()
        {
            // Building a Privileges2model for one user must not leak into a later lookup: an
            // unknown name still gives 0.
            new Privileges2model(AddUser("clerk", "pw"));
            Assert.Equal(0, new Privileges2model().getuid("nobody"));
        }

        [Fact]
        public void PasswordPolicyIsSavedOnceAndUpdated()
        {
            // The second save updates the single policy row instead of inserting another one.
            PasswordSettingsModel.savepassword("No", 365, 0);
            PasswordSettingsModel.savepassword("Yes", 30, 6);
            DataTable policy = new EditUserModel().advancedpasswordsetting();
            Assert.Equal(1, policy.Rows.Count);
            Assert.Equal("Yes", policy.Rows[0]["isAlpha_Numeric"]);
            Assert.Equal(6, System.Convert.ToInt32(policy.Rows[0]["PwdLength"]));
        }

        [Fact]
        public void PasswordPolicyThatCannotBeSavedIsReported()
        {
            // The trigger aborts every insert into PasswordSettings, so the failed save has to
            // surface as an exception.
            ConnectionHelper.ExecuteNonQuery("create trigger NoPolicy before insert on PasswordSettings begin select raise(abort, 'refused'); end;");
            Assert.ThrowsAny<System.Exception>(() => PasswordSettingsModel.savepassword("Yes", 30, 6));
        }
    }
}
