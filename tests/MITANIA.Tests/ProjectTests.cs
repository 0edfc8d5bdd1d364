/*
 * Project, default-project and template import/export tests. Each test runs on the fresh database
 * file that TestDatabase sets up. SaveProject leaves the new project's id in the static
 * ProjectViewModel.projectID, and the tests use it to find what was created. Counts over whole
 * tables only prove something because each test starts from an empty database.
 */
using System;
using System.Data;
using System.IO;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using Xunit;

namespace MITANIA.Tests
{
    public class ProjectTests : TestDatabase
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test runs with "admin" as the static
        /// current user.
        /// </summary>
        public ProjectTests()
        {
            Project.CurrentUser = "admin";
        }

        /// <summary>
        /// Reads the first cell of a one-value query; count(*) comes back as a long, hence the
        /// cast.
        /// </summary>
        private static long Count(string sql)
        {
            return (long)ConnectionHelper.ExecuteDataTable(sql).Rows[0][0];
        }

        [Fact]
        public void ProjectCreatedAndDeletedLeavesNoRows()
        {
            Assert.True(new Project().SaveProject("Staff"));
            long projectId = ProjectViewModel.projectID;
            DataTable card = ConnectionHelper.ExecuteDataTable("select CardId, CardName, CardWidth, CardHeight, Orientation from Card_Master where ProjectId = " + projectId);
            // A new project gets exactly one card named "Default", with one Card_Graphic row and
            // one Default_CardTemplate row.
            Assert.Equal("Default", card.Rows[0]["CardName"]);
            Assert.Equal(1L, Count("select count(*) from Card_Graphic where CardId = " + card.Rows[0]["CardId"]));
            Assert.Equal(1L, Count("select count(*) from Default_CardTemplate where ProjectId = " + projectId + " and CardId = " + card.Rows[0]["CardId"]));

            Cards.RemoveProject(projectId.ToString());

            // Whole tables are counted, not just this project's rows, to show that removing the
            // project leaves nothing behind.
            Assert.Equal(0L, Count("select count(*) from Project_Master"));
            Assert.Equal(0L, Count("select count(*) from Card_Master"));
            Assert.Equal(0L, Count("select count(*) from Card_Graphic"));
            Assert.Equal(0L, Count("select count(*) from Default_CardTemplate"));
        }

        [Fact]
        public void FirstStartMakesTheDefaultProjectAndLaterStartsOpenIt()
        {
            DefaultModule.CreateDefaultProject();
            // The default project is found through the card of the default template.
            int projectId = Cards.SelectProjectIdByCardID(Cards.GetDefaultTemplateID());
            Assert.Equal("Default Project", ConnectionHelper.ExecuteDataTable("select ProjectName from Project_Master where ProjectId = " + projectId).Rows[0][0]);

            // A second call acts as a later start: it must add no project and must still lead to
            // the same one.
            DefaultModule.CreateDefaultProject();
            Assert.Equal(1L, Count("select count(*) from Project_Master"));
            Assert.Equal(projectId, Cards.SelectProjectIdByCardID(Cards.GetDefaultTemplateID()));
        }

        [Fact]
        public void DefaultProjectWhoseTemplateCannotBeImportedIsNotReportedSaved()
        {
            // A bogus Default.lorvoto beside the binaries makes the default template import fail;
            // the finally block removes it so other tests never see it.
            string template = AppDomain.CurrentDomain.BaseDirectory + "/Default.lorvoto";
            File.WriteAllText(template, "not a template");
            try
            {
                // The failure comes back as false rather than as an exception.
                Assert.False(new Project().SaveDefaultProjectClientServer("Default Project"));
            }
            finally
            {
                File.Delete(template);
            }
        }

