using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Xunit;

namespace MITANIA.Tests
{
    /// <summary>
    /// The printed mark of a card record. Drawing the card, the magnetic tracks and the smart-card
    /// encoding run inside Print_PrintPage and EncodeHDPCard, which need WPF, so no test runs them.
    /// </summary>
    public class PrintTests : TestDatabase
    {
        [Fact]
        public void EachPrintCountsAndSavingTheRecordClearsTheMark()
        {
            DEntry model = new DEntry();
            model.CreateTable(5, "Printed Number, Field_3" + ConnectionHelper.DataTypeString);
            model.SaveDataEntry("insert into Card_5 (Field_3, Printed) values ('Ann', 0)");

            model.SetPrintFields("5", "1", "print");
            model.SetPrintFields("5", "1", "print");
            Assert.Equal(2, System.Convert.ToInt32(ConnectionHelper.ExecuteDataTable("select Printed from Card_5 where RecId=1").Rows[0][0]));

            // onSaveRecord passes a type other than "print", which clears the mark.
            model.SetPrintFields("5", "1", "sRecordId.ToString()e");
            Assert.Equal(0, System.Convert.ToInt32(ConnectionHelper.ExecuteDataTable("select Printed from Card_5 where RecId=1").Rows[0][0]));
        }

        [Fact]
        public void CardPrinterSettingsReadBackForACardWithDesigns()
        {
            long cardId = (long)ConnectionHelper.ExecuteDataTable("insert into Card_Master (CardName, ProjectId) values('Staff', 1); " + ConnectionHelper.GetLastInsertRowID).Rows[0][0];
            ConnectionHelper.ExecuteNonQuery("insert into Card_Graphic (CardId, PrinterSettings) values (" + cardId + ", 'AAEAAA==')");
            long designId = (long)ConnectionHelper.ExecuteDataTable("insert into Design_Master (CardId, TypeId, ControlUniqueName, Place) values (" + cardId + ", 1, 'dc_1', 'Front'); " + ConnectionHelper.GetLastInsertRowID).Rows[0][0];
            ConnectionHelper.ExecuteNonQuery("insert into Design_Property (DesignId, TypeDetId, PropertyValue) values (" + designId + ", 2, '10')");

            Assert.Equal("AAEAAA==", new DEntry { CardId = cardId }.PrinterSttng);
        }
    }
}
