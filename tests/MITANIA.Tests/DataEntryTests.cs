using System.Data;
using System.IO;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Xunit;

namespace MITANIA.Tests
{
    /// <summary>
    /// Card records as data entry keeps them: a Card_&lt;id&gt; table made the way AddControls makes
    /// it, rows written with the INSERT that onSaveRecord builds, read through DEntry.
    /// DEntry.LoadCardRecords (record list, navigation, quick and advanced search) shows WPF
    /// message boxes, so Mono cannot run it and no test calls it.
    /// </summary>
    public class DataEntryTests : TestDatabase
    {
        private readonly DEntry model = new DEntry();
        private readonly long cardId;

        public DataEntryTests()
        {
            cardId = (long)ConnectionHelper.ExecuteDataTable("insert into Card_Master (CardName, ProjectId) values('Staff', 1); " + ConnectionHelper.GetLastInsertRowID).Rows[0][0];
            model.CreateTable(cardId, "AddedDate " + ConnectionHelper.DataTypeStringShort + ",AddedBy " + ConnectionHelper.DataTypeStringShort
                + ",ModifiedDate " + ConnectionHelper.DataTypeStringShort + ",ModifiedBy " + ConnectionHelper.DataTypeStringShort + ",Printed Number"
                + ",Field_3" + ConnectionHelper.DataTypeString + ",Field_4" + ConnectionHelper.DataTypeString);
        }

        private void Save(string name, string town)
        {
            model.SaveDataEntry("insert into Card_" + cardId + " (Field_3, Field_4, AddedDate, AddedBy, Printed) values ('" + name + "', '" + town + "', '2026-01-01', 'admin', 0)");
        }

        [Fact]
        public void SavedRecordsReadBackByRecordAndField()
        {
            Assert.Equal("CREATED", model.TableCreated(cardId));
            Save("Ann", "Oslo");
            Save("Bob", "Rome");

            Assert.Equal("Ann", DEntry.SelectFldValue((int)cardId, 1, 3));
            Assert.Equal("Oslo", DEntry.SelectFldValue((int)cardId, 1, 4));
            Assert.Equal("Bob", DEntry.SelectFldValue((int)cardId, 2, 3));
            Assert.Equal("Rome", DEntry.SelectFldValue((int)cardId, 2, 4));
            Assert.Equal(2, DEntry.SelectRecordCount(cardId));
        }

        [Fact]
        public void DeleteRemovesTheRecordAndItsImages()
        {
            Save("Ann", "Oslo");
            Save("Bob", "Rome");
            ImageProcess.InsertImagePath("a.png", "7", (int)cardId, 1, "png", 0, 0, 0.7, 0, 0, 1, 0, 0, 10, 10, 0, 0, 10, 10);

            // The model's own CardId is not set, as in data entry: the card comes from the argument.
            model.RemoveCardRecord(cardId, "1");

            Assert.Equal(1, DEntry.SelectRecordCount(cardId));
            Assert.Equal("Bob", DEntry.SelectFldValue((int)cardId, 2, 3));
            Assert.Equal(0, ImageProcess.SelectImageSources("7", 1, cardId.ToString()).Tables[0].Rows.Count);
        }

        [Fact]
        public void ImageChosenForANewRecordReadsBackTheSameBytesAfterSave()
        {
            string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".png");
            byte[] bytes = { 137, 80, 78, 71, 1, 2, 3 };
            File.WriteAllBytes(file, bytes);
            try
            {
                // Cropped while the record is new (RecId 0), then handed to the saved record.
                ImageProcess.InsertImagePath(file, "7", (int)cardId, 0, "png", 0, 0, 0.7, 0, 0, 1, 0, 0, 10, 10, 0, 0, 10, 10);
                Save("Ann", "Oslo");
                ImageProcess.UpdateImgPaths("1", (int)cardId);

                DataRow row = ImageProcess.SelectImageSources("7", 1, cardId.ToString()).Tables[0].Rows[0];
                Assert.Equal(bytes, File.ReadAllBytes(row["FileName"].ToString()));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
