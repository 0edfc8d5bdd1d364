/*
 * Card templates for a card designer. Instance properties hold one card read from Card_Master
 * joined with Card_Graphic, and they validate name, width and height for WPF binding. Static
 * methods build SQL text and run it through ConnectionHelper against whichever backend
 * ActiveConnection names. Saving runs SaveCardTemplate, which writes Card_Master and card_graphic,
 * then AddChildControls or AddChildControlsSaveAs, which write one Design_Master row per element
 * on both canvases and buffer every property in the static designPropertyRows before flushing it
 * to Design_Property. That buffer is static and reset by each save, so saves must not overlap.
 */
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace MITANIA.FrontEnd.Model
{
    /// <summary>
    /// Implements IDataErrorInfo, so a WPF binding with ValidatesOnDataErrors on CardName,
    /// CardWidth or CardHeight shows the message the indexer returns; an empty string means the
    /// value is valid.
    /// </summary>
    public class Cards : IDataErrorInfo
    {
        /// <summary>
        /// Static, so it is shared by every instance; each save replaces it with a new command
        /// created from ConnectionHelper.sqlCon().
        /// </summary>
        public static SQLiteCommand sql_cmd;
        /// <summary>
        /// Buffer of pending Design_Property rows. Each SaveCardTemplate call resets it: Oracle
        /// takes the real table schema, and the other backends get four untyped columns.
        /// AddChildControls or AddChildControlsSaveAs then fills and inserts it, and leaves an
        /// empty schema-only table in its place.
        /// </summary>
        private static DataTable designPropertyRows = new DataTable();
        public static long sCardID
        {
            get;
            set;
        }
        /// <summary>
        /// Card_Master key of this card, filled by LoadCardPropertiesByID from the CardId column.
        /// </summary>
        public long CardID
        {
            get;
            set;
        }

        public String CardName
        {
            get;
            set;
        }

        /// <summary>
        /// Checked by ValidateWidth: it must be above 0 and not less than CardHeight.
        /// </summary>
        public double CardWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Checked by ValidateHeight: it must be above 0 and not more than CardWidth, so a card is
        /// never taller than wide; equal sides pass.
        /// </summary>
        public double CardHeight
        {
            get;
            set;
        }
        /// <summary>
        /// Read from the Orientation column as stored.
        /// </summary>
        public String CardOrientation { get; set; }
        /// <summary>
        /// Read from card_graphic's FrontBgPic column; an empty stored value becomes null.
        /// </summary>
        public String FrontBgImage
        {
            get;
            set;
        }

        /// <summary>
        /// Falls back to the string of Colors.White when the column is null.
        /// </summary>
        public String FrontBgColor
        {
            get;
            set;
        }
        public String BackBgColor
        {
            get;
            set;
        }
        public String BackBgImage
        {
            get;
            set;
        }
        /// <summary>
        /// Read from card_graphic's PrinterSettings column. Only the plain save's update writes
        /// this column; both card_graphic inserts leave it out.
        /// </summary>
        public String PrinterSettings
        {
            get;
            set;
        }
        /// <summary>
        /// Read from the Print_Sides column, which every save writes from canFront.PrintSides.
        /// </summary>
        public String PrintSides { get; set; }
        /// <summary>
        /// No object-level error is reported; validation runs per property through the indexer.
        /// </summary>
        string IDataErrorInfo.Error { get { return null; } }
        /// <summary>
        /// Stored as text. The inserts write DateTime.Now in the format dd/MM/yyyy hh:mm:ss tt, a
        /// 12-hour clock that uses the current culture's date separator and AM/PM designator.
        /// </summary>
        public string CreatedOn
        {
            get;
            set;
        }
        public string CreatedBy
        {
            get;
            set;
        }
        /// <summary>
        /// Written by the plain save's update and by a Save As that replaces a card, in the same
        /// text format as CreatedOn.
        /// </summary>
        public string UpdatedOn
        {
            get;
            set;
        }
        public string UpdatedBy
        {
            get;
            set;
        }
        public enum Side
        {
            Front,
            Back
        }
        /// <summary>
        /// Reads every Project_Master row and turns it into a menu item, with MenuTag taken from
        /// ProjectId and MenuName from ProjectName, in the order the database returns them. An
        /// empty table gives an empty list. Any exception is shown in a message box and gives null,
        /// so callers must handle null as well as an empty list.
        /// </summary>
        public List<SubMenuItems> GetProjectTemplates()
        {
            try
            {
                ConnectionHelper.sqlCon();
                List<SubMenuItems> subMenuItemsList = new List<SubMenuItems>();
                foreach (DataRow row in ConnectionHelper.ExecuteDataTable("select * from Project_Master").Rows)
                    subMenuItemsList.Add(new SubMenuItems()
                    {
                        MenuTag = row["ProjectId"].ToString(),
                        MenuName = row["ProjectName"].ToString()
                    });
                return subMenuItemsList;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Tells whether the record table Card_&lt;cardid&gt; has a row whose
        /// Field_&lt;designid&gt; column equals fieldText. For cardid 7, designid 12 and the text
        /// it's, the query is SELECT * FROM Card_7 WHERE Field_12='it''s'. On Oracle an empty
        /// fieldText is matched with IS NULL, because Oracle stores empty strings as null and =''
        /// would match nothing. Any failure, such as the table not existing yet, returns false.
        /// </summary>
        public static bool IsExistsCardId(int cardid, int designid, string fieldText)
        {
            try
            {
                return ConnectionHelper.ActiveConnection.Equals("Oracle") ? (fieldText.Equals("") ? ConnectionHelper.ExecuteDataTable("SELECT * FROM Card_" + cardid + " WHERE Field_" + designid + " IS NULL").Rows.Count != 0 : ConnectionHelper.ExecuteDataTable("SELECT * FROM Card_" + cardid + " WHERE Field_" + designid + "='" + fieldText.Replace("'", "''") + "'").Rows.Count != 0) : ConnectionHelper.ExecuteDataTable("SELECT * FROM Card_" + cardid + " WHERE Field_" + designid + "='" + fieldText.Replace("'", "''") + "'").Rows.Count != 0;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the rows of Card_&lt;cardid&gt; whose Field_&lt;designid&gt; equals fieldText,
        /// with single quotes doubled. There is no Oracle IS NULL case here, so on Oracle an empty
        /// fieldText matches no rows. Any failure returns null rather than an empty table.
        /// </summary>
        public static DataTable SelectRecs(int cardid, int designid, string fieldText)
        {
            try
            {
                return ConnectionHelper.ExecuteDataTable("SELECT * FROM Card_" + cardid + " WHERE Field_" + designid + "='" + fieldText.Replace("'", "''") + "'");
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Dispatches on the bound property name to the matching validator and returns its message,
        /// or an empty string when the value is valid. Any other property name throws
        /// ApplicationException, so data-error validation may be switched on only for bindings to
        /// CardName, CardHeight and CardWidth.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                string validation;
                switch (propertyName)
                {
                    case "CardName":
                        validation = this.ValidateName();
                        break;
                    case "CardHeight":
                        validation = this.ValidateHeight();
                        break;
                    case "CardWidth":
                        validation = this.ValidateWidth();
                        break;
                    default:
                        throw new ApplicationException(
                            "Unknown Property being validated on Product.");
                }
                return validation;
            }
        }
        /// <summary>
        /// Returns every Card_Master row from every project, unfiltered; exceptions reach the
        /// caller.
        /// </summary>
        public static DataTable ListOfCard()
        {
            return ConnectionHelper.ExecuteDataTable("SELECT * FROM Card_Master");
        }
        /// <summary>
        /// Only null or empty fails; a name made of spaces passes.
        /// </summary>
        private string ValidateName()
        {
            return string.IsNullOrEmpty(this.CardName) ? "Card Name needs to be entered." : string.Empty;
        }
        /// <summary>
        /// Keeps one ImageTypeIndex row per card and image type. It looks the pair up first,
        /// updates IndexSelected when a row is found and otherwise inserts one. For cardid 4, type
        /// logo and index 2 with no existing row, it runs INSERT INTO ImageTypeIndex(CardId,
        /// ImageType, IndexSelected)VALUES(4, 'logo', 2).
        /// </summary>
        public static void UpdateImageSrcIndex(int cardid, string imgtype, int indexselected)
        {
            if (ConnectionHelper.ExecuteDataTable("SELECT * FROM ImageTypeIndex WHERE CardId = " + cardid + " and ImageType='" + QuoteText(imgtype) + "'").Rows.Count != 0)
                ConnectionHelper.ExecuteNonQuery("UPDATE ImageTypeIndex SET IndexSelected=" + indexselected + " WHERE CardId = " + cardid + " and ImageType='" + QuoteText(imgtype) + "'");
            else
                ConnectionHelper.ExecuteNonQuery("INSERT INTO ImageTypeIndex(CardId, ImageType, IndexSelected)VALUES(" + cardid + ", '" + QuoteText(imgtype) + "', " + indexselected + ")");
        }
        /// <summary>
        /// Returns -1 when the card has no row for this image type, so callers can tell an unset
        /// index from index 0. Otherwise it returns the first row's IndexSelected. A value that
        /// does not parse as an int leaves TryParse's 0, so 0 also comes back for unreadable data.
        /// </summary>
        public static int SelectImageSrcIndex(int cardid, string imgtype)
        {
            var ds = ConnectionHelper.ExecuteDataSet("SELECT * FROM ImageTypeIndex WHERE CardId = " + cardid + " and ImageType='" + QuoteText(imgtype) + "'");
            if (ds.Tables[0].Rows.Count == 0)
            {
                return -1;
            }
            else
            {
                int m = 0;
                int.TryParse(ds.Tables[0].Rows[0]["IndexSelected"].ToString(), out m);
                return m;
            }

        }
        public static void ViewModelBaseSet()
        {
        }
        /// <summary>
        /// The lower bound is checked first, so a height of 0 reports Height should be greater than
        /// 0 even when the width is also 0. With width 3.5, height 2 passes and height 4 fails;
        /// equal sides pass.
        /// </summary>
        private string ValidateHeight()
        {
            if (this.CardHeight <= 0.0)
                return "Height should be greater than 0";
            return this.CardHeight > this.CardWidth ? "Height should be less than Width." : string.Empty;
        }

        /// <summary>
        /// Compares without regard to case: the argument is lowered in C#, and the column is
        /// lowered by lcase on Access or lower elsewhere, so My Card matches a stored MY CARD.
        /// Returns true when at least one row matches.
        /// </summary>
        public static bool IsCardNameExists(string cardname)
        {
            var ds = ConnectionHelper.ExecuteDataTable("select cardname from Card_Master where " + (ConnectionHelper.ActiveConnection == "Access" ? "lcase" : "lower") + "(cardname) = '" + cardname.ToLower().Replace("'", "''") + "'");
            if (ds.Rows.Count > 0)
                return true;
            return false;
        }
        /// <summary>
        /// Mirrors ValidateHeight: the width must be above 0 and at least the height, so both
        /// validators accept the same card shapes.
        /// </summary>
        private string ValidateWidth()
        {
            if (this.CardWidth <= 0.0)
                return "Width should be greater than 0";
            return this.CardWidth < this.CardHeight ? "Width should be greater than Height." : string.Empty;
        }
        /// <summary>
        /// Lists CardId and CardName of one project's cards, sorted by name without regard to case,
        /// using lcase on Access and lower elsewhere. ProjectId goes through IdText first, so a
        /// non-numeric id throws FormatException before any query runs.
        /// </summary>
        public ICollectionView DesignCardTemplates(string ProjectId)
        {
            DataTable dataTable = !(ConnectionHelper.ActiveConnection == "Access") ? ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master where ProjectId=" + IdText(ProjectId) + " Order By lower(CardName)") : ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master where ProjectId=" + IdText(ProjectId) + " Order By lcase(CardName)");
            // Oracle returns unquoted column names in upper case, so they are renamed to the
            // mixed-case names the other backends return.
            if (ConnectionHelper.ActiveConnection == "Oracle")
            {
                if (dataTable.Columns[0].ColumnName == "CARDID")
                    dataTable.Columns[0].ColumnName = "CardId";
                if (dataTable.Columns[1].ColumnName == "CARDNAME")
                    dataTable.Columns[1].ColumnName = "CardName";
            }
            // Commits the table's current state, so every row is Unchanged before the table backs
            // a view.
            dataTable.AcceptChanges();
            // GetDefaultView returns the default view WPF keeps for this table instance. Each call
            // builds a new table, so each call gets a new view.
            return CollectionViewSource.GetDefaultView(dataTable);
        }
        /// <summary>
        /// Deletes one card and everything that refers to it, then drops its Card_&lt;id&gt; record
        /// table. Child rows go before their parents: Design_property, through its Design_Master
        /// subquery, goes before Design_Master, and Card_LiveLink_Detail, through Card_LiveLink,
        /// goes before Card_LiveLink. Returns true whenever no exception is thrown; exceptions
        /// reach the caller.
        /// </summary>
        public static bool RemoveCardTemplate(long CardID)
        {
            // Logged first because the card name is read from Card_Master, which is deleted below.
            // An unknown CardID makes Rows[0] throw here, before any row is deleted.
            WriteCardLog(ConnectionHelper.ExecuteDataTable("select  Cardname from Card_Master where CardId=" + CardID.ToString()).Rows[0]["Cardname"].ToString(), "Card Deleted");
            ConnectionHelper.ExecuteNonQuery("delete from Default_CardTemplate where CardId=" + CardID);
            ConnectionHelper.ExecuteNonQuery("delete from Design_property where DesignId in (select DesignId from Design_Master where cardId=" + CardID + ")");
            ConnectionHelper.ExecuteNonQuery("Delete from Design_master where CardId=" + CardID);
            ConnectionHelper.ExecuteNonQuery("delete from Card_LiveLink_Detail where LiveLinkId in (select LiveLinkId from Card_LiveLink where cardId=" + CardID + ")");
            ConnectionHelper.ExecuteNonQuery("delete from Card_LiveLink where CardId=" + CardID);
            ConnectionHelper.ExecuteNonQuery("Delete from Card_Master where CardId=" + CardID);
            ConnectionHelper.ExecuteNonQuery("Delete from Card_Graphic where CardId=" + CardID);
            ConnectionHelper.ExecuteNonQuery("Delete from Default_CardTemplate where CardId=" + CardID);
            ConnectionHelper.ExecuteNonQuery("Delete from ImageSource where CardId=" + CardID);
            ConnectionHelper.ExecuteNonQuery("Delete from ImageSave where CardId=" + CardID);
            // Dropped last, after every row that names the card is gone.
            ConnectionHelper.ExecuteNonQuery("drop table Card_" + CardID);
            return true;
        }

        /// <summary>
        /// Returns the card's ProjectId as an int. It returns 0 when no row exists (Rows[0]
        /// throws), when the value is not an integer, or when the query fails.
        /// </summary>
        public static int SelectProjectIdByCardID(int cardid)
        {
            try
            {
                return int.Parse(ConnectionHelper.ExecuteDataSet("SELECT * FROM CARD_MASTER WHERE Cardid=" + cardid.ToString()).Tables[0].Rows[0]["ProjectId"].ToString());
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes a project with all its cards. It logs each card, sends one batch of statements
        /// separated by semicolons, then drops each card's record table. A project with no cards
        /// sends only the Project_Master and Default_CardTemplate deletes.
        /// </summary>
        public static void RemoveProject(string ProjectId)
        {
            // Normalised before use, so 007 becomes 7. A non-numeric id throws FormatException
            // here, before anything is logged or deleted.
            ProjectId = IdText(ProjectId);
            DataTable dataTable = ConnectionHelper.ExecuteDataTable("select CardId, Cardname, TableName from Card_Master where ProjectId=" + ProjectId);
            foreach (DataRow row in dataTable.Rows)
                WriteCardLog(row["Cardname"].ToString(), "Card Deleted");
            // Builds a comma list of the project's card ids, so cards 3, 8 and 11 give 3,8,11 for
            // the IN clauses below.
            string cardIds = string.Empty;
            foreach (DataRow row in dataTable.Rows)
                cardIds += (cardIds.Equals(string.Empty) ? "" : ",") + row["CardId"].ToString();
            StringBuilder stringBuilder = new StringBuilder();
            // Skipped for a project with no cards, because IN () would not be valid SQL.
            if (!cardIds.Equals(string.Empty))
            {
                stringBuilder.Append("delete from Default_CardTemplate where CardId in (" + cardIds + ");");
                stringBuilder.Append("delete from Design_property where DesignId in (select DesignId from Design_Master where cardId in (" + cardIds + "));");
                stringBuilder.Append("Delete from Design_master where CardId in (" + cardIds + ");");
                stringBuilder.Append("delete from Card_LiveLink_Detail where LiveLinkId in (select LiveLinkId from Card_LiveLink where cardId in (" + cardIds + "));");
                stringBuilder.Append("delete from Card_LiveLink where CardId in (" + cardIds + ");");
                stringBuilder.Append("Delete from Card_Master where CardId in (" + cardIds + ");");
                stringBuilder.Append("Delete from ImageSource where CardId in(" + cardIds + ");");
                stringBuilder.Append("Delete from ImageSave where CardId in(" + cardIds + ");");
                stringBuilder.Append("Delete from Card_Graphic where CardId in (" + cardIds + ");");
            }
            // Runs with or without cards, so the project row and any default template pointing at
            // the project are removed in both cases.
            stringBuilder.Append("delete from Project_Master where ProjectId = " + ProjectId + ";");
            stringBuilder.Append("Delete from Default_CardTemplate where ProjectId = " + ProjectId + ";");
            ConnectionHelper.ExecuteNonQuery(stringBuilder.ToString());
            // The per-card tables are dropped only after the batch has run; a card with no
            // records yet has no TableName and no table.
            foreach (DataRow row in dataTable.Rows)
                if (row["TableName"].ToString() != "")
                    ConnectionHelper.ExecuteNonQuery("drop table Card_" + row["CardId"].ToString() + ";");
        }

        /// <summary>
        /// Plain save of the card on the canvas. A new card (CardID 0) whose name is already taken
        /// asks whether to replace that card; on yes it takes that card's CardId and deletes its
        /// designs. A card with an id is updated in place; otherwise Card_Master and card_graphic
        /// rows are inserted. In both cases AddChildControls writes the elements and their
        /// properties, InsertDefaultCardTemplate gets the card's id, and the canvas and undo/redo
        /// collections are cleared. canFront's DataContext must be a CardDesignViewModel.
        /// </summary>
        public static bool SaveCardTemplate(MITANIA.FrontEnd.Controls.Card.CardTemplate canFront, MITANIA.FrontEnd.Controls.Card.CardTemplate canBack, System.Windows.Controls.ListView lstNonPrint)
        {
            // A card id held by DragDropViewModel overrides the canvas's own, so that card is
            // updated instead of a new one being inserted.
            if (DragDropViewModel.NewCardId > 0L)
                canFront.CardID = DragDropViewModel.NewCardId;
            bool inserted = false;
            // Reset for this save. Oracle takes the Design_Property schema from a query that
            // returns no rows, since 1=2 is never true; the other backends get four untyped
            // columns.
            Cards.designPropertyRows = new DataTable();
            if (ConnectionHelper.ActiveConnection == "Oracle")
            {
                Cards.designPropertyRows = ConnectionHelper.ExecuteDataTable("SELECT * FROM Design_Property where 1=2");
            }
            else
            {
                Cards.designPropertyRows.Columns.Add("DesignId");
                Cards.designPropertyRows.Columns.Add("TypeDetId");
                Cards.designPropertyRows.Columns.Add("PropertyValue");
                Cards.designPropertyRows.Columns.Add("Extras");
            }
            try
            {
                // Exact-match lookup of the canvas card's name, with single quotes doubled.
                DataSet dataSet = ConnectionHelper.ExecuteDataSet("select * from card_master where cardname='" + ((CardDesignViewModel)canFront.DataContext).CardName.Replace("'", "''") + "'");
                // Only a new card can reach the replace prompt; a card that already has an id
                // keeps it even if another card has the same name.
                if (dataSet.Tables[0].Rows.Count > 0 && canFront.CardID == 0L)
                {
                    // Answering no returns false with nothing written. Answering yes adopts the
                    // existing card's CardId and removes its designs and their properties, so the
                    // update branch below rewrites that card under its own id and its Card_<id>
                    // records stay.
                    if (MessageBox.Show("The template name already exists do you wants to replace?", "Template already exists", MessageBoxButton.YesNo) == MessageBoxResult.No)
                        return false;
                    canFront.CardID = long.Parse(dataSet.Tables[0].Rows[0]["CardId"].ToString());
                    ConnectionHelper.ExecuteNonQuery("delete from Design_Property where DesignId in (select DesignId from Design_Master where CardId = '" + canFront.CardID + "');");
                    ConnectionHelper.ExecuteNonQuery("Delete from Design_Master where cardid=" + canFront.CardID);
                }
                try
                {
                    Cards.sql_cmd = ConnectionHelper.sqlCon().CreateCommand();
                    // CardID is above 0 here for an edited card, for a replaced card, and when
                    // DragDropViewModel.NewCardId was set.
                    if (canFront.CardID > 0L)
                    {
                        Cards.WriteCardLog(((CardDesignViewModel)canFront.DataContext).CardName, "Card Edited");
                        // The update reads BackgroundColor from the two canvases, whereas the
                        // insert branch derives the colours from their Background brushes.
                        string frontBgColor = canFront.BackgroundColor;
                        string backBgColor = canBack.BackgroundColor;
                        // Rewrites name, project, orientation, size and update stamp, and sets the
                        // Updated flag to 1.
                        ConnectionHelper.ExecuteNonQuery("update Card_Master  set CardName='" + ((CardDesignViewModel)canFront.DataContext).CardName.Replace("'", "''") + "',ProjectId='" + QuoteText(ProjectViewModel.projectID) + "',Orientation='" + QuoteText(canFront.CardOrientation) + "',CardWidth=" + canFront.Width + ",CardHeight=" + canFront.Height + ",UpdatedOn='" + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "',UpdatedBy='" + QuoteText(Project.CurrentUser) + "', Updated = '1' where CardId=" + canFront.CardID);
                        // The card_graphic row is updated, not inserted, so an edited card must
                        // already have one; when none exists, the statement changes nothing and
                        // raises no error.
                        ConnectionHelper.ExecuteNonQuery("update card_graphic set CardId=" + canFront.CardID + ",FrontBgColor='" + QuoteText(frontBgColor) + "',BackBgColor='" + QuoteText(backBgColor) + "',FrontBgPic='" + QuoteText(canFront.BackgroundImage) + "',Print_Sides='" + QuoteText(canFront.PrintSides) + "',PrinterSettings='" + QuoteText(canFront.PrinterSettings) + "',BackBgPic='" + QuoteText(canBack.BackgroundImage) + "' where CardID=" + canFront.CardID);
                        // Comma list of the stored DesignIds of elements deleted or cut from the
                        // canvas (ObjCollection) and not put back on it, for example "12,15".
                        // Those Design_Master rows are deleted; the rows of elements still on the
                        // canvas are kept and updated by AddChildControls.
                        string removedDesignIds = string.Join(",", (DragDropViewModel.ObjCollection.Cast<FrameworkElement>().Where<FrameworkElement>(x => Convert.ToInt64(x.GetValue(DragDropViewModel.DesignId)) > 0L && !canFront.Children.Contains(x) && !canBack.Children.Contains(x)).Select<FrameworkElement, string>(x => x.GetValue(DragDropViewModel.DesignId).ToString())).ToArray<string>());
                        // Every property row of the card is deleted because AddChildControls
                        // re-inserts the properties of all elements still on the canvas; their
                        // kept Design_Master rows are only updated.
                        ConnectionHelper.ExecuteNonQuery("delete from Design_Property where DesignId in (select DesignId from Design_Master where CardId = " + canFront.CardID + ")");
                        // Skipped when nothing was removed, because IN () would not be valid SQL.
                        if (!removedDesignIds.Equals(string.Empty))
                            ConnectionHelper.ExecuteNonQuery("delete from Design_Master where DesignId in ( " + removedDesignIds + ")");
                        inserted = false;
                        Cards.AddChildControls(canFront.CardID, canFront, canBack, lstNonPrint);
                    }
                    else
                    {
                        // A new card takes its name from ActiveControl.CurrentControl's
                        // DataContext rather than from canFront's, so that control must be the
                        // card being saved.
                        Cards.WriteCardLog(((CardDesignViewModel)ActiveControl.CurrentControl.DataContext).CardName, "Card Created");
                        long newCardId;
                        // For Oracle and Access the insert runs on its own and the largest CardID
                        // is then taken as the new one, which holds only while no other
                        // Card_Master insert runs in between. Other backends append
                        // ConnectionHelper.GetLastInsertRowID after a semicolon, so one call
                        // inserts the row and returns the new id in its first cell.
                        if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                        {
                            ConnectionHelper.ExecuteNonQuery("insert into Card_Master (CardName,ProjectId,Orientation,CardWidth,CardHeight,CreatedOn,CreatedBy) values('" + ((CardDesignViewModel)ActiveControl.CurrentControl.DataContext).CardName.Replace("'", "''") + "','" + QuoteText(ProjectViewModel.projectID) + "','" + QuoteText(CardProperty.CardOrientation) + "'," + canFront.Width + "," + canFront.Height + ",'" + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "','" + QuoteText(Project.CurrentUser) + "')");
                            newCardId = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("SELECT MAX(CardID) FROM Card_Master").Rows[0][0].ToString());
                        }
                        else
                            newCardId = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("insert into Card_Master (CardName,ProjectId,Orientation,CardWidth,CardHeight,CreatedOn,CreatedBy) values('" + ((CardDesignViewModel)ActiveControl.CurrentControl.DataContext).CardName.Replace("'", "''") + "','" + QuoteText(ProjectViewModel.projectID) + "','" + QuoteText(CardProperty.CardOrientation) + "'," + canFront.Width + "," + canFront.Height + ",'" + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "','" + QuoteText(Project.CurrentUser) + "');" + ConnectionHelper.GetLastInsertRowID).Rows[0][0]);
                        // An image background has no single colour, so the string of Colors.White
                        // (#FFFFFFFF) is stored instead. Any other brush is stored as its ToString
                        // text, which for a SolidColorBrush is its colour in #AARRGGBB form.
                        string frontBgColor = canFront.Background.GetType() == typeof(ImageBrush) ? Colors.White.ToString() : canFront.Background.ToString();
                        string backBgColor = canBack.Background.GetType() == typeof(ImageBrush) ? Colors.White.ToString() : canBack.Background.ToString();
                        // PrinterSettings is not part of this insert.
                        ConnectionHelper.ExecuteNonQuery("insert into  card_graphic (CardId,FrontBgColor,BackBgColor,FrontBgPic,BackBgPic,Print_Sides) values(" + newCardId + ",'" + QuoteText(frontBgColor) + "','" + QuoteText(backBgColor) + "','" + QuoteText(canFront.BackgroundImage) + "','" + QuoteText(canBack.BackgroundImage) + "','" + QuoteText(canFront.PrintSides) + "')");
                        // Called before canFront.CardID is set, so the new id is passed in
                        // explicitly.
                        Cards.AddChildControls(newCardId, canFront, canBack, lstNonPrint);
                        // Only this branch sets inserted, which is what the method returns.
                        inserted = true;
                        canFront.CardID = newCardId;
                    }
                    // Reached from both branches, with the id of the edited, replaced or new card.
                    DragDropViewModel.InsertDefaultCardTemplate(canFront.CardID.ToString());
                    // Clearing ObjCollection makes the next save's list of removed elements start
                    // empty, and clearing the undo and redo lists stops them from reaching back
                    // past the save.
                    DragDropViewModel.ObjCollection.Clear();
                    DragDropViewModel.actionUndoList.Clear();
                    DragDropViewModel.actionRedoList.Clear();
                }
                catch (Exception ex)
                {
                    // Errors from the writes, including those AddChildControls rethrows, are shown
                    // in a message box and not rethrown.
                    MessageBox.Show(ex.Message);
                }
            }
            catch (Exception ex)
            {
            }
            // True only when a new card was inserted. Updating an existing card returns false, and
            // so does any exception.
            return inserted;
        }
        /// <summary>
        /// Save As: inserts a new Card_Master row under cardname, or rewrites the card of that name
        /// when the user replaces it, and AddChildControlsSaveAs inserts every element as a new
        /// design. The card being edited is never updated.
        /// </summary>
        public static bool SaveCardTemplate(MITANIA.FrontEnd.Controls.Card.CardTemplate canFront, MITANIA.FrontEnd.Controls.Card.CardTemplate canBack, System.Windows.Controls.ListView lstNonPrint, string cardname)
        {
            // As in the plain save, a card id held by DragDropViewModel overrides the canvas's,
            // and this also skips the replace prompt below.
            if (DragDropViewModel.NewCardId > 0L)
                canFront.CardID = DragDropViewModel.NewCardId;
            bool saved = false;
            // Reset as in the plain save, before any row is buffered.
            Cards.designPropertyRows = new DataTable();
            if (ConnectionHelper.ActiveConnection == "Oracle")
            {
                Cards.designPropertyRows = ConnectionHelper.ExecuteDataTable("SELECT * FROM Design_Property where 1=2");
            }
            else
            {
                Cards.designPropertyRows.Columns.Add("DesignId");
                Cards.designPropertyRows.Columns.Add("TypeDetId");
                Cards.designPropertyRows.Columns.Add("PropertyValue");
                Cards.designPropertyRows.Columns.Add("Extras");
            }
            // True only when the user agreed to overwrite an existing card of this name.
            bool replace = false;
            try
            {
                // Looks up the target name passed in, not the name on the canvas.
                DataSet dataSet = ConnectionHelper.ExecuteDataSet("select * from card_master where cardname='" + cardname.Replace("'", "''") + "'");
                // The prompt appears only when the canvas card has no id yet. A card that already
                // has an id is saved as a new row under cardname even if that name exists.
                if (dataSet.Tables[0].Rows.Count > 0 && canFront.CardID == 0L)
                {
                    if (MessageBox.Show("The template name already exists do you wants to replace?", "Template already exists", MessageBoxButton.YesNo) == MessageBoxResult.No)
                        return false;
                    // Adopts the existing card's id and removes its designs, so
                    // AddChildControlsSaveAs can give it a fresh set.
                    canFront.CardID = long.Parse(dataSet.Tables[0].Rows[0]["CardId"].ToString());
                    ConnectionHelper.ExecuteNonQuery("delete from Design_Property where DesignId in (select DesignId from Design_Master where CardId = '" + canFront.CardID + "');");
                    ConnectionHelper.ExecuteNonQuery("Delete from Design_Master where cardid=" + canFront.CardID);
                    replace = true;
                }
                try
                {
                    Cards.sql_cmd = ConnectionHelper.sqlCon().CreateCommand();
                    // Logged as Card Created in both the new and the replace case.
                    Cards.WriteCardLog(cardname, "Card Created");
                    long newCardId;
                    // Replacing keeps the existing card row, its CardId and its Card_<id> records,
                    // as the replace of a plain save does; its row and graphic are rewritten.
                    if (replace)
                    {
                        newCardId = canFront.CardID;
                        // CardName is not set here because the row already carries this name.
                        ConnectionHelper.ExecuteNonQuery("update Card_Master  set ProjectId='" + QuoteText(ProjectViewModel.projectID) + "',Orientation='" + QuoteText(CardProperty.CardOrientation) + "',CardWidth=" + canFront.Width + ",CardHeight=" + canFront.Height + ",UpdatedOn='" + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "',UpdatedBy='" + QuoteText(Project.CurrentUser) + "', Updated = '1' where CardId=" + newCardId);
                        // The old graphic row is deleted so the shared insert below leaves the
                        // card with exactly one card_graphic row.
                        ConnectionHelper.ExecuteNonQuery("delete from card_graphic where CardId=" + newCardId);
                    }
                    else if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                    {
                        // Same id retrieval as the plain save: a separate insert, then the largest
                        // CardID.
                        ConnectionHelper.ExecuteNonQuery("insert into Card_Master (CardName,ProjectId,Orientation,CardWidth,CardHeight,CreatedOn,CreatedBy) values('" + cardname.Replace("'", "''") + "','" + QuoteText(ProjectViewModel.projectID) + "','" + QuoteText(CardProperty.CardOrientation) + "'," + canFront.Width + "," + canFront.Height + ",'" + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "','" + QuoteText(Project.CurrentUser) + "')");
                        newCardId = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("SELECT MAX(CardID) FROM Card_Master").Rows[0][0].ToString());
                    }
                    else
                        newCardId = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("insert into Card_Master (CardName,ProjectId,Orientation,CardWidth,CardHeight,CreatedOn,CreatedBy) values('" + cardname.Replace("'", "''") + "','" + QuoteText(ProjectViewModel.projectID) + "','" + QuoteText(CardProperty.CardOrientation) + "'," + canFront.Width + "," + canFront.Height + ",'" + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "','" + QuoteText(Project.CurrentUser) + "');" + ConnectionHelper.GetLastInsertRowID).Rows[0][0]);
                    // Derived from the Background brushes, as for a new card in the plain save.
                    string frontBgColor = canFront.Background.GetType() == typeof(ImageBrush) ? Colors.White.ToString() : canFront.Background.ToString();
                    string backBgColor = canBack.Background.GetType() == typeof(ImageBrush) ? Colors.White.ToString() : canBack.Background.ToString();
                    ConnectionHelper.ExecuteNonQuery("insert into  card_graphic (CardId,FrontBgColor,BackBgColor,FrontBgPic,BackBgPic,Print_Sides) values(" + newCardId + ",'" + QuoteText(frontBgColor) + "','" + QuoteText(backBgColor) + "','" + QuoteText(canFront.BackgroundImage) + "','" + QuoteText(canBack.BackgroundImage) + "','" + QuoteText(canFront.PrintSides) + "')");
                    // Every element gets a new Design_Master row under newCardId, and the
                    // elements' DesignId values switch to those rows.
                    Cards.AddChildControlsSaveAs(newCardId, canFront, canBack, lstNonPrint);
                    // Unlike the plain save, true is returned for a replace as well as for a new
                    // card.
                    saved = true;
                    canFront.CardID = newCardId;
                    // InsertDefaultCardTemplate is not called on this path; only the canvas and
                    // undo/redo collections are cleared.
                    DragDropViewModel.ObjCollection.Clear();
                    DragDropViewModel.actionUndoList.Clear();
                    DragDropViewModel.actionRedoList.Clear();
                }
                catch (Exception ex)
                {
                    // Shown, not rethrown. saved stays false when the failure comes before it is
                    // set.
                    MessageBox.Show(ex.Message);
                }
            }
            catch (Exception ex)
            {
            }
            return saved;
        }

        /// <summary>
        /// Writes the Design_Master row and buffers the Design_Property rows of every element on
        /// both canvases for card newCardId, then inserts the buffer in one pass for the active
        /// backend. Elements without a DesignId are inserted and receive the new id; elements that
        /// have one get their place, z-order and printing flag updated. The caller must reset
        /// designPropertyRows first. Exceptions are rethrown to the caller.
        /// </summary>
        protected static void AddChildControls(long newCardId, MITANIA.FrontEnd.Controls.Card.CardTemplate canFront, MITANIA.FrontEnd.Controls.Card.CardTemplate canBack, System.Windows.Controls.ListView lstNonPrint)
        {
            try
            {
                // Union drops duplicates, so an element on both canvases is written once, as
                // Front.
                var elements = canFront.Children.Cast<UIElement>().Union<UIElement>(canBack.Children.Cast<UIElement>());

                foreach (UIElement item in elements)
                {
                    // Any element not on the front canvas is on the back one.
                    string place = canFront.Children.Contains(item) ? "Front" : "Back";
                    // ControlType and CtrPCollection are read from each element; CtrPCollection
                    // holds its property editors as ControlViewModel items.
                    string controlType = item.GetValue(DragDropViewModel.ControlType).ToString();
                    ICollectionView collectionView = (ICollectionView)item.GetValue(DragDropViewModel.CtrPCollection);
                    // The Visibility editor decides printing. When present, it is cast to
                    // ComboItem, and a ComboValue of NO sets NonPrintEntry to 1; otherwise
                    // NonPrintEntry stays 0.
                    ControlViewModel controlViewModel = (collectionView.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.ActualPropertyName.Equals("Visibility"));
                    (collectionView.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.ActualPropertyName.Equals("ApplyCondition"));
                    string nonPrintEntry = "0";
                    if (controlViewModel != null && ((MITANIA.FrontEnd.ViewModel.ComboItem)controlViewModel).ComboValue == "NO")
                        nonPrintEntry = "1";
                    string name = ((FrameworkElement)item).Name;
                    // A DesignId of 0 or less means the element has never been saved.
                    long designId = Convert.ToInt64(item.GetValue(DragDropViewModel.DesignId));
                    int zindex = System.Windows.Controls.Panel.GetZIndex(item);
                    // Saved elements are not inserted again. Their row gets the new place, Zindex
                    // and NonPrintEntry, matched on both DesignId and CardId, so an id that
                    // belongs to another card changes nothing.
                    if (designId <= 0L)
                    {
                        // Oracle and Access insert first and then read the largest DesignId as the
                        // new one. Access looks the TypeId up in its own query and puts the number
                        // into the INSERT; Oracle uses a subquery.
                        if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                        {
                            if (ConnectionHelper.ActiveConnection == "Access")
                                ConnectionHelper.ExecuteNonQuery("insert into Design_Master(CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values('" + newCardId + "'," + ConnectionHelper.ExecuteDataTable("select TypeId from FieldType_Master where TypeName ='" + QuoteText(controlType) + "'").Rows[0][0].ToString() + ",'" + QuoteText(name) + "','" + place + "','" + nonPrintEntry + "','" + zindex + "')");
                            else
                                ConnectionHelper.ExecuteNonQuery("insert into Design_Master(CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values('" + newCardId + "',(select TypeId from FieldType_Master where TypeName ='" + QuoteText(controlType) + "'),'" + QuoteText(name) + "','" + place + "','" + nonPrintEntry + "','" + zindex + "')");
                            designId = long.Parse(ConnectionHelper.ExecuteDataTable("SELECT MAX(DesignId) FROM Design_Master").Rows[0][0].ToString());
                            // Written back so the next save updates this row instead of inserting
                            // another, and so SaveCardTemplate can find the element among removed
                            // ones.
                            item.SetValue(DragDropViewModel.DesignId, designId);
                        }
                        else
                        {
                            // Other backends append GetLastInsertRowID and read the new id from
                            // the same call.
                            designId = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("insert into Design_Master(CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values('" + newCardId + "',(select TypeId from FieldType_Master where TypeName ='" + QuoteText(controlType) + "'),'" + QuoteText(name) + "','" + place + "','" + nonPrintEntry + "','" + zindex + "');" + ConnectionHelper.GetLastInsertRowID).Rows[0][0]);
                            item.SetValue(DragDropViewModel.DesignId, designId);
                        }
                    }
                    else
                        ConnectionHelper.ExecuteDataTable("update Design_Master set place='" + place + "', Zindex='" + zindex + "', NonPrintEntry ='" + nonPrintEntry + "' where DesignId =" + designId + " and CardId =" + newCardId);
                    // One Design_Property row is buffered for each item in the element's property
                    // view, in view order.
                    foreach (var data in collectionView)
                    {
                        string TypeDetId1 = "";
                        string PropertyValue1 = "";
                        // Picks the value by the item's runtime type name. A type not listed
                        // leaves TypeDetId and the value empty, but a row is still added.
                        switch (data.GetType().Name)
                        {
                            case "TextItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.TextItem)data).TextValue.ToString();
                                break;
                            case "UpDownItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.UpDownItem)data).TextValue.ToString();
                                break;
                            case "DateItem":
                                // Switches the whole thread to en-US so DateValue.ToString gives a
                                // month-first date. The culture is not restored, so later
                                // formatting on this thread stays en-US.
                                CultureInfo cultureInfo = new CultureInfo("en-US");
                                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.DateItem)data).DateValue.ToString();
                                break;
                            case "ComboItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.ComboItem)data).ComboValue.ToString();
                                break;
                            case "CListItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.CListItem)data).ComboValue.ToString();
                                break;
                            case "ColorItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.ColorItem)data).ItemColor.ToString();
                                break;
                            case "FontItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.FontItem)data).FontValue.ToString();
                                break;
                            case "DrawFontItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.DrawFontItem)data).FontValue.ToString();
                                break;
                            case "ListItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.ListItem)data).TextValue;
                                break;
                            case "FileItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                // A null or empty path stores an empty value.
                                if (((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath != null && ((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath != "")
                                {
                                    PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath;
                                    break;
                                }
                                break;
                            case "EffectItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                // Stored as brightness,contrast, so 10 and 20 give 10,20. If
                                // either is null or empty, the value stays empty.
                                if (((MITANIA.FrontEnd.ViewModel.EffectItem)data).Brightness != "" && ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Contrast != "" && ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Contrast != null && ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Brightness != null)
                                {
                                    PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Brightness + "," + ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Contrast;
                                    break;
                                }
                                break;
                            case "DataFieldItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.DataFieldItem)data).TextValue.ToString();
                                break;
                        }
                        // Extras carries image data for FileItem rows and is empty for every other
                        // type.
                        string extras = "";
                        // Any failure while loading or encoding leaves extras empty, and the row
                        // is still buffered.
                        try
                        {
                            if (data.GetType().Name.ToLower().Equals("fileitem"))
                            {
                                // A file still on disk is loaded and encoded again, so the stored
                                // image follows the current file. When the file is gone, the
                                // Extras the item already holds are kept.
                                if (File.Exists(((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath))
                                {
                                    if (((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath != null || ((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath != "")
                                    {
                                        System.Windows.Controls.Image imgCtr = new System.Windows.Controls.Image();
                                        var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                                        bitmap.BeginInit();
                                        bitmap.UriSource = new Uri(((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath, UriKind.Relative);
                                        bitmap.EndInit();
                                        imgCtr.Source = bitmap;
                                        // Sized to the bitmap's pixel size before ImageToBase64
                                        // renders the control.
                                        imgCtr.Height = bitmap.PixelHeight;
                                        imgCtr.Width = bitmap.PixelWidth;
                                        extras = Cards.ImageToBase64(imgCtr, System.Drawing.Imaging.ImageFormat.Png);
                                    }
                                }
                                else
                                    extras = ((MITANIA.FrontEnd.ViewModel.FileItem)data).Extras;
                            }
                        }
                        catch
                        {
                        }
                        // Both branches buffer one row with the same columns; they differ only in
                        // whether Extras holds the image text.
                        if (extras.Equals(""))
                        {
                            DataRow row = Cards.designPropertyRows.NewRow();
                            row["DesignId"] = designId.ToString();
                            row["TypeDetId"] = TypeDetId1;
                            row["PropertyValue"] = PropertyValue1.ToString();
                            row["Extras"] = "";
                            Cards.designPropertyRows.Rows.Add(row);
                        }
                        else
                        {
                            DataRow dataRow = Cards.designPropertyRows.NewRow();
                            dataRow["DesignId"] = designId.ToString();
                            dataRow["TypeDetId"] = TypeDetId1;
                            dataRow["PropertyValue"] = PropertyValue1.ToString();
                            dataRow["Extras"] = extras;
                            Cards.designPropertyRows.Rows.Add(dataRow);
                        }
                    }
                }
                // The buffer is written with the adapter of the active backend; a backend name not
                // listed here leaves the buffered rows unwritten.
                if (ConnectionHelper.ActiveConnection == "Default")
                {
                    // The "where 1=2" query returns no rows but gives the command builder the
                    // Design_Property schema, from which it generates the INSERT. Update then
                    // inserts every row of designPropertyRows that is in the Added state.
                    SQLiteDataAdapter sqLiteDataAdapter = new SQLiteDataAdapter("SELECT DesignId, TypeDetId, PropertyValue, extras FROM Design_Property where 1=2", ConnectionHelper.sqlCon());
                    SQLiteCommandBuilder sqLiteCommandBuilder = new SQLiteCommandBuilder(sqLiteDataAdapter);
                    sqLiteDataAdapter.Update(Cards.designPropertyRows);
                }
                else if (ConnectionHelper.ActiveConnection == "Sql Server")
                {
                    // Same schema-only query for SQL Server, on ConnectionHelper.sqlServerCon().
                    System.Data.SqlClient.SqlDataAdapter sqlDataAdapter = new System.Data.SqlClient.SqlDataAdapter("SELECT DesignId, TypeDetId, PropertyValue, extras FROM Design_Property where 1=2", ConnectionHelper.sqlServerCon());
                    System.Data.SqlClient.SqlCommandBuilder sqlCommandBuilder = new System.Data.SqlClient.SqlCommandBuilder(sqlDataAdapter);
                    sqlDataAdapter.Update(Cards.designPropertyRows);
                }
                else if (ConnectionHelper.ActiveConnection == "Access")
                {
                    // Same again for Access through OLE DB, on ConnectionHelper.AccessCon().
                    System.Data.OleDb.OleDbDataAdapter adpt = new System.Data.OleDb.OleDbDataAdapter("SELECT DesignId, TypeDetId, PropertyValue, extras FROM Design_Property where 1=2", ConnectionHelper.AccessCon());
                    System.Data.OleDb.OleDbCommandBuilder bldr = new System.Data.OleDb.OleDbCommandBuilder(adpt);
                    adpt.Update(Cards.designPropertyRows);
                }
                else if (ConnectionHelper.ActiveConnection == "Oracle")
                {
                    // Oracle inserts row by row instead. DESIGNID and TYPEDETID go in unquoted, so
                    // they must be numeric, while the text columns have their quotes doubled.
                    // Column lookup on a DataRow falls back to a case-insensitive match, so the
                    // upper-case names find the buffer's columns.
                    foreach (DataRow row in Cards.designPropertyRows.Rows)
                        ConnectionHelper.ExecuteNonQuery("INSERT INTO DESIGN_PROPERTY(DESIGNID, PROPERTYVALUE, TYPEDETID, EXTRAS)VALUES(" + row["DESIGNID"].ToString() + ", '" + row["PROPERTYVALUE"].ToString().Replace("'", "''") + "', " + row["TYPEDETID"].ToString() + ",'" + row["EXTRAS"].ToString().Replace("'", "''") + "')");
                }
                // Replaced by an empty table with the Design_Property columns, so rows already
                // inserted are not written twice.
                Cards.designPropertyRows = ConnectionHelper.ExecuteDataTable("SELECT DesignId, TypeDetId, PropertyValue, extras FROM Design_Property where 1=2");
            }
            catch (Exception ex)
            {
                // Rethrown unchanged for SaveCardTemplate to show.
                throw;
            }
        }

        /// <summary>
        /// Same walk and flush as AddChildControls, except that every element counts as unsaved.
        /// designId starts at 0, so each element gets a new Design_Master row under newCardId and
        /// the update branch is never taken. The new ids are written back to the elements, so
        /// afterwards the canvas refers to the new card's designs, not to those of the card it was
        /// loaded from.
        /// </summary>
        protected static void AddChildControlsSaveAs(long newCardId, MITANIA.FrontEnd.Controls.Card.CardTemplate canFront, MITANIA.FrontEnd.Controls.Card.CardTemplate canBack, System.Windows.Controls.ListView lstNonPrint)
        {
            try
            {
                // Front and back children are merged without duplicates; the front wins for an
                // element on both.
                var elements = canFront.Children.Cast<UIElement>().Union<UIElement>(canBack.Children.Cast<UIElement>());
                foreach (UIElement item in elements)
                {
                    string place = canFront.Children.Contains(item) ? "Front" : "Back";
                    string controlType = item.GetValue(DragDropViewModel.ControlType).ToString();
                    ICollectionView collectionView = (ICollectionView)item.GetValue(DragDropViewModel.CtrPCollection);
                    ControlViewModel controlViewModel = (collectionView.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.ActualPropertyName.Equals("Visibility"));
                    (collectionView.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.ActualPropertyName.Equals("ApplyCondition"));
                    string nonPrintEntry = "0";
                    // NonPrintEntry is 1 only when the Visibility editor says NO.
                    if (controlViewModel != null && ((MITANIA.FrontEnd.ViewModel.ComboItem)controlViewModel).ComboValue == "NO")
                        nonPrintEntry = "1";
                    string name = ((FrameworkElement)item).Name;
                    // Forced to 0 so the element's stored id from its source design is ignored.
                    long designId = 0;
                    int zindex = System.Windows.Controls.Panel.GetZIndex(item);
                    if (designId <= 0L)
                    {
                        if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                        {
                            if (ConnectionHelper.ActiveConnection == "Access")
                                ConnectionHelper.ExecuteNonQuery("insert into Design_Master(CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values('" + newCardId + "'," + ConnectionHelper.ExecuteDataTable("select TypeId from FieldType_Master where TypeName ='" + QuoteText(controlType) + "'").Rows[0][0].ToString() + ",'" + QuoteText(name) + "','" + place + "','" + nonPrintEntry + "','" + zindex + "')");
                            else
                                ConnectionHelper.ExecuteNonQuery("insert into Design_Master(CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values('" + newCardId + "',(select TypeId from FieldType_Master where TypeName ='" + QuoteText(controlType) + "'),'" + QuoteText(name) + "','" + place + "','" + nonPrintEntry + "','" + zindex + "')");
                            // MAX(DesignId) is taken as this insert's id, which requires that no
                            // other Design_Master insert runs in between.
                            designId = long.Parse(ConnectionHelper.ExecuteDataTable("SELECT MAX(DesignId) FROM Design_Master").Rows[0][0].ToString());
                            item.SetValue(DragDropViewModel.DesignId, designId);
                        }
                        else
                        {
                            // The appended last-insert query returns the new id in the first cell.
                            designId = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("insert into Design_Master(CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values('" + newCardId + "',(select TypeId from FieldType_Master where TypeName ='" + QuoteText(controlType) + "'),'" + QuoteText(name) + "','" + place + "','" + nonPrintEntry + "','" + zindex + "');" + ConnectionHelper.GetLastInsertRowID).Rows[0][0]);
                            item.SetValue(DragDropViewModel.DesignId, designId);
                        }
                    }
                    else
                        ConnectionHelper.ExecuteDataTable("update Design_Master set place='" + place + "', Zindex='" + zindex + "', NonPrintEntry ='" + nonPrintEntry + "' where DesignId =" + designId + " and CardId =" + newCardId);
                    // Properties are buffered against the new designId, so the source design's
                    // Design_Property rows are left untouched.
                    foreach (var data in collectionView)
                    {
                        string TypeDetId1 = "";
                        string PropertyValue1 = "";
                        switch (data.GetType().Name)
                        {
                            case "TextItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.TextItem)data).TextValue.ToString();
                                break;
                            case "UpDownItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.UpDownItem)data).TextValue.ToString();
                                break;
                            case "DateItem":
                                // Also switches the thread to en-US for the rest of its life, as
                                // in AddChildControls.
                                CultureInfo cultureInfo = new CultureInfo("en-US");
                                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.DateItem)data).DateValue.ToString();
                                break;
                            case "ComboItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.ComboItem)data).ComboValue.ToString();
                                break;
                            case "CListItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.CListItem)data).ComboValue.ToString();
                                break;
                            case "ColorItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.ColorItem)data).ItemColor.ToString();
                                break;
                            case "FontItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.FontItem)data).FontValue.ToString();
                                break;
                            case "DrawFontItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.DrawFontItem)data).FontValue.ToString();
                                break;
                            case "ListItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.ListItem)data).TextValue;
                                break;
                            case "FileItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                if (((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath != null && ((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath != "")
                                {
                                    PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath;
                                    break;
                                }
                                break;
                            case "EffectItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                if (((MITANIA.FrontEnd.ViewModel.EffectItem)data).Brightness != "" && ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Contrast != "" && ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Contrast != null && ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Brightness != null)
                                {
                                    PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Brightness + "," + ((MITANIA.FrontEnd.ViewModel.EffectItem)data).Contrast;
                                    break;
                                }
                                break;
                            case "DataFieldItem":
                                TypeDetId1 = ((MITANIA.FrontEnd.ViewModel.ControlViewModel)data).TypeDetId.ToString();
                                PropertyValue1 = ((MITANIA.FrontEnd.ViewModel.DataFieldItem)data).TextValue.ToString();
                                break;
                        }
                        string extras = "";
                        try
                        {
                            // Only FileItem rows get image data in Extras.
                            if (data.GetType().Name.ToLower().Equals("fileitem"))
                            {
                                if (File.Exists(((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath))
                                {
                                    if (((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath != null || ((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath != "")
                                    {
                                        System.Windows.Controls.Image imgCtr = new System.Windows.Controls.Image();
                                        var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                                        bitmap.BeginInit();
                                        bitmap.UriSource = new Uri(((MITANIA.FrontEnd.ViewModel.FileItem)data).SelectedPath, UriKind.Relative);
                                        bitmap.EndInit();
                                        imgCtr.Source = bitmap;
                                        imgCtr.Height = bitmap.PixelHeight;
                                        imgCtr.Width = bitmap.PixelWidth;
                                        // The encoded image is stored with the new design, so the
                                        // copy does not depend on the source design's Extras.
                                        extras = Cards.ImageToBase64(imgCtr, System.Drawing.Imaging.ImageFormat.Png);
                                    }
                                }
                                else
                                    extras = ((MITANIA.FrontEnd.ViewModel.FileItem)data).Extras;
                            }
                        }
                        catch
                        {
                        }
                        if (extras.Equals(""))
                        {
                            DataRow row = Cards.designPropertyRows.NewRow();
                            row["DesignId"] = designId.ToString();
                            row["TypeDetId"] = TypeDetId1;
                            row["PropertyValue"] = PropertyValue1.ToString();
                            row["Extras"] = "";
                            Cards.designPropertyRows.Rows.Add(row);
                        }
                        else
                        {
                            DataRow dataRow = Cards.designPropertyRows.NewRow();
                            dataRow["DesignId"] = designId.ToString();
                            dataRow["TypeDetId"] = TypeDetId1;
                            dataRow["PropertyValue"] = PropertyValue1.ToString();
                            dataRow["Extras"] = extras;
                            Cards.designPropertyRows.Rows.Add(dataRow);
                        }
                    }
                }
                // Flushed per backend exactly as in AddChildControls.
                if (ConnectionHelper.ActiveConnection == "Default")
                {
                    SQLiteDataAdapter sqLiteDataAdapter = new SQLiteDataAdapter("SELECT DesignId, TypeDetId, PropertyValue, extras FROM Design_Property where 1=2", ConnectionHelper.sqlCon());
                    SQLiteCommandBuilder sqLiteCommandBuilder = new SQLiteCommandBuilder(sqLiteDataAdapter);
                    sqLiteDataAdapter.Update(Cards.designPropertyRows);
                }
                else if (ConnectionHelper.ActiveConnection == "Sql Server")
                {
                    System.Data.SqlClient.SqlDataAdapter sqlDataAdapter = new System.Data.SqlClient.SqlDataAdapter("SELECT DesignId, TypeDetId, PropertyValue, extras FROM Design_Property where 1=2", ConnectionHelper.sqlServerCon());
                    System.Data.SqlClient.SqlCommandBuilder sqlCommandBuilder = new System.Data.SqlClient.SqlCommandBuilder(sqlDataAdapter);
                    sqlDataAdapter.Update(Cards.designPropertyRows);
                }
                else if (ConnectionHelper.ActiveConnection == "Access")
                {
                    System.Data.OleDb.OleDbDataAdapter adpt = new System.Data.OleDb.OleDbDataAdapter("SELECT DesignId, TypeDetId, PropertyValue, extras FROM Design_Property where 1=2", ConnectionHelper.AccessCon());
                    System.Data.OleDb.OleDbCommandBuilder bldr = new System.Data.OleDb.OleDbCommandBuilder(adpt);
                    adpt.Update(Cards.designPropertyRows);
                }
                else if (ConnectionHelper.ActiveConnection == "Oracle")
                {
                    foreach (DataRow row in Cards.designPropertyRows.Rows)
                        ConnectionHelper.ExecuteNonQuery("INSERT INTO DESIGN_PROPERTY(DESIGNID, PROPERTYVALUE, TYPEDETID, EXTRAS)VALUES(" + row["DESIGNID"].ToString() + ", '" + row["PROPERTYVALUE"].ToString().Replace("'", "''") + "', " + row["TYPEDETID"].ToString() + ",'" + row["EXTRAS"].ToString().Replace("'", "''") + "')");
                }
                // Emptied once the rows are written.
                Cards.designPropertyRows = ConnectionHelper.ExecuteDataTable("SELECT DesignId, TypeDetId, PropertyValue, extras FROM Design_Property where 1=2");
            }
            catch (Exception ex)
            {
                // Rethrown for SaveCardTemplate to show.
                throw;
            }
        }
        /// <summary>
        /// Renders the control with ControlToImage.GetImageOfControl, encodes the result as a
        /// single PNG frame and returns it as base64 text. If the rendered image is not a
        /// BitmapSource, or anything else fails, the empty string comes back, which
        /// AddChildControls treats as no image.
        /// </summary>
        public static string ImageToBase64(System.Windows.Controls.Image imgCtr, System.Drawing.Imaging.ImageFormat format)
        {
            string str = "";
            try
            {
                PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    pngBitmapEncoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(imgCtr) as System.Windows.Media.Imaging.BitmapSource));
                    pngBitmapEncoder.Save(memoryStream);
                    // ToArray copies the whole stream whatever its position.
                    str = Convert.ToBase64String(memoryStream.ToArray());
                    memoryStream.Dispose();
                    memoryStream.Close();
                }
            }

            catch (Exception ex)
            {
            }
            return str;
        }

        /// <summary>
        /// Returns the largest CardId in Card_Master, or 0. On an empty table MAX yields one row
        /// holding null; Convert.ToInt32 throws on DBNull, and the catch turns that into 0. An id
        /// above int.MaxValue also ends in 0.
        /// </summary>
        public static int GetCardID()
        {
            int cardId = 0;
            try
            {
                DataTable dataTable = ConnectionHelper.ExecuteDataTable("select Max(CardId) as CardId from Card_Master");
                if (dataTable.Rows.Count > 0)
                    cardId = Convert.ToInt32(dataTable.Rows[0]["CardId"]);
            }
            catch (Exception ex)
            {
            }
            return cardId;
        }
        /// <summary>
        /// Returns the CardID of the first DEFAULT_CARDTEMPLATE row in database order, or 0 when
        /// the table is empty or the query fails.
        /// </summary>
        public static int GetDefaultTemplateID()
        {
            int templateId = 0;
            try
            {
                DataTable dataTable = ConnectionHelper.ExecuteDataTable("select CardID as CardId from DEFAULT_CARDTEMPLATE");
                if (dataTable.Rows.Count > 0)
                    templateId = Convert.ToInt32(dataTable.Rows[0]["CardId"]);
            }
            catch (Exception ex)
            {
            }
            return templateId;
        }
        /// <summary>
        /// Returns the first default-template row with its project's name, or null when there is
        /// none: Rows[0] on an empty result throws and the catch gives null. The inner join also
        /// hides a default template whose project row no longer exists.
        /// </summary>
        public DataRow GetDefaultTemplate()
        {
            DataRow row;
            try
            {
                row = ConnectionHelper.ExecuteDataTable("select dc.CardId, dc.ProjectId, pm.ProjectName from DEFAULT_CARDTEMPLATE dc inner join PROJECT_MASTER pm on dc.ProjectId = pm.ProjectId").Rows[0];
            }
            catch (Exception ex)
            {
                row = null;
            }
            return row;
        }
        /// <summary>
        /// Stored properties of one design, each with its field-type definition and category,
        /// ordered by category and then display order. The id is compared as a quoted literal.
        /// </summary>
        public static DataTable GetControlPropertiesByID(long CtrId)
        {
            return ConnectionHelper.ExecuteDataTable("select cm.Category, dp.DesignPropId,fd.TypeDetId, fd.ControlType, fd.DataType, fd.ActualPropertyName, fd.PropertyName, fd.PropertyValues, dp.PropertyValue, dp.extras from Design_Property dp inner join FieldType_Details fd on dp.TypeDetId = fd.TypeDetId inner join Category_Master cm on fd.CategoryId = cm.CategoryId  Where dp.DesignId = '" + CtrId + "' order by fd.CategoryId, fd.displayorder");
        }
        /// <summary>
        /// Property definitions of a control type, found by its FieldType_Master name. It returns
        /// no stored values and uses the same category and display order as
        /// GetControlPropertiesByID.
        /// </summary>
        public static DataTable GetControlPropertiesByType(string ControlType)
        {
            return ConnectionHelper.ExecuteDataTable("select cm.Category, ftd.DataType, ftd.TypeDetId, ftd.TypeId, ftd.ControlType, ftd.ActualPropertyName, ftd.PropertyName, ftd.PropertyValues from FieldType_Details ftd inner join FieldType_Master ftm on ftd.TypeId = ftm.TypeId inner join Category_Master cm on ftd.CategoryId = cm.CategoryId where ftm.TypeName = '" + QuoteText(ControlType) + "' order by ftd.CategoryId, ftd.DisplayOrder");
        }
        /// <summary>
        /// Runs its query on every read and returns all cards of the current project with their
        /// graphic. The left join keeps cards that have no card_graphic row, and their graphic
        /// columns come back null.
        /// </summary>
        public static System.Data.DataSet LoadCardProperties
        {
            get
            {
                return ConnectionHelper.ExecuteDataSet("select * from Card_Master cm left outer join Card_Graphic cg on cm.CardId = cg.CardId where ProjectId=" + ProjectViewModel.projectID);
            }
        }
        /// <summary>
        /// Loads one card of the current project, with its graphic, into a Cards object. The list
        /// normally has one item. It is empty when the card does not exist or belongs to another
        /// project, and null when mapping fails, for example on a width that cannot be read.
        /// Field&lt;string&gt; gives null for a database null, and DBNull.Value.ToString() is the
        /// empty string, so the comparisons also turn empty stored text into null.
        /// </summary>
        public static List<Cards> LoadCardPropertiesByID(long cardID)
        {
            using (SQLiteConnection connection = ConnectionHelper.sqlCon())
            {
                using (DataTable data = ConnectionHelper.ExecuteDataTable("select * from Card_Master cm left outer join Card_Graphic cg on cm.CardId = cg.CardId where ProjectId=" + ViewModel.ProjectViewModel.projectID + " and cm.CardId=" + cardID))
                {
                    List<Cards> list = null;
                    try
                    {
                        // When the join names the key cm.CardId, it is renamed so the mapping
                        // below can read row["CardId"].
                        if (data.Columns.Contains("cm.CardId"))
                            data.Columns["cm.CardId"].ColumnName = "CardId";
                        // On Access, width and height are parsed from their text with double.Parse
                        // in the current culture; on other backends they are read as nullable
                        // decimals, and a null becomes 0.
                        list = !(ConnectionHelper.ActiveConnection == "Access") ? ((IEnumerable<DataRow>)data.AsEnumerable()).Select<DataRow, Cards>(row => new Cards()
                        {
                            CardID = long.Parse(row["CardId"].ToString()),
                            CardName = row.Field<string>("CardName"),
                            CardOrientation = row.Field<string>("Orientation"),
                            CardWidth = (double)row.Field<Decimal?>("CardWidth").GetValueOrDefault(),
                            CardHeight = (double)row.Field<Decimal?>("CardHeight").GetValueOrDefault(),
                            FrontBgImage = row.Field<string>("FrontBgPic") == DBNull.Value.ToString() ? null : row.Field<string>("FrontBgPic"),
                            FrontBgColor = row.Field<string>("FrontBgColor") != null ? row.Field<string>("FrontBgColor") : Colors.White.ToString(),
                            BackBgColor = row.Field<string>("BackBgColor") != null ? row.Field<string>("BackBgColor") : Colors.White.ToString(),
                            BackBgImage = row.Field<string>("BackBgPic") == DBNull.Value.ToString() ? null : row.Field<string>("BackBgPic"),
                            PrinterSettings = row.Field<string>("PrinterSettings") == DBNull.Value.ToString() ? null : row.Field<string>("PrinterSettings"),
                            CreatedOn = row.Field<string>("CreatedOn") == DBNull.Value.ToString() ? null : row.Field<string>("CreatedOn"),
                            CreatedBy = row.Field<string>("CreatedBy") == DBNull.Value.ToString() ? null : row.Field<string>("CreatedBy"),
                            UpdatedBy = row.Field<string>("UpdatedBy") == DBNull.Value.ToString() ? null : row.Field<string>("UpdatedBy"),
                            UpdatedOn = row.Field<string>("UpdatedOn") == DBNull.Value.ToString() ? null : row.Field<string>("UpdatedOn"),
                            PrintSides = row.Field<string>("Print_Sides") == DBNull.Value.ToString() ? null : row.Field<string>("Print_Sides")
                        }).ToList<Cards>() : ((IEnumerable<DataRow>)data.AsEnumerable()).Select<DataRow, Cards>(row => new Cards()
                        {
                            CardID = long.Parse(row["CardId"].ToString()),
                            CardName = row.Field<string>("CardName"),
                            CardOrientation = row.Field<string>("Orientation"),
                            CardWidth = double.Parse(row["CardWidth"].ToString()),
                            CardHeight = double.Parse(row["CardHeight"].ToString()),
                            FrontBgImage = row.Field<string>("FrontBgPic") == DBNull.Value.ToString() ? null : row.Field<string>("FrontBgPic"),
                            FrontBgColor = row.Field<string>("FrontBgColor") != null ? row.Field<string>("FrontBgColor") : System.Windows.Media.Colors.White.ToString(),
                            BackBgColor = row.Field<string>("BackBgColor") != null ? row.Field<string>("BackBgColor") : System.Windows.Media.Colors.White.ToString(),
                            BackBgImage = row.Field<string>("BackBgPic") == DBNull.Value.ToString() ? null : row.Field<string>("BackBgPic"),
                            PrinterSettings = row.Field<string>("PrinterSettings") == DBNull.Value.ToString() ? null : row.Field<string>("PrinterSettings"),
                            CreatedOn = row.Field<string>("CreatedOn") == DBNull.Value.ToString() ? null : row.Field<string>("CreatedOn"),
                            CreatedBy = row.Field<string>("CreatedBy") == DBNull.Value.ToString() ? null : row.Field<string>("CreatedBy"),
                            UpdatedBy = row.Field<string>("UpdatedBy") == DBNull.Value.ToString() ? null : row.Field<string>("UpdatedBy"),
                            UpdatedOn = row.Field<string>("UpdatedOn") == DBNull.Value.ToString() ? null : row.Field<string>("UpdatedOn"),
                            PrintSides = row.Field<string>("Print_Sides") == DBNull.Value.ToString() ? null : row.Field<string>("Print_Sides")
                        }).ToList<Cards>();
                    }
                    catch (Exception ex)
                    {
                    }
                    return list;
                }
            }
        }
        /// <summary>
        /// Returns the User_roll rows of the current user. The id column and its quoting depend on
        /// the backend: UID_USER quoted on Oracle, Uid unquoted on Access, and Uid quoted
        /// elsewhere.
        /// </summary>
        public static DataTable getprivileges()
        {
            if (ConnectionHelper.ActiveConnection == "Oracle")
                return ConnectionHelper.ExecuteDataTable("select * from User_roll where UID_USER='" + Project.CurrentUId + "'");
            return ConnectionHelper.ActiveConnection == "Access" ? ConnectionHelper.ExecuteDataTable("select * from User_roll where Uid=" + Project.CurrentUId) : ConnectionHelper.ExecuteDataTable("select * from User_roll where Uid='" + Project.CurrentUId + "'");
        }
        /// <summary>
        /// Appends one Activities row with the current user, card name and action. DateAndTime and
        /// DateValue both come from DateTime.Now in the current culture, as dd MMM yyyy hh:mm:ss tt
        /// and dd/MM/yyyy. Single quotes are doubled in all three text values.
        /// </summary>
        public static void WriteCardLog(string cardname, string action)
        {
            ConnectionHelper.ExecuteNonQuery("INSERT INTO Activities(UserName, CardName, Action, DateAndTime, DateValue)VALUES('" + Project.CurrentUser.Replace("'", "''") + "','" + cardname.Replace("'", "''") + "','" + action.Replace("'", "''") + "','" + DateTime.Now.ToString("dd MMM yyyy hh:mm:ss tt") + "','" + DateTime.Now.ToString("dd/MM/yyyy") + "')");
        }
        /// <summary>
        /// Doubles single quotes for a SQL string literal, so it's becomes it''s. Convert.ToString
        /// turns null into the empty string, so a null value is stored as ''.
        /// </summary>
        private static string QuoteText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
        /// <summary>
        /// Parses the id as a long in the invariant culture and writes it back the same way, so the
        /// result holds only an optional minus sign and digits and can be placed in SQL unquoted.
        /// 007 becomes 7 and a space-padded 42 becomes 42; a non-numeric id throws FormatException
        /// and null throws ArgumentNullException.
        /// </summary>
        private static string IdText(string id)
        {
            return long.Parse(id, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
