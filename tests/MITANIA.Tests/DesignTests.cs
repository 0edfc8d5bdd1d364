/*
 * Checks how card designs are stored. SaveCard writes a card the way the design screen saves it,
 * straight into Card_Master, card_graphic, Design_Master, Design_Property and a Card_<id> table.
 * Scalar and SavedControls read those rows back. The tests check that a saved card reads back with
 * its size, control and properties, and that removal deletes only that card's rows and table and
 * logs an activity. They also check that every toolbox type carries Left and Top in the seeded
 * FieldType tables, and that the card-settings view model refuses a taken name in any letter case.
 */
using System.Data;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using Xunit;

namespace MITANIA.Tests
{
    public class DesignTests : TestDatabase
    {
        private static long Scalar(string sql)
        {
            // Convert.ToInt64 accepts a long, int or decimal cell alike; a query with no rows
            // throws at Rows[0].
            return System.Convert.ToInt64(ConnectionHelper.ExecuteDataTable(sql).Rows[0][0]);
        }

        /// <summary>The saved controls as the design screen reads them to draw a card again.</summary>
        private static DataTable SavedControls(long cardId)
        {
            // CardId is set in the initializer, before DataEntryLoadControls is read; Tables[0]
            // holds one row per saved control.
            return new DEntry { CardId = cardId }.DataEntryLoadControls.Tables[0];
        }

        /// <summary>A card as Cards.SaveCardTemplate leaves it: one TEXT control on the back with two properties.</summary>
        private static long SaveCard(string name)
        {
            // The appended GetLastInsertRowID makes the batch's result the new CardId.
            long cardId = Scalar("insert into Card_Master (CardName,ProjectId,Orientation,CardWidth,CardHeight) values('" + name + "',1,'Landscape',338,213);" + ConnectionHelper.GetLastInsertRowID);
            ConnectionHelper.ExecuteNonQuery("insert into card_graphic (CardId,FrontBgColor,BackBgColor) values(" + cardId + ",'#FFFFFFFF','#FFFFFFFF')");
            // The TEXT type id is looked up by name; the new DesignId comes back the same way as
            // the CardId.
            long designId = Scalar("insert into Design_Master(CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values('" + cardId + "',(select TypeId from FieldType_Master where TypeName ='TEXT'),'dc_3','Back','0','2');" + ConnectionHelper.GetLastInsertRowID);
            // One row is copied for each of the two matched property names, Left getting '40' and
            // Field Name 'NAME', so every card SaveCard makes owns exactly two Design_Property
            // rows.
            ConnectionHelper.ExecuteNonQuery("insert into Design_Property (DesignId, TypeDetId, PropertyValue) select " + designId + ", TypeDetId, case ActualPropertyName when 'Left' then '40' else 'NAME' end from FieldType_Details where TypeId = 1 and ActualPropertyName in ('Left', 'Field Name')");
            // The data table's column is named after the design id, Field_<DesignId>.
            ConnectionHelper.ExecuteNonQuery("create table Card_" + cardId + " (RecId INTEGER PRIMARY KEY, Field_" + designId + " TEXT)");
            return cardId;
        }

        [Fact]
        public void SavedTemplateReadsBackAsSaved()
        {
            long cardId = SaveCard("Staff");
            // Cards.LoadCardPropertiesByID (File > Open) holds WPF types, so its query and typed reads are run here.
            DataRow card = ConnectionHelper.ExecuteDataTable("select * from Card_Master cm left outer join Card_Graphic cg on cm.CardId = cg.CardId where ProjectId=1 and cm.CardId=" + cardId).Rows[0];
            Assert.Equal("Staff", card.Field<string>("CardName"));
            // Field<decimal?> unboxes, so this passes only if the width column comes back as a
            // decimal.
            Assert.Equal(338m, card.Field<decimal?>("CardWidth"));
            Assert.Equal(213m, card.Field<decimal?>("CardHeight"));
            DataTable controls = SavedControls(cardId);
            Assert.Equal(1, controls.Rows.Count);
            Assert.Equal("TEXT", controls.Rows[0]["TypeName"]);
            Assert.Equal("dc_3", controls.Rows[0]["ControlUniqueName"]);
            Assert.Equal("Back", controls.Rows[0]["Place"]);
            DataTable properties = Cards.GetControlPropertiesByID(System.Convert.ToInt64(controls.Rows[0]["DesignId"]));
            Assert.Equal("40", properties.Select("ActualPropertyName = 'Left'")[0]["PropertyValue"]);
            Assert.Equal("NAME", properties.Select("ActualPropertyName = 'Field Name'")[0]["PropertyValue"]);
        }

