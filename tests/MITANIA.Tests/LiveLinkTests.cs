/*
 * Checks the live-link bookkeeping. A row printed under a link is recorded once per link and key,
 * however often it prints. Reading a link gives back its source and its field pairs. Deleting the
 * link removes its Card_LiveLink row, its detail pairs and its print records.
 */
using System.Data;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Xunit;

namespace MITANIA.Tests
{
    public class LiveLinkTests : TestDatabase
    {
        [Fact]
        public void PrintedLiveLinkRowIsReportedPrintedAndAnotherIsNot()
        {
            DEntry.UpdateLiveLinkPrintCount("3", "E001");
            // A second print of the same link and key adds no row; the count below stays 1.
            DEntry.UpdateLiveLinkPrintCount("3", "E001");
            Assert.True(DEntry.IsLiveLinkDataPrinted("3", "E001"));
            Assert.False(DEntry.IsLiveLinkDataPrinted("3", "E002"));
            // The record is matched on both link and key, so the same key under link 4 is not
            // printed.
            Assert.False(DEntry.IsLiveLinkDataPrinted("4", "E001"));
            Assert.Equal(1L, ConnectionHelper.ExecuteDataTable("select count(*) from LiveLink_Print_Details").Rows[0][0]);
        }

        [Fact]
        public void LinkReadsBackWithItsFieldPairsAndGoesWithItsPrintRecords()
        {
            // The rows LiveLinkModel.SaveLink writes for card 7: one pair per card field and 'U' for the unique field.
            long id = (long)ConnectionHelper.ExecuteDataTable("insert into Card_LiveLink (CardId, LinkedTo, TableName, ConnectionString) values('7','Excel','Sheet1','C:\\staff.xlsx');" + ConnectionHelper.GetLastInsertRowID).Rows[0][0];
            // Each pair maps a card field id to a source column; 'U' marks the column that
            // identifies a row.
            ConnectionHelper.ExecuteNonQuery("insert into Card_LiveLink_Detail (LiveLinkId, CardField, DbField) values (" + id + ",'12','Name'); insert into Card_LiveLink_Detail (LiveLinkId, CardField, DbField) values (" + id + ",'U','EmpNo')");
            DEntry.UpdateLiveLinkPrintCount(id.ToString(), "E001");

            // LiveLink takes the card id, not the link id.
            DataRow link = new DEntry().LiveLink("7").Rows[0];
            Assert.Equal("Excel", link["LinkedTo"]);
            DataTable pairs = LiveLinkModel.SelectLiveLinkDetailsById((int)id);
            Assert.Equal("Name", pairs.Select("CardField = '12'")[0]["DbField"]);
            Assert.Equal("EmpNo", pairs.Select("CardField = 'U'")[0]["DbField"]);

            // Removes all three kinds of rows, as the three checks below show.
            new LiveLinkModel().DeleteLink(id.ToString());
            Assert.Equal(0, new DEntry().LiveLink("7").Rows.Count);
            Assert.Equal(0, LiveLinkModel.SelectLiveLinkDetailsById((int)id).Rows.Count);
            Assert.False(DEntry.IsLiveLinkDataPrinted(id.ToString(), "E001"));
        }
    }
}
