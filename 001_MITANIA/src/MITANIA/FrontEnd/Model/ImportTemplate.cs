/*
 * Imports a card template from an exported SQLite file into the active database. It also lists
 * projects, checks whether a card name is taken and looks up photo and signature fields for
 * reports. ImportTemplate attaches the file to the local SQLite connection as CTemplate. It then
 * copies the card row, its graphic, each design with its properties, a Card_<id> data table with
 * its records, and last the images of image-type columns. The old-to-new design id map kept in
 * dtRecs links the design pass to the image pass. ConnectionHelper.ActiveConnection decides the
 * copy method: for "Default", single SQLite statements copy from CTemplate; other databases get
 * rows read into DataTables and re-inserted through ConnectionHelper. SqlNumber, SqlText and
 * SqlIdentifier format the values placed into the SQL strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.DataAccess;
using System.Data;
using System.Data.SQLite;
using System.Windows.Media.Imaging;
using System.IO;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Globalization;

namespace MITANIA.FrontEnd.Model
{
    public class ImportTemplateModel
    {
        /// <summary>
        /// Maps each template DesignId (OldDesignId) to the DesignId created for it (NewDesignId).
        /// It is rebuilt on every ImportTemplate call and stays public so callers can read it after
        /// the import.
        /// </summary>
        public System.Data.DataTable dtRecs = null;
       
        /// <summary>
        /// Builds a collection view over all Project_Master rows. If anything fails, the error is
        /// shown in a message box and null is returned.
        /// </summary>
        public System.ComponentModel.ICollectionView GetProjectTemplates
        {
            get
            {
                try
                {
                    // The Oracle branch reads the upper-case columns PROJECTID and PROJECTNAME and
                    // copies them into a new table with columns ProjectId and ProjectName, so the
                    // view carries those names.
                    if (ConnectionHelper.ActiveConnection == "Oracle")
                    {
                        DataTable dt = new DataTable();
                        dt.Columns.Add("ProjectId");
                        dt.Columns.Add("ProjectName");

                        // The source table is disposed once its rows have been copied; the view is
                        // built over the copy.
                        using (DataTable dtp = ConnectionHelper.ExecuteDataTable("select * from Project_Master"))
                        {
                            foreach (DataRow dr in dtp.Rows)
                            {
                                DataRow dro = dt.NewRow();
                                dro["ProjectId"] = dr["PROJECTID"].ToString();
                                dro["ProjectName"] = dr["PROJECTNAME"].ToString();

                                dt.Rows.Add(dro);
                            }
                        }

                        return System.Windows.Data.CollectionViewSource.GetDefaultView(dt);
                    }
                    else
                    {
                        return System.Windows.Data.CollectionViewSource.GetDefaultView(ConnectionHelper.ExecuteDataTable("select * from Project_Master"));
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
        }
        public string NewCardName { get; set; }

        /// <summary>
        /// True when some Card_Master row has the same name as NewCardName, ignoring case, across
        /// all projects. NewCardName must be set first: a null value throws inside the try, the
        /// message box shows and false is returned.
        /// </summary>
        public bool CardNameExistsCheck
        {
            get
            {
                try
                {
                    // Both sides are lower-cased and single quotes in the name are doubled, so
                    // "Bob's Card" matches a stored "bob's card".
                    if (ConnectionHelper.ExecuteDataTable("select lower(cardname) from Card_Master where lower(cardname) = '" + NewCardName.ToLower().Replace("'", "''") + "'").Rows.Count > 0)
                        return true;
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns false when the name already exists in the given project or when any step throws,
        /// and true after the whole copy has run. Steps finished before a failure are not undone.
        /// </summary>
        public bool ImportTemplate(string filePath, string CardName, string ProjectId)
        {
            try
            {
                // This check is per project and compares names exactly, unlike
                // CardNameExistsCheck, which lower-cases and searches all projects. ProjectId goes
                // into the SQL unquoted, as a number.
                if (ConnectionHelper.ExecuteDataSet("select * from card_master where cardname='" + CardName.Replace("'", "''") + "' and ProjectId=" + ProjectId.ToString()).Tables[0].Rows.Count > 0)
                {
                    System.Windows.Forms.MessageBox.Show("Templatename already exists, Please choose a different name.", "Templatename already exists.");
                    return false;
                }
                // All CTemplate reads, and every statement on the "Default" path, run on this one
                // SQLite connection. The attached file stays attached until the connection is
                // closed.
                SQLiteConnection dbCon = ConnectionHelper.sqlCon();

                SQLiteCommand cmd = new SQLiteCommand(dbCon);
                // The template path is bound as a parameter, and the attached database is opened
                // with the fixed key in the statement.
                cmd.CommandText = "ATTACH DATABASE @templatePath AS CTemplate KEY 'EXPORT_DB_PASSWORD';";
                cmd.Parameters.AddWithValue("@templatePath", filePath);
                cmd.ExecuteNonQuery();
                // cmd is reused below with new CommandText, so the path parameter is cleared
                // first.
                cmd.Parameters.Clear();

                SQLiteDataAdapter sdaCardName = new SQLiteDataAdapter("select * from CTemplate.Card_Master", dbCon);
                DataTable dtCardName = new DataTable();
                sdaCardName.Fill(dtCardName);
                // Only the first template card is used. An empty Card_Master in the template
                // throws here and the import returns false. selectedCardId is later used to find
                // the template's ImageSave rows.
                string selectedCardId = dtCardName.Rows[0]["CardId"].ToString();


                DataTable dtActualCardInfo;
                if (ConnectionHelper.ActiveConnection == "Default")
                {

                    // One SQLite batch inserts the card and returns last_insert_rowid() as a
                    // one-cell table, which gives the new CardId.
                    SQLiteDataAdapter sda = new SQLiteDataAdapter("insert into Card_Master (CardName,ProjectId,CardWidth,CardHeight, Orientation) select '" + CardName.Replace("'", "''") + "','" + ProjectId + "', CardWidth, CardHeight, Orientation from CTemplate.Card_Master; select last_insert_rowid();", dbCon);
                    dtActualCardInfo = new DataTable();
                    sda.Fill(dtActualCardInfo);
                }
                else
                {
                    // For other databases, the dimensions are read from the template and inserted
                    // through ConnectionHelper. The largest CardId is then taken as the id of the
                    // row just inserted.
                    SQLiteDataAdapter daDimension = new SQLiteDataAdapter("select CardWidth, CardHeight, Orientation from CTemplate.Card_Master;", dbCon);
                    DataTable dtDimension = new DataTable();
                    daDimension.Fill(dtDimension);
                    // SqlNumber throws FormatException if a width or height is empty or not
                    // numeric, so the import stops and returns false.
                    ConnectionHelper.ExecuteNonQuery("INSERT INTO Card_Master(CardName,ProjectId,CardWidth,CardHeight, Orientation)VALUES('" + CardName.Replace("'", "''") + "'," + ProjectId + "," + SqlNumber(dtDimension.Rows[0]["CardWidth"]) + ", " + SqlNumber(dtDimension.Rows[0]["CardHeight"]) + ", '" + dtDimension.Rows[0]["Orientation"].ToString().Replace("'", "''") + "')");
                    dtActualCardInfo = ConnectionHelper.ExecuteDataTable("SELECT MAX(CardId) FROM Card_Master");
                }

                // newCardId is kept as text and concatenated into every later statement and into
                // the name Card_<id>.
                string newCardId = dtActualCardInfo.Rows[0][0].ToString();

                if (ConnectionHelper.ActiveConnection == "Default")
                {
                    // On "Default" every row of CTemplate.Card_Graphic is copied with the new
                    // CardId. The other branch copies only the first row.
                    cmd.CommandText = "insert into Card_Graphic (CardId,FrontBgColor,BackBgColor,FrontBgPic,BackBgPic) select " + newCardId + ",FrontBgColor,BackBgColor,FrontBgPic,BackBgPic from CTemplate.Card_Graphic";
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    SQLiteDataAdapter sdaCardGraphic = new SQLiteDataAdapter("select FrontBgColor,BackBgColor,FrontBgPic,BackBgPic from CTemplate.Card_Graphic", dbCon);
                    DataTable dtCardGraphic = new DataTable();
                    sdaCardGraphic.Fill(dtCardGraphic);
                    ConnectionHelper.ExecuteNonQuery("insert into Card_Graphic (CardId,FrontBgColor,BackBgColor,FrontBgPic,BackBgPic)VALUES(" + newCardId + ",'" + dtCardGraphic.Rows[0]["FrontBgColor"].ToString().Replace("'", "''") + "','" + dtCardGraphic.Rows[0]["BackBgColor"].ToString().Replace("'", "''") + "','" + dtCardGraphic.Rows[0]["FrontBgPic"].ToString().Replace("'", "''") + "','" + dtCardGraphic.Rows[0]["BackBgPic"].ToString().Replace("'", "''") + "')");

                }

                SQLiteDataAdapter sdaDesigns = new SQLiteDataAdapter("select * from CTemplate.Design_Master", dbCon);
                DataTable dtDesigns = new DataTable();
                sdaDesigns.Fill(dtDesigns);

                string designFields = "";

                // A fresh map is created for this import; rows are added at the end of each design
                // pass.
                dtRecs = new System.Data.DataTable();
                dtRecs.Columns.Add("OldDesignId");
                dtRecs.Columns.Add("NewDesignId");

                foreach (DataRow dr in dtDesigns.Rows)
                {
                    string nwId = "";

                    // Oracle and Access take the new DesignId as the largest DesignId after the
                    // insert.
                    if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                    {
                        ConnectionHelper.ExecuteNonQuery("insert into Design_Master (CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values ('" + newCardId + "','" + dr["TypeId"].ToString().Replace("'", "''") + "','" + dr["ControlUniqueName"].ToString().Replace("'", "''") + "','" + dr["Place"].ToString().Replace("'", "''") + "','" + dr["NonPrintEntry"].ToString().Replace("'", "''") + "','" + dr["Zindex"].ToString().Replace("'", "''") + "') ");
                        using (DataTable dtNwId = ConnectionHelper.ExecuteDataTable("SELECT MAX(DesignId) From Design_Master"))
                        {
                            nwId = dtNwId.Rows[0][0].ToString();
                        }
                    }
                    else
                    {
                        // Other databases append ConnectionHelper.GetLastInsertRowID to the
                        // insert, so the same call returns the new id as the first cell.
                        using (DataTable dtNwId = ConnectionHelper.ExecuteDataTable("insert into Design_Master (CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values ('" + newCardId + "','" + dr["TypeId"].ToString().Replace("'", "''") + "','" + dr["ControlUniqueName"].ToString().Replace("'", "''") + "','" + dr["Place"].ToString().Replace("'", "''") + "','" + dr["NonPrintEntry"].ToString().Replace("'", "''") + "','" + dr["Zindex"].ToString().Replace("'", "''") + "'); " + ConnectionHelper.GetLastInsertRowID))
                        {
                            nwId = dtNwId.Rows[0][0].ToString();
                        }
                    }

                    // Collects the column list for the card's data table. For example, design 12
                    // of type 1 and design 13 of type 3 give "Field_12 <type>,Field_13
                    // <type>,Field_ImgType_13 <short type>,"; the trailing comma is removed before
                    // the table is created.
                    designFields = designFields + "Field_" + nwId + " " + ConnectionHelper.DataTypeString + ",";

                    // Types "3" and "9" get a second Field_ImgType_<id> column. These are the only
                    // columns the image pass below looks at.
                    if (dr["TypeId"].ToString().Equals("3") || dr["TypeId"].ToString().Equals("9"))
                        designFields = designFields + "Field_ImgType_" + nwId + " " + ConnectionHelper.DataTypeStringShort + ",";

                    if (ConnectionHelper.ActiveConnection == "Default")
                    {
                        // The old DesignId selects the template's properties, and they are copied
                        // under the new id in one statement.
                        cmd.CommandText = "insert into Design_Property (extras, DesignId, TypeDetId, PropertyValue) select extras, " + nwId + ",TypeDetId, PropertyValue from CTemplate.Design_Property where DesignId = " + SqlNumber(dr["DesignId"]);
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        using (DataTable dtDesign = new DataTable())
                        {
                            // The new id is selected as a literal column, so each read row already
                            // carries it; the inserts below still pass nwId themselves.
                            new SQLiteDataAdapter("select extras, " + nwId + ",TypeDetId, PropertyValue from CTemplate.Design_Property where DesignId = " + SqlNumber(dr["DesignId"]), dbCon).Fill(dtDesign);
                            foreach (DataRow dr1 in dtDesign.Rows)
                            {
                                // For Oracle, a non-empty extras value is inserted as '' first,
                                // then appended to the new row in 100-character pieces with ||.
                                // For example, 250 characters go in as 100, then 100, then the
                                // remaining 50.
                                if (ConnectionHelper.ActiveConnection == "Oracle")
                                {
                                    if (dr1["extras"].ToString().Equals(""))
                                    {
                                        ConnectionHelper.ExecuteNonQuery("insert into Design_Property (extras, DesignId, TypeDetId, PropertyValue)VALUES('" + dr1["extras"].ToString().Replace("'", "''") + "', " + nwId + ", " + SqlNumber(dr1["TypeDetId"]) + ",'" + dr1["PropertyValue"].ToString().Replace("'", "''") + "')");
                                    }
                                    else
                                    {
                                        ConnectionHelper.ExecuteNonQuery("insert into Design_Property (extras, DesignId, TypeDetId, PropertyValue)VALUES('', " + nwId + ", " + SqlNumber(dr1["TypeDetId"]) + ",'" + dr1["PropertyValue"].ToString().Replace("'", "''") + "')");
                                        // The row just inserted is taken to be the one with the
                                        // largest DESIGNPROPID; each append targets it.
                                        string DESIGNPROPID = ConnectionHelper.ExecuteDataTable("SELECT MAX(DESIGNPROPID) FROM Design_Property").Rows[0][0].ToString();
                                        while (dr1["extras"].ToString().Length > 100)
                                        {
                                            ConnectionHelper.ExecuteNonQuery("UPDATE Design_Property SET extras = extras || '" + dr1["extras"].ToString().Remove(100).Replace("'", "''") + "' WHERE DESIGNPROPID=" + DESIGNPROPID);
                                            dr1["extras"] = dr1["extras"].ToString().Substring(100);
                                        }
                                        ConnectionHelper.ExecuteNonQuery("UPDATE Design_Property SET extras = extras || '" + dr1["extras"].ToString().Replace("'", "''") + "' WHERE DESIGNPROPID=" + DESIGNPROPID);
                                        dr1["extras"] = dr1["extras"].ToString();
                                    }
                                }
                                else
                                    ConnectionHelper.ExecuteNonQuery("insert into Design_Property (extras, DesignId, TypeDetId, PropertyValue)VALUES('" + dr1["extras"].ToString().Replace("'", "''") + "', " + nwId + ", " + SqlNumber(dr1["TypeDetId"]) + ",'" + dr1["PropertyValue"].ToString().Replace("'", "''") + "')");
                            }

                        }
                    }
                    //update the table with new DesignId

                    DataRow drNew = dtRecs.NewRow();
                    // Records the pair for this design; the image pass looks up OldDesignId from
                    // the new id found in a column name.
                    drNew["OldDesignId"] = dr["DesignId"].ToString();
                    drNew["NewDesignId"] = nwId;
                    dtRecs.Rows.Add(drNew);
                }

                // The template card's TableName names its record table. If it is empty, no data
                // table is created and no records or images are copied, but the card and designs
                // stay imported and true is returned.
                SQLiteDataAdapter sdaTableName = new SQLiteDataAdapter("select TableName from CTemplate.Card_Master", dbCon);
                DataTable dtTableName = new DataTable();
                sdaTableName.Fill(dtTableName);
                string tableName = dtTableName.Rows[0][0].ToString();
                // Removes the trailing comma left by the design loop.
                if (designFields.EndsWith(",")) designFields = designFields.Remove(designFields.Length - 1);
                if (tableName != "")
                {

                    // Checks the attached file's sqlite_master, so a TableName that names no table
                    // in the template skips the record copy.
                    SQLiteDataAdapter daTemp = new SQLiteDataAdapter("SELECT name FROM CTemplate.sqlite_master WHERE type='table' AND name='" + tableName.Replace("'", "''") + "'", dbCon);
                    DataTable dtTemp = new DataTable();
                    daTemp.Fill(dtTemp);

                    if (dtTemp.Rows.Count > 0)
                    {

                        // Creates Card_<newCardId> with the RecId definition from
                        // ConnectionHelper, the added/modified columns, Printed, and one column
                        // per design. Printed is NUMBER on Oracle and NUMERIC elsewhere.
                        cmd.CommandText = "create table Card_" + newCardId + " (" + ConnectionHelper.RecId + " , AddedDate " + ConnectionHelper.DataTypeStringShort + ", AddedBy " + ConnectionHelper.DataTypeStringShort + ", ModifiedDate " + ConnectionHelper.DataTypeStringShort + ", ModifiedBy " + ConnectionHelper.DataTypeStringShort + ", Printed " + (ConnectionHelper.ActiveConnection == "Oracle" ? "NUMBER" : "NUMERIC") + ", " + designFields + ")";
                        // Sql Server gets its own statement with an identity RecId and TEXT
                        // columns.
                        if (ConnectionHelper.ActiveConnection == "Sql Server")
                            cmd.CommandText = "create table Card_" + newCardId + " (RecId  [int] IDENTITY(1,1) NOT NULL , AddedDate TEXT, AddedBy TEXT, ModifiedDate TEXT, ModifiedBy TEXT, Printed NUMERIC, " + designFields + ")";
                        // cmd only holds the text here: the table is created through
                        // ConnectionHelper in the active database.
                        ConnectionHelper.ExecuteNonQuery(cmd.CommandText);


                        ConnectionHelper.ExecuteNonQuery("update Card_Master set TableName = 'Card_" + newCardId + "' where CardId = " + newCardId);


                        // The template records are read through the SQLite connection; the name is
                        // quoted with SqlIdentifier because it comes from the template file.
                        cmd.CommandText = "select * from CTemplate." + SqlIdentifier(tableName);
                        SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd);
                        DataTable dtCopy = new DataTable();
                        sda.Fill(dtCopy);

                        if (ConnectionHelper.ActiveConnection == "Default")
                        {
                            // "insert ... select *" copies by position, so the template table's
                            // columns must be in the same order as the new table's.
                            cmd.CommandText = "insert into Card_" + newCardId + " select * from CTemplate." + SqlIdentifier(tableName);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // Selecting from the still empty new table gives its column names in
                            // table order for the insert list.
                            DataTable dtCards = ConnectionHelper.ExecuteDataTable("SELECT * FROM Card_" + newCardId);
                            string insertHead = "INSERT INTO Card_" + newCardId + "(";
                            // Oracle lists RecId explicitly because its value is computed per row
                            // below; other databases leave RecId out and let it be generated.
                            if (ConnectionHelper.ActiveConnection == "Oracle")
                                insertHead += "RecId, ";
                            foreach (DataColumn dc in dtCards.Columns)
                            {
                                // RecId and any Field_Bg_ column are left out of the column list.
                                if (dc.ColumnName.ToLower() != "recid" && !dc.ColumnName.Contains("Field_Bg_"))
                                    insertHead = insertHead + dc.ColumnName + ", ";
                            }
                            // Cuts the last ", " and opens the value list.
                            insertHead = insertHead.Remove(insertHead.LastIndexOf(',')) + ")VALUES(";

                            foreach (DataRow dr1 in dtCopy.Rows)
                            {
                                string strColumns = "";

                                if (ConnectionHelper.ActiveConnection == "Oracle")
                                {
                                    // The next RecId is the current maximum plus one. On the empty
                                    // table the maximum is null, its text is empty, TryParse
                                    // leaves 0, and the first row gets 1.
                                    using (DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM Card_" + newCardId))
                                    {
                                        int curId = 0;
                                        int.TryParse(dt.Rows[0][0].ToString(), out curId);
                                        strColumns = strColumns + (curId + 1).ToString() + ",";
                                    }
                                }
                                // Values are taken in the template's column order and all sent as
                                // quoted text; they must line up with the column list built from
                                // the new table.
                                foreach (DataColumn dc in dtCopy.Columns)
                                {
                                    if (dc.ColumnName != "RecId" && !dc.ColumnName.Contains("Field_Bg_"))
                                        strColumns = strColumns + "'" + dr1[dc.ColumnName].ToString().Replace("'", "''") + "', ";
                                }
                                // Drops the last comma and closes the value list.
                                string valueList = strColumns.Remove(strColumns.LastIndexOf(',')) + ")";
                                ConnectionHelper.ExecuteNonQuery(insertHead + valueList);
                            }
                        }


                        // Rereads the new table so the image pass sees the RecIds it now holds.
                        DataTable dtCardValues = ConnectionHelper.ExecuteDataTable("SELECT * FROM Card_" + newCardId);

                        DataTable dtImagesOfTemplate = new DataTable();
                        // The template RecIds in read order. Row n of the new table is paired with
                        // row n of this table by IndexOf.
                        new SQLiteDataAdapter("SELECT RecId FROM CTemplate." + SqlIdentifier(tableName), dbCon).Fill(dtImagesOfTemplate);

                        foreach (DataColumn dc in dtCardValues.Columns)
                        {
                            // Only Field_ImgType_ columns are handled, one per image design, with
                            // every record checked for each.
                            if (dc.ColumnName.ToLower().Contains("field_imgtype_"))
                            {
                                foreach (DataRow dr1 in dtCardValues.Rows)
                                {
                                    // The new DesignId is the column name after its prefix, for
                                    // example "field_imgtype_13" gives "13".
                                    string designId = dc.ColumnName.ToLower().Replace("field_imgtype_", "");
                                    // Finds the template's ImageSrcs row for the paired template
                                    // RecId and the old DesignId. If the map has no entry, [0]
                                    // throws and the import returns false.
                                    cmd.CommandText = "SELECT * FROM CTemplate.ImageSrcs WHERE RecId = " + SqlNumber(dtImagesOfTemplate.Rows[dtCardValues.Rows.IndexOf(dr1)]["RecId"]) + " AND DesignId=" + SqlNumber(dtRecs.Select("NewDesignId=" + designId)[0]["OldDesignId"]);
                                    using (System.Data.DataTable dt = new System.Data.DataTable())
                                    {
                                        new SQLiteDataAdapter(cmd).Fill(dt);
                                        // Records with no stored image keep the values copied into
                                        // their Field_ columns.
                                        if (dt.Rows.Count > 0)
                                        {
                                            // On "Default" the image is written to a file, and the
                                            // file path and its extension are stored in the
                                            // record's two columns.
                                            if (ConnectionHelper.ActiveConnection == "Default")
                                            {
                                                string fileName = SaveImage(dt.Rows[0]["imageval"].ToString(), dt.Rows[0]["FileName"].ToString());
                                                // The extension is the text after the last dot, for
                                                // example "...\Photos\48213-1500032-logo.png" gives
                                                // "png".
                                                string extension = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                cmd.CommandText = "UPDATE Card_" + newCardId + " SET Field_" + designId + "='" + fileName.Replace("'", "''") + "', Field_ImgType_" + designId + "='" + extension.Replace("'", "''") + "'  WHERE RecId = " + SqlNumber(dr1["RecId"]);
                                                ConnectionHelper.ExecuteNonQuery(cmd.CommandText);

                                                //Calling Save Properties
                                                SQLiteDataAdapter sdaprops = new SQLiteDataAdapter("select * from CTemplate.ImageSave WHERE CardId=" + SqlNumber(selectedCardId) + " And DesignId=" + SqlNumber(dtRecs.Select("NewDesignId=" + designId)[0]["OldDesignId"]) + " AND  RecId = " + SqlNumber(dr1["RecId"]), dbCon);
                                                // ImageSave rows are matched on the template card,
                                                // the old DesignId and this record's RecId in the
                                                // new table.
                                                DataTable dtprops = new DataTable();
                                                sdaprops.Fill(dtprops);
                                                foreach (DataRow dr2 in dtprops.Rows)
                                                {
                                                    // Copies each saved image property row to the new
                                                    // card, with the written file path as FileName and
                                                    // its extension as ImageType.
                                                    cmd.CommandText = "INSERT INTO ImageSave(ImgWidth, ImgHeight, DesignId, FileName, CardID, RecID, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft)Values(" + SqlNumber(dr2["ImgWidth"]) + "," + SqlNumber(dr2["ImgHeight"]) + "," + dc.ColumnName.Replace("Field_ImgType_", "") + ",'" + fileName.Replace("'", "''") + "'," + newCardId + "," + SqlNumber(dr1["RecID"]) + "," + SqlText(extension) + "," + SqlText(dr2["Transparency"]) + "," + SqlText(dr2["ChromaKey"]) + "," + SqlText(dr2["Sharpness"]) + "," + SqlText(dr2["Saturation"]) + "," + SqlText(dr2["Contrast"]) + "," + SqlText(dr2["Brightness"]) + "," + SqlText(dr2["LeftPoint"]) + "," + SqlText(dr2["Toppoint"]) + "," + SqlText(dr2["Height"]) + "," + SqlText(dr2["Width"]) + "," + SqlText(dr2["CropTop"]) + "," + SqlText(dr2["CropLeft"]) + ")";
                                                    ConnectionHelper.ExecuteNonQuery(cmd.CommandText);

                                                    // Passes the saved path and the extension of the
                                                    // template row's FileName, with the remaining
                                                    // arguments fixed literals.
                                                    ImageProcess.InsertImagePath(fileName.Replace("'", "''"), dc.ColumnName.Replace("Field_ImgType_", ""), int.Parse(newCardId), int.Parse(dr1["RecId"].ToString()), dr2["FileName"].ToString().Split('.')[dr2["FileName"].ToString().Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                }
                                            }
                                            else
                                            {
                                                //Calling Save Properties
                                                SQLiteDataAdapter sdaprops = new SQLiteDataAdapter("select * from CTemplate.ImageSave WHERE CardId=" + SqlNumber(selectedCardId) + " And DesignId=" + SqlNumber(dtRecs.Select("NewDesignId=" + designId)[0]["OldDesignId"]) + " AND  RecId = " + SqlNumber(dtImagesOfTemplate.Rows[dtCardValues.Rows.IndexOf(dr1)]["RecId"]), dbCon);
                                                // Here ImageSave rows are matched on the paired
                                                // template RecId, while inserts below use the new
                                                // table's RecId.
                                                DataTable dtprops = new DataTable();
                                                sdaprops.Fill(dtprops);
                                                foreach (DataRow dr2 in dtprops.Rows)
                                                {
                                                    // For Oracle the decoded image bytes are bound as a
                                                    // blob into FileName, and ImageType is the literal
                                                    // 'png'.
                                                    if (ConnectionHelper.ActiveConnection == "Oracle")
                                                    {
                                                        using (OracleConnection conn = ConnectionHelper.OracleCon())
                                                        {
                                                            OracleCommand oracleCmd = new OracleCommand("INSERT INTO ImageSave(ImgWidth, ImgHeight, DesignId, FileName, CardID, RecID, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft)Values(" + SqlNumber(dr2["ImgWidth"]) + "," + SqlNumber(dr2["ImgHeight"]) + "," + dc.ColumnName.ToLower().Replace("field_imgtype_", "") + ",:FileName," + newCardId + "," + SqlNumber(dr1["RecId"]) + ",'png'," + SqlText(dr2["Transparency"]) + "," + SqlText(dr2["ChromaKey"]) + "," + SqlText(dr2["Sharpness"]) + "," + SqlText(dr2["Saturation"]) + "," + SqlText(dr2["Contrast"]) + "," + SqlText(dr2["Brightness"]) + "," + SqlText(dr2["LeftPoint"]) + "," + SqlText(dr2["Toppoint"]) + "," + SqlText(dr2["Height"]) + "," + SqlText(dr2["Width"]) + "," + SqlText(dr2["CropTop"]) + "," + SqlText(dr2["CropLeft"]) + ")", conn);
                                                            oracleCmd.CommandType = CommandType.Text;
                                                            oracleCmd.Parameters.Add(":FileName", OracleType.Blob).Value = Convert.FromBase64String(dt.Rows[0]["imageval"].ToString().Replace("'", "''"));
                                                            oracleCmd.ExecuteNonQuery();
                                                            // The Oracle connection is closed after each insert;
                                                            // the using block also disposes it.
                                                            conn.Close();

                                                            // These branches pass the base64 image text, not a
                                                            // file path, to InsertImagePath.
                                                            ImageProcess.InsertImagePath(dt.Rows[0]["imageval"].ToString().Replace("'", "''"), dc.ColumnName.ToLower().Replace("field_imgtype_", ""), int.Parse(newCardId), int.Parse(dr1["RecId"].ToString()), dr2["FileName"].ToString().Split('.')[dr2["FileName"].ToString().Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        }
                                                    }
                                                    // This is a separate if, so after the Oracle branch
                                                    // the Access and Sql Server tests run too, and
                                                    // neither matches.
                                                    if (ConnectionHelper.ActiveConnection == "Access")
                                                    {
                                                        using (OleDbConnection conn = ConnectionHelper.AccessCon())
                                                        {
                                                            // Same insert as the Oracle branch, through an OleDb
                                                            // connection with the bytes as a binary parameter.
                                                            OleDbCommand oleDbCmd = new OleDbCommand("INSERT INTO ImageSave(ImgWidth, ImgHeight, DesignId, FileName, CardID, RecID, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft)Values(" + SqlNumber(dr2["ImgWidth"]) + "," + SqlNumber(dr2["ImgHeight"]) + "," + dc.ColumnName.ToLower().Replace("field_imgtype_", "") + ",:FileName," + newCardId + "," + SqlNumber(dr1["RecId"]) + ",'png'," + SqlText(dr2["Transparency"]) + "," + SqlText(dr2["ChromaKey"]) + "," + SqlText(dr2["Sharpness"]) + "," + SqlText(dr2["Saturation"]) + "," + SqlText(dr2["Contrast"]) + "," + SqlText(dr2["Brightness"]) + "," + SqlText(dr2["LeftPoint"]) + "," + SqlText(dr2["Toppoint"]) + "," + SqlText(dr2["Height"]) + "," + SqlText(dr2["Width"]) + "," + SqlText(dr2["CropTop"]) + "," + SqlText(dr2["CropLeft"]) + ")", conn);
                                                            oleDbCmd.CommandType = CommandType.Text;
                                                            oleDbCmd.Parameters.Add(":FileName", OleDbType.Binary).Value = Convert.FromBase64String(dt.Rows[0]["imageval"].ToString().Replace("'", "''"));
                                                            oleDbCmd.ExecuteNonQuery();
                                                            conn.Close();

                                                            ImageProcess.InsertImagePath(dt.Rows[0]["imageval"].ToString().Replace("'", "''"), dc.ColumnName.ToLower().Replace("field_imgtype_", ""), int.Parse(newCardId), int.Parse(dr1["RecId"].ToString()), dr2["FileName"].ToString().Split('.')[dr2["FileName"].ToString().Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        }

                                                    }
                                                    else if (ConnectionHelper.ActiveConnection == "Sql Server")
                                                    {

                                                        using (System.Data.SqlClient.SqlConnection conn = ConnectionHelper.sqlServerCon())
                                                        {
                                                            // cmd only holds the statement text; it runs through
                                                            // the SqlCommand below on the Sql Server connection.
                                                            cmd.CommandText = "INSERT INTO ImageSave(ImgWidth, ImgHeight, DesignId, FileName, CardID, RecID, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft)Values(" + SqlNumber(dr2["ImgWidth"]) + "," + SqlNumber(dr2["ImgHeight"]) + "," + dc.ColumnName.Replace("Field_ImgType_", "") + ",@FileName," + newCardId + "," + SqlNumber(dr1["RecId"]) + ",'png'," + SqlText(dr2["Transparency"]) + "," + SqlText(dr2["ChromaKey"]) + "," + SqlText(dr2["Sharpness"]) + "," + SqlText(dr2["Saturation"]) + "," + SqlText(dr2["Contrast"]) + "," + SqlText(dr2["Brightness"]) + "," + SqlText(dr2["LeftPoint"]) + "," + SqlText(dr2["Toppoint"]) + "," + SqlText(dr2["Height"]) + "," + SqlText(dr2["Width"]) + "," + SqlText(dr2["CropTop"]) + "," + SqlText(dr2["CropLeft"]) + ")";
                                                            using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(cmd.CommandText, conn))
                                                            {
                                                                // The image bytes decoded from base64 are bound as
                                                                // an Image-typed value.
                                                                sqlCommand.Parameters.Add("@FileName", System.Data.SqlDbType.Image).Value = Convert.FromBase64String(dt.Rows[0]["imageval"].ToString().Replace("'", "''"));
                                                                sqlCommand.ExecuteNonQuery();
                                                            }
                                                            ImageProcess.InsertImagePath(dt.Rows[0]["imageval"].ToString().Replace("'", "''"), dc.ColumnName.Replace("Field_ImgType_", ""), int.Parse(newCardId), int.Parse(dr1["RecId"].ToString()), dr2["FileName"].ToString().Split('.')[dr2["FileName"].ToString().Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                // Closing the connection detaches CTemplate, so a later import can attach another
                // file.
                dbCon.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Closing lets go of the attached file, so that the next import can attach one.
                ConnectionHelper.sqlCon().Close();
                // No message is shown, so callers only see false.
                return false;
            }
        }

        /// <summary>
        /// Writes a template image into the Photos folder and gives its file name (kept apart so
        /// that the import itself touches no WPF type).
        /// </summary>
        private string SaveImage(string imageval, string templateFileName)
        {
            // The BitmapImage is put in an Image control sized to the bitmap, so ControlToImage
            // can render it as a BitmapSource for the PNG encoder.
            System.Windows.Controls.Image control = new System.Windows.Controls.Image();
            BitmapImage bi = DataEntryViewModel.Base64ToImage(imageval);
            control.Source = bi;
            control.Width = bi.Width;
            control.Height = bi.Height;

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(MITANIA.FrontEnd.ViewModel.ControlToImage.GetImageOfControl(control) as BitmapSource));
            MemoryStream memoryStream = new MemoryStream();
            // The encoded PNG stays in memory and is read back as a System.Drawing.Bitmap for
            // saving to disk.
            encoder.Save(memoryStream);

            System.Drawing.Bitmap bmap = new System.Drawing.Bitmap(memoryStream);
            // The file name is the base directory's Photos folder, two random numbers and the last
            // backslash segment of the template file name. For example "C:\imgs\logo.png" becomes
            // "Photos\48213-1500032-logo.png".
            string fileName = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + GetRandomString() + "-" + GetRandomString() + "-" + templateFileName.Split('\\')[templateFileName.Split('\\').Length - 1];
            // The bitmap was decoded from PNG data and is saved without a format argument, so it
            // keeps that format whatever extension the name has.
            bmap.Save(fileName);
            return fileName;
        }

        /// <summary>
        /// Checks that the value reads as an invariant-culture decimal, with sign, point and
        /// exponent allowed, and returns the original text unchanged. For example "12.5" passes as
        /// "12.5", while null, DBNull or "" become "" and throw FormatException.
        /// </summary>
        private static string SqlNumber(object value)
        {
            string text = Convert.ToString(value);
            decimal number;
            if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw new FormatException("Invalid numeric value: " + text);
            return text;
        }

        /// <summary>
        /// Wraps the value in single quotes and doubles inner ones: O'Neil becomes 'O''Neil'. Null
        /// or DBNull become ''.
        /// </summary>
        private static string SqlText(object value)
        {
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Wraps the name in double quotes and doubles inner ones, so my"tab becomes "my""tab".
        /// </summary>
        private static string SqlIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private string GetRandomString()
        {
            // A new Random is created on each call. Next returns 10000 up to 1999999, since the
            // upper bound is excluded.
            Random rand = new Random();

            return rand.Next(10000, 2000000).ToString();
        }
    }

    public class ReportModel
    {
        /// <summary>
        /// DesignId is a comma-separated id list placed inside IN (...), for example "12,13". Only
        /// designs whose type is PHOTO or SIGNATURE come back, with their DesignId and TypeName.
        /// </summary>
        public DataTable GetImageFields(string DesignId)
        {
            try
            {
                return ConnectionHelper.ExecuteDataTable("select dm.DesignId, ftm.TypeName from Design_Master dm inner join FieldType_Master ftm on  dm.TypeId = ftm.TypeId where designid in (" + DesignId + ") and ftm.TypeName in ('PHOTO','SIGNATURE')");
            }
            catch (Exception ex)
            {
                // Any failure, including an empty list that leaves "in ()", returns null without a
                // message box.
                return null;
            }
        }
    }
}