        [Fact]
        public void RemoveDeletesTheCardRowsAndItsTable()
        {
            // Set as the signed-in user would be before the removal writes the Activities row
            // checked at the end.
            Project.CurrentUser = "admin";
            // A second card that must survive, proving the removal touches only its own card.
            long keep = SaveCard("Visitor");
            long cardId = SaveCard("Staff");
            Assert.True(Cards.RemoveCardTemplate(cardId));
            Assert.Equal(0L, Scalar("select count(*) from Card_Master where CardId = " + cardId));
            Assert.Equal(0L, Scalar("select count(*) from Card_Graphic where CardId = " + cardId));
            Assert.Equal(0L, Scalar("select count(*) from Design_Master where CardId = " + cardId));
            // Two rows remain: the kept card's two properties, with the removed card's two gone.
            Assert.Equal(2L, Scalar("select count(*) from Design_Property"));
            // The Card_<id> data table is gone from sqlite_master.
            Assert.Equal(0L, Scalar("select count(*) from sqlite_master where name = 'Card_" + cardId + "'"));
            Assert.Equal(1, SavedControls(keep).Rows.Count);
            Assert.Equal("Card Deleted", ConnectionHelper.ExecuteDataTable("select Action from Activities where CardName = 'Staff'").Rows[0][0]);
        }

        [Fact]
        public void EveryToolboxTypeHasThePropertiesTheCodeReadsByName()
        {
            string[] types = { "TEXT", "LOGO", "PHOTO", "DATE", "STATIC TEXT", "SIGNATURE", "AUTO NUMBER", "LIST", "BARCODE", "2D BARCODE", "MAGNETIC STRIPE", "SMART CARD", "RECTANGLE", "ELLIPSE", "LINE" };
            foreach (string type in types)
            {
                DataTable properties = Cards.GetControlPropertiesByType(type);
                // Exactly one row is required, so a duplicated property fails too; the type name
                // in the message shows which type failed.
                Assert.True(properties.Select("ActualPropertyName = 'Left'").Length == 1, type);
                Assert.True(properties.Select("ActualPropertyName = 'Top'").Length == 1, type);
            }
            // Data entry and printing read the logo picture by its id.
            Assert.Equal(124L, System.Convert.ToInt64(Cards.GetControlPropertiesByType("LOGO").Select("ActualPropertyName = 'BackgroundImage'")[0]["TypeDetId"]));
            // A dropped DATE control takes its text from "Field Name".
            Assert.Single(Cards.GetControlPropertiesByType("DATE").Select("ActualPropertyName = 'Field Name' and ControlType = 'Text'"));
        }

        [Fact]
        public void NewCardNameMustNotBeTakenWhateverItsCase()
        {
            SaveCard("Staff");
            CardSettingsViewModel settings = new CardSettingsViewModel();
            // Setting CardName alone sets Warning; "STAFF" clashes with the saved "Staff", so the
            // comparison ignores case.
            settings.CardName = "STAFF";
            Assert.Equal("Card Name already exists", settings.Warning);
            Assert.False(settings.AllPropertiesValid);
            settings.CardName = "Visitor";
            Assert.Equal("", settings.Warning);
            Assert.True(settings.AllPropertiesValid);
        }
    }
}
