/*
 * Checks ConnectionHelper's query methods against the database of the TestDatabase base class. The
 * tests cover the seeded administrator and its rights, batches of several statements (one result
 * or one table per statement), the true or false result of ExecuteNonQuery, and a second database
 * file attached by a command and then queried through the plain string overloads.
 */
using System.Data;
using MITANIA.FrontEnd.DataAccess;
using Xunit;

namespace MITANIA.Tests
{
    public class ConnectionHelperTests : TestDatabase
    {
        [Fact]
        public void NewDatabaseHasTheSeededAdministratorWithEveryRight()
        {
            DataTable user = ConnectionHelper.ExecuteDataTable("select * from User_List where Uid = 1");
            Assert.Equal("admin", user.Rows[0]["Uname"]);
            // select * keeps the table's column order, so the first column of User_List is
            // Description.
            Assert.Equal("Description", user.Columns[0].ColumnName);
            // SQLite's count(*) comes back as a long, hence 14L, the number of User_Roll rows of
            // user 1.
            Assert.Equal(14L, ConnectionHelper.ExecuteDataTable("select count(*) from User_Roll where Uid = 1").Rows[0][0]);
        }

        [Fact]
        public void SeveralStatementsGiveTheLastResultAndTheNewId()
        {
            // ExecuteDataTable hands back the result of the last statement, so the batch gives the
            // new row's id rather than the insert's empty result.
            DataTable dt = ConnectionHelper.ExecuteDataTable("insert into Project_Master (ProjectName) values('P'); " + ConnectionHelper.GetLastInsertRowID);
            Assert.Equal(1L, dt.Rows[0][0]);
            // ExecuteDataSet gives one table per statement, in order, so the third select is
            // Tables[2].
            DataSet ds = ConnectionHelper.ExecuteDataSet("select 1; select 2; select 3");
            Assert.Equal(3, ds.Tables.Count);
            Assert.Equal(3L, ds.Tables[2].Rows[0][0]);
        }

        [Fact]
        public void NonQuerySucceedsWhenNoRowChangesAndFailsOnABadStatement()
        {
            // No Registration rows exist yet, so zero rows change and the call still reports
            // success.
            Assert.True(ConnectionHelper.ExecuteNonQuery("Delete FROM Registration"));
            // A statement that fails gives false instead of throwing.
            Assert.False(ConnectionHelper.ExecuteNonQuery("drop table Card_999"));
        }

        [Fact]
        public void AttachedFileIsQueriedThroughTheStringOverloads()
        {
            string other = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".lorvoto");
            // The test relies on the later string overloads seeing the CTemplate schema this
            // command attaches.
            var cmd = ConnectionHelper.NewSqlLiteCommand("ATTACH DATABASE '" + other + "' AS CTemplate");
            ConnectionHelper.ExecuteNonQuery(cmd);
            ConnectionHelper.ExecuteNonQuery("create table CTemplate.tbl1(one varchar(10)); insert into CTemplate.tbl1 values('x')");
            Assert.Equal("x", ConnectionHelper.ExecuteDataTable("select one from CTemplate.tbl1").Rows[0][0]);
            // Detached first, so the file is no longer held open by the database when it is
            // deleted.
            ConnectionHelper.ExecuteNonQuery("DETACH DATABASE CTemplate");
            System.IO.File.Delete(other);
        }
    }
}
