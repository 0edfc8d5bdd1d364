/*
 * Report query tests. GetActivities filters the Activities rows by user, by card (where "All"
 * means any card) and by an optional day range, and returns four display columns. GetOperatorText
 * and FormatString turn an operator caption and a value into a SQL LIKE or comparison condition.
 * GetCriteriaText combines a list of search criteria into a bracketed where-condition followed by
 * an Order By clause.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.ViewModel;
using Xunit;

namespace MITANIA.Tests
{
    public class ReportTests : TestDatabase
    {
        [Fact]
        public void ActivityReportListsOnlyThatUsersActionsInTheDayRange()
        {
            ConnectionHelper.ExecuteNonQuery("INSERT INTO Activities(UserName, CardName, Action, DateAndTime, DateValue) VALUES"
                + "('bob','Staff','Printed','30 Nov 2026','30/11/2026'),('bob','Staff','Saved','01 Dec 2026','01/12/2026'),"
                + "('bob','Visitor','Deleted','10 Dec 2026','10/12/2026'),('ann','Staff','Saved','05 Dec 2026','05/12/2026'),"
                + "('bob','Staff','Printed','02 Jan 2027','02/01/2027')");

            // Both bounds are inclusive: the rows on the first and last day are listed, while the
            // day before and the later row are left out. The rows for other users are dropped too.
            DataTable dt = ReportViewModel.GetActivities("bob", "All", "01/12/2026", "10/12/2026");

            Assert.Equal(new[] { "Saved", "Deleted" }, dt.Rows.Cast<DataRow>().Select(r => r["Action"].ToString()));
            // DateValue, used for filtering, is not among the returned columns.
            Assert.Equal(new[] { "UserName", "CardName", "Action", "DateAndTime" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Empty bounds mean no date limit, so only the card filter applies here.
            Assert.Single(ReportViewModel.GetActivities("bob", "Visitor", "", "").Rows);
        }

        [Theory]
        [InlineData("Equal to", "ab", "LIKE 'ab'")]
        [InlineData("Starts With", "ab", "LIKE 'ab%'")]
        [InlineData("End With", "ab", "LIKE '%ab'")]
        [InlineData("Contains", "ab", "LIKE '%ab%'")]
        [InlineData("Greater than or equal to", "5", ">= '5'")]
        [InlineData("Less than or equal to", "5", "<= '5'")]
        [InlineData(" LIKE ", "ab", "LIKE 'ab'")]
        public void EachOperatorGivesItsCondition(string caption, string value, string condition)
        {
            // The caption " LIKE " gives the same result as "Equal to": LIKE with no wildcards and
            // no surrounding spaces.
            Assert.Equal(condition, ReportViewModel.GetOperatorText(caption) + " '" + ReportViewModel.FormatString(caption, value) + "'");
        }

        [Fact]
        public void CriteriaAndSortTextSelectsTheRecordsInOrder()
        {
            ConnectionHelper.ExecuteNonQuery("create table Card_1 (RecId INTEGER PRIMARY KEY AUTOINCREMENT, Field_1 TEXT, Field_2 TEXT);"
                + "insert into Card_1 (Field_1, Field_2) values ('Anna','3'),('Andrew','1'),('Bo''b','2'),('Ben','9')");
            // The first condition has no Operator, and the second joins it with "OR". The "Primary
            // Sort" entry is not a condition: its DesignId names the sort column Field_2 and its
            // Operator gives the direction.
            var lst = new List<searchcriteria>
            {
                new searchcriteria { DbFld = "Field_1", DesignId = "1", OperatorString = "Starts With", Search = "Starts With", ConditionString = "An" },
                new searchcriteria { DbFld = "Field_1", DesignId = "1", Operator = "OR", OperatorString = "Contains", Search = "Contains", ConditionString = "o'b" },
                new searchcriteria { DbFld = "Primary Sort", DesignId = "2", Operator = "DESC" }
            };

            string text = ReportViewModel.GetCriteriaText(lst);

            // The apostrophe in the search value is doubled. Three rows match, and their Field_2
            // values '3', '2' and '1' sorted descending give RecIds 1, 3, 2.
            Assert.Equal(" ( Field_1 LIKE 'An%' OR Field_1 LIKE '%o''b%' ) Order By Field_2 DESC", text);
            Assert.Equal(new long[] { 1, 3, 2 }, ConnectionHelper.ExecuteDataTable("select RecId from Card_1 where" + text).Rows.Cast<DataRow>().Select(r => (long)r[0]));
            // With only the sort entry, no brackets are produced, only the Order By.
            Assert.Equal(" Order By Field_2 DESC", ReportViewModel.GetCriteriaText(lst.Skip(2).ToList()));
        }
    }
}