        [Fact]
        public void TemplateExportedWithDataImportsIntoAFreshDatabase()
        {
            new Project().SaveProject("Staff");
            long cardId = Cards.GetCardID();
            // Adds one input control (type 1) with two properties; the 'bg' extras value is
            // checked after import to show that extras survive.
            long designId = (long)ConnectionHelper.ExecuteDataTable("insert into Design_Master (CardId, TypeId, ControlUniqueName, Place, NonPrintEntry, Zindex) values (" + cardId + ", 1, 'dc_1', 'Front', '0', '2'); " + ConnectionHelper.GetLastInsertRowID).Rows[0][0];
            ConnectionHelper.ExecuteNonQuery("insert into Design_Property (DesignId, TypeDetId, PropertyValue, extras) values (" + designId + ", 1, 'Name', ''); insert into Design_Property (DesignId, TypeDetId, PropertyValue, extras) values (" + designId + ", 7, 'Arial', 'bg')");
            // A static text takes no input, so the record table has no column for it.
            ConnectionHelper.ExecuteNonQuery("insert into Design_Master (CardId, TypeId, ControlUniqueName, Place, NonPrintEntry, Zindex) values (" + cardId + ", 5, 'dc_2', 'Front', '0', '3')");
            // The record table is Card_{cardId} with a Field_{designId} column. Both names carry
            // ids, so an import into another database must rename them to the new ids.
            new DEntry().CreateTable(cardId, "AddedDate TEXT, AddedBy TEXT, ModifiedDate TEXT, ModifiedBy TEXT, Printed NUMERIC, Field_" + designId + " TEXT");
            ConnectionHelper.ExecuteNonQuery("insert into Card_" + cardId + " (AddedBy, Printed, Field_" + designId + ") values ('admin', 1, 'Ann Lee')");
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Passing true exports the records too; that produces Default_data.lorvoto in the
            // folder, which is imported below.
            new ExportTemplateModel().ExportTemplate(cardId.ToString(), "Default", true, folder);
            string source = ConnectionHelper.DatabasePath;
            // The connection is closed before DatabasePath changes, so the next query opens the
            // new file. The source file is then deleted, so only the exported file can supply the
            // card.
            ConnectionHelper.sqlCon().Close();

            ConnectionHelper.DatabasePath = source + ".fresh.db";
            File.Delete(source);
            new Project().SaveProject("Imported");
            // An empty file attaches but holds no template: that import fails, and the next one still works.
            File.WriteAllBytes(Path.Combine(folder, "empty.lorvoto"), new byte[0]);
            Assert.False(new ImportTemplateModel().ImportTemplate(Path.Combine(folder, "empty.lorvoto"), "Badge", ProjectViewModel.projectID.ToString()));
            Assert.True(new ImportTemplateModel().ImportTemplate(Path.Combine(folder, "Default_data.lorvoto"), "Badge", ProjectViewModel.projectID.ToString()));
            Directory.Delete(folder, true);

            DataTable card = ConnectionHelper.ExecuteDataTable("select * from Card_Master where CardName = 'Badge' and ProjectId = " + ProjectViewModel.projectID);
            long newCardId = (long)card.Rows[0]["CardId"];
            // The imported card gets its own id in the new database.
            Assert.NotEqual(cardId, newCardId);
            // The width and orientation were never set by the test. They come from the card
            // SaveProject created, carried through the export and import.
            Assert.Equal("338", card.Rows[0]["CardWidth"].ToString());
            Assert.Equal("Landscape", card.Rows[0]["Orientation"]);
            DataTable design = ConnectionHelper.ExecuteDataTable("select * from Design_Master where CardId = " + newCardId + " order by DesignId");
            // Both controls come across, including the static text that has no record column.
            Assert.Equal(2, design.Rows.Count);
            Assert.Equal("dc_1", design.Rows[0]["ControlUniqueName"]);
            long newDesignId = (long)design.Rows[0]["DesignId"];
            DataTable props = ConnectionHelper.ExecuteDataTable("select TypeDetId, PropertyValue, extras from Design_Property where DesignId = " + newDesignId + " order by TypeDetId");
            Assert.Equal(2, props.Rows.Count);
            Assert.Equal("Arial", props.Rows[1]["PropertyValue"]);
            Assert.Equal("bg", props.Rows[1]["extras"]);
            DataTable records = ConnectionHelper.ExecuteDataTable("select * from Card_" + newCardId);
            // The record is read through the renamed column Field_{newDesignId}, which shows that
            // the data followed the new design id.
            Assert.Equal("Ann Lee", records.Rows[0]["Field_" + newDesignId]);
            Assert.Equal("admin", records.Rows[0]["AddedBy"]);
        }

        [Fact]
        public void FileThatIsNotATemplateIsRefused()
        {
            new Project().SaveProject("Staff");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lorvoto");
            File.WriteAllText(file, "not a template");
            Assert.False(new ImportTemplateModel().ImportTemplate(file, "Badge", ProjectViewModel.projectID.ToString()));
            File.Delete(file);
            // Only the card SaveProject created remains, so a refused import leaves no partial
            // card.
            Assert.Equal(1L, Count("select count(*) from Card_Master"));
        }
    }
}
