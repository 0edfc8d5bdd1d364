using System.Data;
using System.Linq;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Xunit;

namespace MITANIA.Tests
{
    public class EditingTests : TestDatabase
    {
        /// <summary>
        /// The smart-card mapping dialog reads the Encoding tables by position (name first, id second)
        /// and pairs each sector with the blocks whose SectorID is the sector's EncodingByeID.
        /// </summary>
        [Fact]
        public void SmartCardEncodingListsCardTypesAndEachSectorsDataBlocks()
        {
            DataRow encoding = ConnectionHelper.ExecuteDataTable("SELECT * FROM Encoding").Rows[0];
            Assert.Equal("Mifare", encoding[0]);
            DataTable cardTypes = ConnectionHelper.ExecuteDataTable("SELECT * FROM Encoding_CardType WHERE EncodingTypeID=" + encoding["ID"]);
            Assert.Equal(new[] { "Mifare 1K", "Mifare 4K" }, cardTypes.Rows.Cast<DataRow>().Select(r => r[0].ToString()));

            DataSet mapping = DEntry.SelectCardMapping(int.Parse(cardTypes.Rows[0][1].ToString()));
            DataTable sectors = mapping.Tables[0], blocks = mapping.Tables[1];
            Assert.Equal(15, sectors.Rows.Count);
            Assert.Equal("Sector 1", sectors.Rows[0]["MemoryBlockID"]);
            Assert.Equal(new[] { "Block 0", "Block 1", "Block 2" },
                blocks.Select("SectorID=" + sectors.Rows[0]["EncodingByeID"]).Select(r => r["BlockName"].ToString()));
        }
    }
}
