/*
 * Offers the project list and one project's cards as collection views for binding, and exports a
 * card or a whole project into a new SQLite file ending in .lorvoto. Each export creates the file,
 * opens it once with a fixed password to write a placeholder table, and closes it. It then
 * attaches the file under the name CTemplate to the SQLite connection from
 * ConnectionHelper.sqlCon, so the copies are SQL against CTemplate tables. When the active
 * connection is Default, tables are copied with create-table-as-select. Otherwise empty copies are
 * made, and rows read through ConnectionHelper are inserted one by one as quoted text. The CardId
 * property is shared state: GetCardTemplates reads it as a project id, and ExportProject
 * overwrites it with each card it copies.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.ViewModel;
using System.Data.SQLite;
using System.Windows;

namespace MITANIA.FrontEnd.Model
{
    public class ExportTemplateModel
    {
        /// <summary>
        /// Selects all Project_Master rows and renames the first two columns to ProjectId and
        /// ProjectName when they come back upper-case, so the names match either way. On failure
        /// the error is shown and the view wraps whatever dt holds, which is the empty table when
        /// the query itself threw. A result with fewer than two columns throws on the index and is
        /// reported the same way.
        /// </summary>
        public ICollectionView GetProjectTemplates
        {
            get
            {
                DataTable dt = new DataTable();
                try
                {
                    dt = ConnectionHelper.ExecuteDataTable("select * from Project_Master");
                    if (dt.Columns[0].ColumnName.Equals("PROJECTID")) dt.Columns[0].ColumnName = "ProjectId";
                    if (dt.Columns[1].ColumnName.Equals("PROJECTNAME")) dt.Columns[1].ColumnName = "ProjectName";
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return CollectionViewSource.GetDefaultView(dt);
            }
        }
        /// <summary>
        /// GetCardTemplates reads this as the ProjectId filter. ExportProject sets it to each
        /// card's id in turn, so after a project export it holds the last card's id.
        /// </summary>
        public string CardId
        {
            get;
            set;
        }
        /// <summary>
        /// Selects the cards whose ProjectId equals CardId, which goes into the SQL without quotes,
        /// and renames upper-case CARDID and CARDNAME to CardId and CardName. A null or empty
        /// CardId leaves the WHERE clause incomplete, so the query fails and the error is shown.
        /// </summary>
        public ICollectionView GetCardTemplates
        {
            get
            {
                DataTable dt = new DataTable();
                try
                {
                    dt = ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master Where ProjectId = " + CardId);
                    if (dt.Columns[0].ColumnName.Equals("CARDID")) dt.Columns[0].ColumnName = "CardId";
                    if (dt.Columns[1].ColumnName.Equals("CARDNAME")) dt.Columns[1].ColumnName = "CardName";
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return CollectionViewSource.GetDefaultView(dt);
            }
        }

        /// <summary>
        /// Used when the active connection is not Default to copy one table's rows for a card into
        /// the attached file, row by row. The empty CTemplate copy takes its columns from the
        /// same-named table on the SQLite connection through a select on id 0, so it stays empty
        /// only if no row has CardId (or designid) 0. The rows come from ExecuteDataTable. Columns
        /// named in uniquekeys are left out of each INSERT; callers here pass a single empty
        /// string, so every column is copied.
        /// </summary>
        public static void ExportTableDtls(string tableName, SQLiteCommand SCmd, int cardid, String[] uniquekeys)
        {
            SCmd.CommandText = "create table CTemplate." + tableName + " as select * from " + tableName + " WHERE CardId=0";
            // Design_Property is filtered by designid instead, and its rows are found through the
            // card's designs in Design_Master.
            if (tableName.ToLower().Equals("design_property"))
                SCmd.CommandText = "create table CTemplate." + tableName + " as select * from " + tableName + " WHERE designid=0";
            SCmd.ExecuteNonQuery();
            String Qry = "SELECT * FROM " + tableName + " WHERE CardId=" + cardid.ToString();
            if (tableName.ToLower().Equals("design_property"))
                Qry = "select * from Design_Property where designid in (select designid from Design_Master where cardid =" + cardid.ToString() + ")";
            using (DataTable dt = ConnectionHelper.ExecuteDataTable(Qry))
            {
                if (dt.Rows.Count > 0)
                {
                    String InsQry = "INSERT INTO CTemplate." + tableName + " (";
                    foreach (DataColumn column in dt.Columns)
                    {
                        if (!uniquekeys.Contains(column.ColumnName))
                            InsQry += column.ColumnName + ", ";
                    }
                    // Cuts the list at its last comma to drop the trailing separator, e.g. 'INSERT
                    // INTO CTemplate.T (A, B, ' becomes 'INSERT INTO CTemplate.T (A, B) VALUES ('.
                    // If every column were skipped there would be no comma, and Remove(-1) would
                    // throw.
                    String cols = InsQry.Remove(InsQry.LastIndexOf(',')) + ") VALUES (";
                    foreach (DataRow row in dt.Rows)
                    {
                        // Every value goes in as a quoted string with inner quotes doubled,
                        // whatever its column type; a DBNull becomes an empty string, not NULL.
                        String Values = "";
                        foreach (DataColumn column in dt.Columns)
                        {
                            if (!uniquekeys.Contains(column.ColumnName))
                                Values += "'" + row[column.ColumnName].ToString().Replace("'", "''") + "', ";
                        }
                        String inst = Values.Remove(Values.LastIndexOf(','));
                        String finalqry = cols + inst + ")";
                        SCmd.CommandText = finalqry;
                        SCmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Writes one card's template into &lt;CardName&gt;.lorvoto under SavePath. With ImportData
        /// it also writes the card's records and images, into &lt;CardName&gt;_data.lorvoto
        /// instead. An error at any step stops the export, closes the shared SQLite connection and
        /// shows a message.
        /// </summary>
        public void ExportTemplate(string CardId, string CardName, bool ImportData, string SavePath)
        {
            try
            {
                string savepath = System.IO.Path.Combine(SavePath, CardName + ".lorvoto");
                if (ImportData) savepath = System.IO.Path.Combine(SavePath, CardName + "_data.lorvoto");
                SQLiteConnection.CreateFile(savepath);
                // The file is opened once on its own connection with the password, and a
                // placeholder table tbl1 with two rows is written. The file therefore holds data
                // under that key before the main connection attaches it with the same KEY.
                SQLiteConnection exportdb = new SQLiteConnection("Data Source=" + savepath + ";Version=3;New=False;Compress=True;Password=EXPORT_DB_PASSWORD;");
                exportdb.Open();
                SQLiteCommand exportCmd = exportdb.CreateCommand();
                exportCmd.CommandText = "create table tbl1(one varchar(10), two smallint);" +
                                        "insert into tbl1 values('hello!',10);" +
                                        "insert into tbl1 values('goodbye', 20);";
                exportCmd.ExecuteNonQuery();
                exportdb.Close();
                // From here all work runs on the shared SQLite connection, which is closed at the
                // end. The attach makes the new file's tables reachable as CTemplate.<name> beside
                // the connection's own tables.
                SQLiteConnection connection = ConnectionHelper.sqlCon();
                SQLiteCommand Scmd = new SQLiteCommand(connection);
                // Quotes in the path are doubled because it sits inside a SQL string literal, and
                // the KEY must match the password used when the file was written.
                Scmd.CommandText = "ATTACH DATABASE '" + savepath.Replace("'", "''") + "' AS CTemplate KEY 'EXPORT_DB_PASSWORD';";
                Scmd.ExecuteNonQuery();
                // With the Default connection the source tables are read on the same SQLite
                // connection, so each is copied in one statement with only the card's rows;
                // Design_Property goes through the card's designs.
                if (ConnectionHelper.ActiveConnection == "Default")
                {
                    Scmd.CommandText = "create table CTemplate.Card_Master as select * from card_master where cardid = " + CardId.ToString();
                    Scmd.ExecuteNonQuery();

                    Scmd.CommandText = "create table CTemplate.Card_Graphic as select * from Card_Graphic where cardid = " + CardId;
                    Scmd.ExecuteNonQuery();

                    Scmd.CommandText = "create table CTemplate.Card_Laminate as select * from Card_Laminate where cardid = " + CardId;
                    Scmd.ExecuteNonQuery();

                    Scmd.CommandText = "create table CTemplate.Card_Print as select * from Card_Print where cardid = " + CardId;
                    Scmd.ExecuteNonQuery();

                    Scmd.CommandText = "create table CTemplate.Design_Master as select * from Design_Master where cardid = " + CardId;
                    Scmd.ExecuteNonQuery();

                    Scmd.CommandText = "create table CTemplate.Design_Property as select * from Design_Property where designid in (select designid from Design_Master where cardid = " + CardId + ")";
                    Scmd.ExecuteNonQuery();
                }
                else
                {
                    // Other backends are copied row by row. Int32.Parse throws on a CardId that is
                    // not a number, which ends the export through the catch.
                    ExportTableDtls("Card_Master", Scmd, Int32.Parse(CardId), new string[] { "" });
                    ExportTableDtls("Card_Graphic", Scmd, Int32.Parse(CardId), new string[] { "" });
                    ExportTableDtls("Card_Laminate", Scmd, Int32.Parse(CardId), new string[] { "" });
                    ExportTableDtls("Card_Print", Scmd, Int32.Parse(CardId), new string[] { "" });
                    ExportTableDtls("Design_Master", Scmd, Int32.Parse(CardId), new string[] { "" });
                    ExportTableDtls("Design_Property", Scmd, Int32.Parse(CardId), new string[] { "" });
                }
                if (ImportData)
                {
                    // Builds the column definitions for the record table: one Field_<DesignId>
                    // TEXT for each design of the card, plus Field_ImgType_<DesignId> for designs
                    // of TypeId 3 or 9. E.g. designs 5 (type 1) and 7 (type 3) give 'Field_5
                    // TEXT,Field_7 TEXT,Field_ImgType_7 TEXT,'.
                    string datacols = "";
                    DataTable dataqry = ConnectionHelper.ExecuteDataTable("select * from Design_Master where cardid = " + CardId);
                    foreach (DataRow drqry in dataqry.Rows)
                    {
                        datacols += "Field_" + drqry["DesignId"].ToString() + " TEXT,";
                        if (drqry["TypeId"].ToString().Equals("3") || drqry["TypeId"].ToString().Equals("9"))
                            datacols += "Field_ImgType_" + drqry["DesignId"].ToString() + " TEXT,";
                    }
                    // Drops the final comma. A card with no designs leaves datacols empty, so
                    // Remove(-1) throws and the export stops in the catch.
                    string creatcols = datacols.Remove(datacols.LastIndexOf(','));
                    // The record table has columns for the fields that take input only; the copy
                    // names those, and the template's other field columns stay empty.
                    string reccols = "";
                    // A column is kept when 'name text,' appears in datacols ignoring case:
                    // Field_5 matches 'Field_5 TEXT,', while RecId and AddedBy do not, since the
                    // fixed columns are listed separately.
                    foreach (DataColumn column in ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId + " where 1=0").Columns)
                        if (datacols.ToLower().Contains(column.ColumnName.ToLower() + " text,"))
                            reccols += "," + column.ColumnName;
                    // The record table gets RecId as its autoincrement key, then the fixed audit
                    // and Printed columns, then every field column from creatcols.
                    Scmd.CommandText = "create table CTemplate.Card_" + CardId + " (RecId INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL , AddedDate TEXT, AddedBy TEXT, ModifiedDate TEXT, ModifiedBy TEXT, Printed NUMERIC, " + creatcols + ")";
                    Scmd.ExecuteNonQuery();
                    if (ConnectionHelper.ActiveConnection == "Default")
                    {
                        // Copies records with their original RecId values, so ids in the file
                        // match those in Card_<CardId> and in the image rows keyed by RecId.
                        Scmd.CommandText = "insert into CTemplate.Card_" + CardId + " (RecId, AddedDate, AddedBy, ModifiedDate, ModifiedBy, Printed" + reccols + ") select RecId, AddedDate, AddedBy, ModifiedDate, ModifiedBy, Printed" + reccols + " from Card_" + CardId;
                        Scmd.ExecuteNonQuery();
                    }
                    else
                    {
                        using (DataTable dt = ConnectionHelper.ExecuteDataTable("select RecId, AddedDate, AddedBy, ModifiedDate, ModifiedBy, Printed" + reccols + " from Card_" + CardId))
                        {
                            // Rows from other backends are inserted one at a time, with every
                            // value quoted as text and inner quotes doubled. RecId is given
                            // explicitly, so the autoincrement does not renumber them.
                            String cols = "insert into CTemplate.Card_" + CardId + "(RecId, AddedDate, AddedBy, ModifiedDate, ModifiedBy, Printed" + reccols + ")VALUES(";
                            foreach (DataRow row in dt.Rows)
                            {
                                String Values = "";
                                foreach (DataColumn column in dt.Columns)
                                    Values += "'" + row[column.ColumnName].ToString().Replace("'", "''") + "', ";
                                String inst = Values.Remove(Values.LastIndexOf(','));
                                Scmd.CommandText = cols.Replace(" TEXT", "") + inst + ")";
                                Scmd.ExecuteNonQuery();
                            }
                        }
                    }

                    // ImageSave rows are copied as they are. Each crop image listed by
                    // Project.SelectCropImages is read from its file path and stored in ImageSrcs
                    // as base64, next to its RecId, DesignId and FileName.
                    if (ConnectionHelper.ActiveConnection == "Default")
                    {
                        Scmd.CommandText = "create table CTemplate.ImageSave as select * from ImageSave where cardid = " + CardId;
                        Scmd.ExecuteNonQuery();
                        Scmd.CommandText = "create table CTemplate.ImageSrcs(RecId Int, DesignId int, imageval TEXT, FileName TEXT)";
                        Scmd.ExecuteNonQuery();

                        foreach (DataRow dr in Project.SelectCropImages(Int32.Parse(CardId)).Tables[0].Rows)
                        {
                            Scmd.CommandText = "insert into CTemplate.ImageSrcs(RecId, DesignId, imageval, FileName)values(" + dr["RecId"].ToString() + "," + dr["DesignId"].ToString() + ",@imageval, @FileName)";
                            string img = ImageSrc(dr["FileName"].ToString());
                            // The image text and file name go in as parameters, while RecId and
                            // DesignId are placed into the SQL text.
                            Scmd.Parameters.Add("@imageval", System.Data.DbType.String).Value = img;
                            Scmd.Parameters.Add("@FileName", System.Data.DbType.String).Value = dr["FileName"].ToString();
                            Scmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // For other backends the ImageSave copy starts empty, with its columns
                        // taken from the SQLite table. Each image row is then written with a newly
                        // generated file name.
                        Scmd.CommandText = "create table CTemplate.ImageSave as select * from ImageSave where cardid = 0";
                        Scmd.ExecuteNonQuery();
                        Scmd.CommandText = "create table CTemplate.ImageSrcs(RecId Int, DesignId int, imageval TEXT, FileName TEXT)";
                        Scmd.ExecuteNonQuery();
                        
                        using (DataTable dtImage = ConnectionHelper.ExecuteDataTable("select ImgWidth, ImgHeight, DesignID, ID, CardID, RecId, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft From ImageSave WHERE cardid=" + CardId))
                        {
                            foreach (DataRow drImg in dtImage.Rows)
                            {
                                // The extension is ImageType with its dots removed and falls back
                                // to png when empty, e.g. '.jpg' gives jpg.
                                string ext = drImg["ImageType"].ToString().Replace(".", "");
                                if (ext.Equals("")) ext = "png";
                                // FileName is generated as the current time in ddMMyyyyhhmmss
                                // (12-hour hh) followed by RecId, DesignID and the extension. E.g.
                                // RecId 4, DesignID 12 and jpg give <time>412.jpg; the same
                                // pattern names the ImageSrcs row.
                                Scmd.CommandText = "INSERT INTO CTemplate.ImageSave(ImgWidth, ImgHeight, DesignID, FileName, ID, CardID, RecId, ImageType,Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft)VALUES('" + drImg["ImgWidth"].ToString()
                                + "', '" + drImg["ImgHeight"].ToString()
                                + "', '" + drImg["DesignID"].ToString()
                                + "', '" + DateTime.Now.ToString("ddMMyyyyhhmmss") + drImg["RecId"].ToString() + drImg["DesignID"].ToString() + "." + ext
                                + "', '" + drImg["ID"].ToString()
                                + "', '" + CardId
                                + "', '" + drImg["RecId"].ToString()
                                + "', '" + drImg["ImageType"].ToString()
                                + "','" + drImg["Transparency"].ToString()
                                + "','" + drImg["ChromaKey"].ToString()
                                + "', '" + drImg["Sharpness"].ToString()
                                + "', '" + drImg["Saturation"].ToString()
                                + "', '" + drImg["Contrast"].ToString()
                                + "', '" + drImg["Brightness"].ToString()
                                + "', '" + drImg["LeftPoint"].ToString()
                                + "', '" + drImg["Toppoint"].ToString()
                                + "', '" + drImg["Height"].ToString()
                                + "', '" + drImg["Width"].ToString()
                                + "', '" + drImg["CropTop"].ToString()
                                + "', '" + drImg["CropLeft"].ToString()
                                + "')";
                                Scmd.ExecuteNonQuery();

                                // The stored image row is read again by its ID to fetch the
                                // FileName column, whose content depends on the backend.
                                using (DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT FileName FROM ImageSave WHERE ID=" + drImg["Id"].ToString()))
                                {
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        // On Oracle, Access and Sql Server that column holds
                                        // bytes, so it is cast to byte[] and base64-encoded. On
                                        // any other backend it is used as text, with its quotes
                                        // doubled.
                                        if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access" || ConnectionHelper.ActiveConnection == "Sql Server")
                                        {
                                            Scmd.CommandText = "Insert into CTemplate.ImageSrcs(RecId, DesignId, imageval, FileName)VALUES('" + drImg["RecId"].ToString() + "', '" + drImg["DesignId"].ToString() + "', '" + System.Convert.ToBase64String((byte[])dr["FileName"]) + "', '" + DateTime.Now.ToString("ddMMyyyyhhmmss") + drImg["RecId"].ToString() + drImg["DesignID"].ToString() + "." + ext + "')";
                                            Scmd.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            Scmd.CommandText = "Insert into CTemplate.ImageSrcs(RecId, DesignId, imageval, FileName)VALUES('" + drImg["RecId"].ToString() + "', '" + drImg["DesignId"].ToString() + "', '" + dr["FileName"].ToString().Replace("'", "''") + "', '" + DateTime.Now.ToString("ddMMyyyyhhmmss") + drImg["RecId"].ToString() + drImg["DesignID"].ToString() + "." + ext + "')";
                                            Scmd.ExecuteNonQuery();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                connection.Close();
            }
            catch (Exception e)
            {
                // Closing lets go of the attached file, so that the next export can attach one.
                ConnectionHelper.sqlCon().Close();
                System.Windows.Forms.MessageBox.Show(e.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The image file as base64 for the ImageSrcs table (kept apart so that the export itself
        /// touches no WPF type).
        /// </summary>
        private static string ImageSrc(string fileName)
        {
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad reads the whole image during EndInit, so the pixel size is known right after
            // and the file is not held open afterwards.
            bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmapImage.UriSource = new Uri(fileName);
            bitmapImage.EndInit();
            image.Source = bitmapImage;
            image.Width = bitmapImage.PixelWidth;
            image.Height = bitmapImage.PixelHeight;
            string img = "";
            // Takes the text after the last dot of the source URI, lower-cased, and picks the
            // encoder from it. E.g. .tiff goes to Tiff, .jpeg goes to Jpeg through the fallback,
            // and anything unknown also goes to Jpeg.
            string imgext = image.Source.ToString().Split('.')[image.Source.ToString().Split('.').Length - 1].ToLower();
            if (imgext.Contains("jpg"))
                img = DataEntryViewModel.ImageToBase64(image, System.Drawing.Imaging.ImageFormat.Jpeg);
            else if (imgext.Contains("png"))
                img = DataEntryViewModel.ImageToBase64(image, System.Drawing.Imaging.ImageFormat.Png);
            else if (imgext.Contains("gif"))
                img = DataEntryViewModel.ImageToBase64(image, System.Drawing.Imaging.ImageFormat.Gif);
            else if (imgext.Contains("bmp"))
                img = DataEntryViewModel.ImageToBase64(image, System.Drawing.Imaging.ImageFormat.Bmp);
            else if (imgext.Contains("tif"))
                img = DataEntryViewModel.ImageToBase64(image, System.Drawing.Imaging.ImageFormat.Tiff);
            else
                img = DataEntryViewModel.ImageToBase64(image, System.Drawing.Imaging.ImageFormat.Jpeg);
            return img;
        }

        /// <summary>
        /// Writes a whole project into &lt;projectname&gt;.lorvoto under SavePath: its
        /// Project_Master row and, for each of its cards, the same six template tables as
        /// ExportTemplate, all with direct select statements whatever the active connection and
        /// with no image tables. With ImportData each card's Card_&lt;id&gt; table is copied whole,
        /// both columns and rows. A project with no cards gets only PROJECT_MASTER.
        /// </summary>
        public void ExportProject(string Projectid, string projectname, bool ImportData, string SavePath)
        {
            try
            {
                string savepath = SavePath + "\\" + projectname + ".lorvoto";
                SQLiteConnection.CreateFile(savepath);
                SQLiteConnection exportdb = new SQLiteConnection("Data Source=" + savepath + ";Version=3;New=False;Compress=True;Password=EXPORT_DB_PASSWORD;");
                exportdb.Open();
                SQLiteCommand exportCmd = exportdb.CreateCommand();
                exportCmd.CommandText = "create table tbl1(one varchar(10), two smallint);" +
                                        "insert into tbl1 values('hello!',10);" +
                                        "insert into tbl1 values('goodbye', 20);";

                ConnectionHelper.ExecuteNonQuery(exportCmd);
                exportdb.Close();                
                SQLiteConnection connection = ConnectionHelper.sqlCon();
                SQLiteCommand Scmd = new SQLiteCommand(connection);
                Scmd.CommandText = "ATTACH DATABASE '" + savepath.Replace("'", "''") + "' AS CTemplate KEY 'EXPORT_DB_PASSWORD';";
                Scmd.ExecuteNonQuery();
                Scmd.CommandText = "create table CTemplate.PROJECT_MASTER as select * from project_master where projectid = " + Projectid;
                ConnectionHelper.ExecuteNonQuery(Scmd);
                SQLiteCommand cmd = connection.CreateCommand();
                cmd.CommandText = "SELECT * FROM CARD_MASTER WHERE ProjectId =" + Projectid;
                // The first card creates each CTemplate table from its select, and later cards
                // append with insert-select. Every card comes from the same source tables, so the
                // columns line up.
                bool created = false;
                foreach (DataRow row in ConnectionHelper.ExecuteDataSet(cmd).Tables[0].Rows)
                {
                    // Overwrites the CardId property, which GetCardTemplates also reads.
                    CardId = row["CardId"].ToString();
                    Scmd.CommandText = (created ? "insert into CTemplate.Card_Master " : "create table CTemplate.Card_Master as ") + "select * from card_master where cardid = " + CardId;
                    ConnectionHelper.ExecuteNonQuery(Scmd);

                    Scmd.CommandText = (created ? "insert into CTemplate.Card_Graphic " : "create table CTemplate.Card_Graphic as ") + "select * from Card_Graphic where cardid = " + CardId;
                    ConnectionHelper.ExecuteNonQuery(Scmd);

                    Scmd.CommandText = (created ? "insert into CTemplate.Card_Laminate " : "create table CTemplate.Card_Laminate as ") + "select * from Card_Laminate where cardid = " + CardId;
                    ConnectionHelper.ExecuteNonQuery(Scmd);

                    Scmd.CommandText = (created ? "insert into CTemplate.Card_Print " : "create table CTemplate.Card_Print as ") + "select * from Card_Print where cardid = " + CardId;
                    ConnectionHelper.ExecuteNonQuery(Scmd);

                    Scmd.CommandText = (created ? "insert into CTemplate.Design_Master " : "create table CTemplate.Design_Master as ") + "select * from Design_Master where cardid = " + CardId;
                    ConnectionHelper.ExecuteNonQuery(Scmd);

                    Scmd.CommandText = (created ? "insert into CTemplate.Design_Property " : "create table CTemplate.Design_Property as ") + "select * from Design_Property where designid in (select designid from Design_Master where cardid = " + CardId + ")";
                    ConnectionHelper.ExecuteNonQuery(Scmd);
                    created = true;
                    if (ImportData)
                    {
                        Scmd.CommandText = "create table CTemplate.Card_" + CardId + " as select * from Card_" + CardId;
                        ConnectionHelper.ExecuteNonQuery(Scmd);
                    }
                }
                connection.Close();
            }
            catch (Exception e)
            {
                // Closing lets go of the attached file, so that the next export can attach one.
                ConnectionHelper.sqlCon().Close();
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
