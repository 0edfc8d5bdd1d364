using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using MITANIA.FrontEnd.ViewModel;
using MITANIA.FrontEnd.DataAccess;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Drawing;

namespace MITANIA.FrontEnd.Model
{
    #region Data Entry Model
    /// <summary>
    /// Instance members work on the card set in CardId or passed as arguments. Static members are
    /// shared by every instance, so the totals and source tables they hold reflect whichever call
    /// ran last.
    /// </summary>
    public class DEntry
    {
        #region Global Variables
        /// <summary>
        /// Records the type argument of the latest LoadCardRecords call. An empty string there
        /// means a filtered load; any other value means a free-text search.
        /// </summary>
        public static string SearchType = "";
        long _cardid;
        /// <summary>
        /// Backing store for dtlivelnk: rows of the linked source, one per record, with a
        /// UFLDEXCELREFNEW_U key column and a Printed column. The Sql Server, Oracle and Access
        /// branches of the single-record loader count and index these rows.
        /// </summary>
        static DataTable _dtlivelnk = null;
        /// <summary>
        /// Number of records that matched the last single-record load. It is public and static, and
        /// it is rewritten on each filtered load, with 0 when nothing matches.
        /// </summary>
        public static decimal totalrecords = decimal.Zero;
        public static string Uniquevalue = "";
        /// <summary>
        /// Separator array used with string.Split to break a DbField mapping into parts. A DbField
        /// that contains this marker carries literal text around a column name. Splitting with
        /// RemoveEmptyEntries drops the empty piece when the value starts with the marker, which
        /// shifts the column to index 0.
        /// </summary>
        public static string[] strsp = new string[] { "1####<Folderstring>####1" };
        /// <summary>
        /// Type of the linked source last read by the single-record loader: "Sql Server", "Oracle",
        /// "Access" or "Excel". It keeps its previous value after local loads.
        /// </summary>
        public static string livelinktype = "Access";
        /// <summary>
        /// Whole Excel sheet held in memory. The Excel branches filter it with DataTable.Select
        /// instead of querying a database, and the table-returning loader may hand back this same
        /// instance.
        /// </summary>
        public static DataTable dsExcel = null;
        /// <summary>
        /// RecId list from the last local single-record load, in the query's order. The record to
        /// show is picked from it by position.
        /// </summary>
        public static DataTable dttotal = null;
        #endregion

        #region Database Interaction Methods

        //Method to fetch the cards
        public System.ComponentModel.ICollectionView DataEntryCardTemplates(string ProjectId)
        {
            // Access sorts with lcase and the other connections with lower, giving a
            // case-insensitive order by card name in each dialect. The project filter comes from
            // ProjectViewModel.projectID.
            DataTable dtCardTemplates = ConnectionHelper.ActiveConnection =="Access"?
                ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master where ProjectId=" + ProjectViewModel.projectID + " Order By lcase(CardName)") :
                ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master where ProjectId=" + ProjectViewModel.projectID + " Order By lower(CardName)");

            // When the Oracle result carries upper-case column names, they are renamed to CardId
            // and CardName so bindings that use the mixed-case names keep working. The check is by
            // position, so the select list must stay in the order CardId, CardName.
            if (ConnectionHelper.ActiveConnection == "Oracle")
            {
                if (dtCardTemplates.Columns[0].ColumnName == "CARDID")
                    dtCardTemplates.Columns[0].ColumnName = "CardId";

                if (dtCardTemplates.Columns[1].ColumnName == "CARDNAME")
                    dtCardTemplates.Columns[1].ColumnName = "CardName";
            }
            // The default view of the DataTable is returned. Every binding to that same table
            // therefore shares one view, with the rows in SQL order and one current-item position.
            return CollectionViewSource.GetDefaultView(dtCardTemplates);
        }


        public System.ComponentModel.ICollectionView DataEntryCardTemplatesRept(string ProjectId)
        {
            // Runs the same query as DataEntryCardTemplates. This variant renames the Oracle
            // columns by name rather than by position and then adds a leading entry.
            DataTable dtCardTemplates = ConnectionHelper.ActiveConnection == "Access" ?
                ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master where ProjectId=" + ProjectViewModel.projectID + " Order By lcase(CardName)") :
                ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master where ProjectId=" + ProjectViewModel.projectID + " Order By lower(CardName)");

            if (ConnectionHelper.ActiveConnection == "Oracle")
            {
                if (dtCardTemplates.Columns.Contains("CARDID"))
                    dtCardTemplates.Columns["CARDID"].ColumnName = "CardId";

                if (dtCardTemplates.Columns.Contains("CARDNAME"))
                    dtCardTemplates.Columns["CARDNAME"].ColumnName = "CardName";
            }

            // A synthetic first row with CardName "All" and CardId 0 is inserted at index 0, ahead
            // of the sorted cards. The column renames above must run first, or dr["CardName"]
            // would not find the Oracle column.
            DataRow dr = dtCardTemplates.NewRow();
            dr["CardName"] = "All";
            dr["CardId"] = "0";
            dtCardTemplates.Rows.InsertAt(dr, 0);

            return CollectionViewSource.GetDefaultView(dtCardTemplates);
        }
        /// <summary>
        /// Method to fetch the cards
        /// </summary>
        public System.ComponentModel.ICollectionView DataEntryCardTemplatesImport(string ProjectId)
        {
            // The lower() form is the default and only Access swaps in lcase, so every other
            // dialect uses lower.
            string query = "select CardId, CardName from Card_Master where ProjectId=" + ProjectViewModel.projectID + " Order By lower(CardName)";
            if (ConnectionHelper.ActiveConnection == "Access")
                query = "select CardId, CardName from Card_Master where ProjectId=" + ProjectViewModel.projectID + " Order By lcase(CardName)";
            DataTable dtCardTemplates = ConnectionHelper.ExecuteDataTable(query);

            // Unlike the two methods above, these renames run for any connection, whenever the
            // upper-case names are present.
            if (dtCardTemplates.Columns.Contains("CARDNAME"))
                dtCardTemplates.Columns["CARDNAME"].ColumnName = "CardName";

            if (dtCardTemplates.Columns.Contains("CARDID"))
                dtCardTemplates.Columns["CARDID"].ColumnName = "CardId";

            // A "--Select--" placeholder with CardId 0 is inserted as the first entry, ahead of
            // the real cards.
            DataRow dr = dtCardTemplates.NewRow();
            dr["CardName"] = "--Select--";
            dr["CardId"] = "0";
            dtCardTemplates.Rows.InsertAt(dr, 0);

            return CollectionViewSource.GetDefaultView(dtCardTemplates);
        }

        //Method to fetch all the property names and its value based on DesignId
        public static DataSet SelectPropertyValuesByDesignId(int designid)
        {
            //Execute the query and return the dataset
            return ConnectionHelper.ExecuteDataSet("SELECT F.PropertyName,D.PropertyValue " +
                                                    "FROM Fieldtype_Details F " +
                                                    "INNER JOIN Design_Property D ON D.TypeDetId = F.TypeDetId WHERE D.DesignId = " + designid);
        }

        //Method to fetch the field value by passing cardid,recordid and designid as parameters
        public static string SelectFldValue(int cardid, int recordid, int designid)
        {
            // Reads column Field_<designid> of row RecId in table Card_<cardid>. For cardid 3,
            // recordid 10 and designid 25 the query is "SELECT Field_25 FROM Card_3 WHERE
            // RecId=10". When no row matches, Rows[0] throws and the exception reaches the caller.
            return ConnectionHelper.ExecuteDataTable("SELECT Field_" + designid + " FROM Card_" + cardid + " WHERE RecId=" + recordid).Rows[0]["Field_" + designid].ToString();
        }

        /// <summary>
        /// Keeps DEFAULT_CARDTEMPLATE at a single row. Every existing row is deleted, then one row
        /// with the card id and ProjectViewModel.projectID is inserted. Quotes in cardId are
        /// doubled and null becomes an empty string. Any database error is swallowed, so the delete
        /// may have run without the insert.
        /// </summary>
        public void InsertDefaultCardTemplate(string cardId)
        {
            try
            {
                //Delete all the entries from the DEFAULT_CARDTEMPLATE table
                ConnectionHelper.ExecuteNonQuery("delete from DEFAULT_CARDTEMPLATE");
                //Insert the entry into All For Default Card Settings
                ConnectionHelper.ExecuteNonQuery("insert into DEFAULT_CARDTEMPLATE (CardID,ProjectID) " +
                                "values('" + (cardId ?? "").Replace("'", "''") + "','" + ProjectViewModel.projectID + "')");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the PropertyValue stored for one property, matched on ActualPropertyName, of one
        /// design element. The SQLiteCommand only holds the text; the query actually runs through
        /// ConnectionHelper.ExecuteDataTable with the same SQL.
        /// </summary>
        public static string SelectPropertyValue(string propertyname, string designid)
        {
            try
            {
                using (SQLiteCommand objSQLiteCommand = ConnectionHelper.sqlCon().CreateCommand())
                {
                    objSQLiteCommand.CommandText = "SELECT D.PropertyValue " +
                                                "FROM Design_Property D " +
                                                "INNER JOIN FieldType_Details F ON F.TypeDetId = D.TypeDetId " +
                                                "WHERE F.ActualPropertyName='" + (propertyname ?? "").Replace("'", "''") + "' and D.DesignId=" + designid;
                    using (DataTable dtCardMaster = ConnectionHelper.ExecuteDataTable(
                                                    "SELECT D.PropertyValue " +
                                                    "FROM Design_Property D " +
                                                    "INNER JOIN FieldType_Details F ON F.TypeDetId = D.TypeDetId " +
                                                    "WHERE F.ActualPropertyName='" + (propertyname ?? "").Replace("'", "''") + "' and D.DesignId=" + designid))
                    {
                        // Only the first matching row is read. No match, or any exception such as
                        // a failed connection, yields an empty string.
                        return dtCardMaster.Rows.Count > 0 ? dtCardMaster.Rows[0][0].ToString() : "";
                    }
                }
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Card whose design and settings DataEntryLoadControls and PrinterSttng read; it must be
        /// set before those properties are used.
        /// </summary>
        public long CardId
        {
            get { return _cardid; }
            set { _cardid = value; }
        }

        /// <summary>
        /// Static wrapper over _dtlivelnk, so the linked-source rows are shared by all instances
        /// and stay in place between calls.
        /// </summary>
        public static DataTable dtlivelnk
        {
            get { return DEntry._dtlivelnk; }
            set { DEntry._dtlivelnk = value; }
        }
        #endregion

        /// <summary>
        /// Method to load the data entry control databases
        /// </summary>
        public DataSet DataEntryLoadControls
        {
            // Every read of this property runs the three queries again. The DataSet holds, in
            // order: the card's design elements sorted by ZIndex; their property values, limited
            // to the listed property names; and the card size, backgrounds, printer settings and
            // print sides joined from Card_Master and Card_Graphic.
            get
            {
                using (SQLiteConnection Con = ConnectionHelper.sqlCon())
                {
                    // Oracle and Access run one statement per command, so each query runs on its
                    // own into the shared DataSet. The other connections send the three statements
                    // as one batch separated by semicolons.
                    if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                    {
                        DataSet ds = new DataSet();
                        
                        ConnectionHelper.ExecuteDataSet(ds, "select dm.DesignId, dm.ControlUniqueName, ftm.TypeName, dm.Place, ftm.AllowInput, dm.NonPrintEntry,dm.ZIndex from Design_Master dm inner join FieldType_Master ftm on dm.TypeId = ftm.TypeId where dm.CardId = " + CardId + " order by dm.ZIndex");
                        // The first join is wrapped in parentheses, the form Access SQL needs when
                        // a query has more than one join. The batch version below omits them.
                        ConnectionHelper.ExecuteDataSet(ds, "select dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName from (Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId ) inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId where CardId = " + CardId + " and ActualPropertyName in ('Field Name', 'Height', 'Width', 'Left', 'Top','Text','Data','Symbology','BorderThickness','BorderBrush','Number','Step','Track1','Track2','Track3','Position','Interpretation','Foreground','MaxLength','DataType','Mandatory','CharacterCasing','FillUnusedLeadingSpaceWith','AutoReduceText','List','Format', 'ApplyCondition', 'Condition', 'ConditionField', 'ConditionCriteria', 'ConditionValue','CustomFormat','DeviceName', 'Track1StartSentinal', 'Track1EndSentinal', 'Track2StartSentinal', 'Track2EndSentinal', 'Track3StartSentinal', 'Track3EndSentinal', 'Unique')");
                        // This card query has no ORDER BY; PrinterSttng reads the first row of the
                        // table it produces.
                        ConnectionHelper.ExecuteDataSet(ds, "select cm.CardWidth, cm.CardHeight, FrontBgColor, FrontBgPic, BackBgColor, BackBgPic, PrinterSettings, Print_Sides from Card_Master cm inner join Card_Graphic cg on cm.CardId = cg.CardId where cm.CardId = " + CardId);
                        return ds;
                    }
                    // The first two statements each end with a semicolon, so the concatenation
                    // strSql + strSql2 + strSql3 forms three separate statements.
                    String strSql = "select dm.DesignId, dm.ControlUniqueName, ftm.TypeName, dm.Place, ftm.AllowInput, dm.NonPrintEntry,dm.ZIndex from Design_Master dm inner join FieldType_Master ftm on dm.TypeId = ftm.TypeId where dm.CardId = " + CardId + " order by dm.ZIndex;";
                    String strSql2 = "select dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName from Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId where CardId = " + CardId + " and ActualPropertyName in ('Field Name', 'Height', 'Width', 'Left', 'Top','Text','Data','Symbology','BorderThickness','BorderBrush','Number','Step','Track1','Track2','Track3','Position','Interpretation','Foreground','MaxLength','DataType','Mandatory','CharacterCasing','FillUnusedLeadingSpaceWith','AutoReduceText','List','Format', 'ApplyCondition', 'Condition', 'ConditionField', 'ConditionCriteria', 'ConditionValue','CustomFormat','DeviceName', 'Track1StartSentinal', 'Track1EndSentinal', 'Track2StartSentinal', 'Track2EndSentinal', 'Track3StartSentinal', 'Track3EndSentinal', 'Unique');";
                    String strSql3 = "select cm.CardWidth, cm.CardHeight, FrontBgColor, FrontBgPic, BackBgColor, BackBgPic, PrinterSettings, Print_Sides from Card_Master cm inner join Card_Graphic cg on cm.CardId = cg.CardId where cm.CardId = " + CardId;
                    return ConnectionHelper.ExecuteDataSet(strSql + strSql2 + strSql3);
                }
            }
        }

        /// <summary>
        /// Reads PrinterSettings from the card row, the third table of DataEntryLoadControls, so
        /// every read re-runs all three design queries. An empty string comes back when the card
        /// has no Card_Graphic row.
        /// </summary>
        public string PrinterSttng
        {
            get
            {
                using (SQLiteConnection Con = ConnectionHelper.sqlCon())
                {
                    // The using block disposes the third table after its value is read; the
                    // DataSet is rebuilt on the next property access.
                    using (DataTable dt= DataEntryLoadControls.Tables[2])
                    {
                        if (dt.Rows.Count > 0)
                            return dt.Rows[0]["PrinterSettings"].ToString();
                    }
                    return "";
                }
            }
        }

        public DataSet DataEntryLoadControlsQuick(string CardId)
        {
            // Lighter form of DataEntryLoadControls, sent as one three-statement batch. It orders
            // elements by TypeId, reads a shorter property list and omits Print_Sides. The filter
            // uses the CardId property of this instance.
            return ConnectionHelper.ExecuteDataSet("select dm.DesignId, ftm.TypeName, dm.Place, ftm.AllowInput, dm.NonPrintEntry from Design_Master dm inner join FieldType_Master ftm on dm.TypeId = ftm.TypeId where dm.CardId = " + this.CardId + " order by ftm.TypeId;select dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName from Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId where CardId = " + this.CardId + " and ActualPropertyName in ('Field Name', 'Height', 'Width', 'Left', 'Top','Text','Data','Symbology','BorderThickness','BorderBrush','Number','Step','Track1','Track2','Track3','Position','Interpretation','Foreground','MaxLength','DataType','Mandatory','CharacterCasing','FillUnusedLeadingSpaceWith','AutoReduceText');select cm.CardWidth, cm.CardHeight, FrontBgColor, FrontBgPic, BackBgColor, BackBgPic, PrinterSettings from Card_Master cm inner join Card_Graphic cg on cm.CardId = cg.CardId where cm.CardId = " + this.CardId);
        }

        /// <summary>
        /// Method to return the connection properties of the card for LiveLink
        /// </summary>
        /// <param name="CardId"></param>
        public DataTable LiveLink(string CardId)
        {
            // Returns the link settings for a card: LiveLinkId, TableName, LinkedTo and
            // ConnectionString. These are the columns LoadCardRecords reads from its liveLinkRow
            // argument. CardId is inserted into the SQL as given.
            return ConnectionHelper.ExecuteDataTable("select LiveLinkId, TableName, LinkedTo, ConnectionString from Card_LiveLink where CardId = " + CardId);
        }
        /// <summary>
        /// Reports the state of the card's data table: "NOTCREATED" when Card_Master.TableName is
        /// empty, "UPDATED" when Updated is "1", and "CREATED" otherwise.
        /// </summary>
        public string TableCreated(long CardId)
        {
            try
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("select TableName, Updated from Card_Master where CardId = " + CardId);
                if (dt.Rows[0]["TableName"].ToString() == "") return "NOTCREATED";
                if (dt.Rows[0]["Updated"].ToString() == "1") return "UPDATED";
            }
            catch (Exception)
            {
            }
            // This line is also reached when the card row is missing or the query fails, because
            // the exception is swallowed; those cases therefore report "CREATED".
            return "CREATED";
        }

        /// <summary>
        /// Returns the Field Name and Text property rows of one design element, or an empty table
        /// when that element's field type does not allow input.
        /// </summary>
        public DataTable GetRecordFieldNames(long CardId, string DesignId)
        {
            DataTable dt = ConnectionHelper.ExecuteDataTable("select dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName, dm.TypeID from (Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId) inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId where CardId =" + CardId + " and ActualPropertyName in ('Field Name','Text') and dp.DesignId=" + DesignId);
            // Fallback query that looks only for the Text property, using unparenthesised joins
            // and a quoted CardId.
            if (dt.Rows.Count == 0)
                dt = ConnectionHelper.ExecuteDataTable("select dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName from Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId where CardId ='" + CardId + "' and ActualPropertyName in ('Text') and dp.DesignId=" + DesignId);
            // Looks up AllowInput for the element's field type. The rows are cleared unless the
            // value is "1"; the columns stay, so the result is an empty table of the same shape.
            // When no type row is found, the rows are kept.
            DataTable dtAllowInput = ConnectionHelper.ExecuteDataTable("Select AllowInput FROM FieldType_Master WHERE TypeId=(Select TypeId FROM Design_Master WHERE DesignId=" + DesignId + ")");
            if (dtAllowInput.Rows.Count > 0)
            {
                if (dtAllowInput.Rows[0][0].ToString() != "1")
                    dt.Rows.Clear();
            }
            return dt;
        }

        /// <summary>
        /// Returns the highest RecId in Card_&lt;CardIds&gt;, or 0 when there is none.
        /// </summary>
        public int GetRecordID(int CardIds)
        {
            try
            {
                //Fetch the last recordid
                using (DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT Max(RecId) from Card_" + CardIds))
                {
                    // On an empty table Max returns a database null, and Convert.ToInt32 throws on
                    // DBNull. The catch below then returns 0, so 0 also covers a missing table or
                    // a failed connection.
                    return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0][0]) : 0;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns, as a string, the largest value of the named field read as an integer.
        /// </summary>
        public string GetAutoincrementID(int CardIds, string fieledname)
        {
            try
            {
                // Casting makes the maximum numeric: for stored values "7", "12" and "3" the
                // result is "12", where a text comparison would give "7". Access uses CLng for the
                // same conversion.
                string qry = "SELECT Max(Cast(" + fieledname + " as INTEGER)) from Card_" + CardIds;
                if (ConnectionHelper.ActiveConnection == "Access")
                    qry = "SELECT Max(CLng(" + fieledname + ")) from Card_" + CardIds;
                using (SQLiteConnection Con = ConnectionHelper.sqlCon())
                {
                    using (DataTable dt = ConnectionHelper.ExecuteDataTable(qry))
                    {
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            String strResultValue = dt.Rows[0][0].ToString();
                            // An empty table gives a database null, which ToString turns into ""
                            // and which is reported as "0". No rows, or an exception, give
                            // string.Empty instead, so an empty card and a failure return
                            // different strings.
                            return strResultValue.Equals(string.Empty) ? "0" : strResultValue;
                        }
                    }
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        //Method to return total available records in the card table
        public static int SelectRecordCount(long cardid)
        {
            // Returns the row count of Card_<cardid>. If the count query gives no row at all the
            // method returns 1, and a failed query throws to the caller.
            using (DataTable dt = ConnectionHelper.ExecuteDataTable("Select count(*) from Card_" + cardid))
            {
                return dt.Rows.Count > 0 ? int.Parse(dt.Rows[0][0].ToString()) : 1;
            }
        }

        /// <summary>
        /// Copies one reader row into drNew using the mapping rows of dtLink, so each DbField
        /// column of the reader goes to Field_&lt;CardField&gt;. The reader must already be
        /// positioned on a row, and drNew's table must contain every target column.
        /// </summary>
        public static void AddSqlRow(System.Data.IDataReader rd, DataRow drNew, DataTable dtLink)
        {
            foreach (DataRow dr in dtLink.Rows)
            {
                // Binary values are treated as images. The type-name check matches byte arrays
                // only, so a database null or any other value takes the text branch.
                if (rd[dr["DbField"].ToString()].GetType().ToString() == "System.Byte[]")
                {
                    // Image.FromStream throws if the bytes are not a readable image, and that
                    // exception leaves this method.
                    Image imgReadPhoto = Image.FromStream(new MemoryStream((byte[])rd[dr["DbField"].ToString()]));
                    // Each image gets a fresh random file name under the Temp folder of the
                    // application start-up path, e.g. Temp\123456-234567-345678-12.png for
                    // CardField 12.
                    string strImagePath = System.Windows.Forms.Application.StartupPath + "\\Temp\\" + GetImgName(dr["CardField"].ToString());
                    try
                    {
                        imgReadPhoto.Save(strImagePath);
                    }
                    catch { }
                    // The path is stored even when saving failed, since the empty catch above
                    // hides the error. Field_ and Field_bg_ receive the same path.
                    drNew["Field_" + dr["CardField"].ToString()] = strImagePath;
                    drNew["Field_bg_" + dr["CardField"].ToString()] = strImagePath;
                }
                else
                    drNew["Field_" + dr["CardField"].ToString()] = (rd[dr["DbField"].ToString()].ToString());
            }
        }

        /// <summary>
        /// Loads one card record, the recordcount-th match counted from 1, and returns it as a
        /// DataRow or null. An empty type means QueryFilter is a SQL or DataTable filter; any other
        /// type means QueryFilter is search text matched against the fields. With liveLinkRow set,
        /// the data comes from the linked source instead of Card_&lt;CardId&gt;. Filtered loads
        /// also update totalrecords with the number of matches.
        /// </summary>
        public DataRow LoadCardRecords(long CardId, string QueryFilter, DataRow liveLinkRow, string type, int recordcount)
        {
            DataTable dt = new DataTable();
            // Set before any query runs, so it holds the type even when the load fails.
            SearchType = type;
                try
                {
                    // Filter mode. Each source branch computes totalrecords, lowers recordcount to
                    // totalrecords when it is larger, treats 0 as the last record, and then loads
                    // only the record at that position.
                    if (type.Equals(string.Empty))
                    {
                        string strDbQuery;
                        if (liveLinkRow == null)
                        {
                            // A filter that starts with one space and then "Order" is an ORDER BY
                            // clause on its own, e.g. " Order by Field_2", and it is appended
                            // directly after the table name.
                            if (QueryFilter.IndexOf("Order") == 1)
                            {
                                // dttotal keeps every matching RecId in sort order; the chosen
                                // record is then read by its RecId.
                                dttotal = ConnectionHelper.ExecuteDataTable("select recid from Card_" + CardId + QueryFilter);
                                if (dttotal.Rows.Count > 0)
                                {
                                    try
                                    {
                                        totalrecords = dttotal.Rows.Count;
                                        if (totalrecords == decimal.Zero)
                                            return null;

                                        // Worked case: with 5 matching RecIds, recordcount 7
                                        // becomes 5, recordcount 0 also becomes 5 (the last one),
                                        // and recordcount 3 picks the third RecId in dttotal.
                                        if (totalrecords < recordcount)
                                            recordcount = (int)totalrecords;
                                        
                                        if (recordcount == 0)
                                            recordcount = (int)totalrecords;
                                    }
                                    catch
                                    {

                                    }
                                    // The sort clause stays after the RecId test, giving for
                                    // example "select * from Card_7 where recid=42  Order by
                                    // Field_2".
                                    strDbQuery = "select * from Card_" + CardId + " where recid=" + dttotal.Rows[recordcount - 1][0].ToString() + " " + QueryFilter;
                                }
                                else
                                {
                                    totalrecords = 0;
                                    return null;
                                }
                            }
                            else if (QueryFilter != "")
                            {
                                // Here QueryFilter is a WHERE condition without the keyword, e.g.
                                // "Field_3='A'". It is applied once to count the matches and again
                                // in the final single-row query.
                                dttotal = ConnectionHelper.ExecuteDataTable("select recid from Card_" + CardId + " where " + QueryFilter);
                                if (dttotal.Rows.Count > 0)
                                {
                                    try
                                    {
                                        totalrecords = dttotal.Rows.Count;
                                        if (totalrecords == decimal.Zero)
                                            return null;

                                        if (totalrecords < recordcount)
                                            recordcount = (int)totalrecords;
                                        
                                        if (recordcount == 0)
                                            recordcount = (int)totalrecords;
                                    }
                                    catch
                                    {

                                    }
                                    strDbQuery = "select * from Card_" + CardId + " where recid=" + dttotal.Rows[recordcount - 1][0].ToString() + " and " + QueryFilter;
                                }
                                else
                                {
                                    totalrecords = 0;
                                    return null;
                                }
                            }
                            else
                            {
                                // With no filter, every RecId of the card table counts, in the
                                // order the database returns them.
                                dttotal = ConnectionHelper.ExecuteDataTable("select recid from Card_" + CardId);
                                if (dttotal.Rows.Count > 0)
                                {
                                    try
                                    {
                                        totalrecords = dttotal.Rows.Count;
                                        if (totalrecords == decimal.Zero)
                                            return null;

                                        if (totalrecords < recordcount)
                                            recordcount = (int)totalrecords;

                                        if (recordcount == 0)
                                            recordcount = (int)totalrecords;
                                    }
                                    catch
                                    {

                                    }
                                    strDbQuery = "select * from Card_" + CardId + " WHERE recid=" + dttotal.Rows[recordcount - 1][0].ToString();
                                }
                                else
                                {
                                    totalrecords = 0;
                                    return null;
                                }
                            }
                            dt = ConnectionHelper.ExecuteDataTable(strDbQuery);
                        }
                        else
                        {
                            // Linked-source mode: the card's own table supplies only the column
                            // layout, while the values come from the external table named in
                            // TableName.
                            string strLiveLinkId = liveLinkRow["LiveLinkId"].ToString();
                            string strTable = liveLinkRow["TableName"].ToString();


                            // Card_LiveLink_Detail.CardField is compared with DesignId, which is
                            // converted per dialect before the join: CONVERT to NVARCHAR on Sql
                            // Server, TO_CHAR on Oracle, and cint on both sides for Access.
                            string detailQuery = "select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON Design_Master.DesignId = Card_LiveLink_Detail.CardField  where LiveLinkId = " + strLiveLinkId;
                            if (ConnectionHelper.ActiveConnection == "Sql Server")
                                detailQuery = "select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON CONVERT(NVARCHAR, Design_Master.DesignId) = Card_LiveLink_Detail.CardField  where LiveLinkId = " + strLiveLinkId;
                            if (ConnectionHelper.ActiveConnection == "Oracle")
                                detailQuery = "select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON TO_CHAR(Design_Master.DesignId) = Card_LiveLink_Detail.CardField  where LiveLinkId = " + strLiveLinkId;
                            // The Access form also excludes the row whose CardField is 'U', the
                            // row that names the unique key column read further down.
                            if (ConnectionHelper.ActiveConnection == "Access")
                                detailQuery = "select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON cint(Design_Master.DesignId) =cint(Card_LiveLink_Detail.CardField)  where LiveLinkId = " + strLiveLinkId + " and Card_LiveLink_Detail.CardField<>'U'";
                            using (SQLiteConnection Con = ConnectionHelper.sqlCon())
                            {
                                DataTable dtlinkdetail = ConnectionHelper.ExecuteDataTable(detailQuery);
                                // One row from the card table gives dt the card's column layout;
                                // the branches below clear its rows before use.
                                dt = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId+ " limit 1");

                                #region Sql Server
                                // The external driver is chosen by LinkedTo in the link row, not
                                // by the active local connection. A LinkedTo value that matches
                                // none of the four branches leaves dt holding the single
                                // card-table row, and the end of the method returns that row.
                                if (liveLinkRow["LinkedTo"].ToString() == "Sql Server")
                                {
                                    livelinktype = "Sql Server";
                                    SqlConnection sqlCon = new SqlConnection();
                                    // The stored connection string is used with a connect timeout
                                    // of 5000 seconds appended.
                                    sqlCon.ConnectionString = liveLinkRow["ConnectionString"].ToString() + ";Connection Timeout=5000";
                                    try
                                    {
                                        sqlCon.Open();
                                        if (sqlCon.State == ConnectionState.Open)
                                        {
                                            dt.Rows.Clear();
                                            dt.AcceptChanges();

                                            string strcolvalue = "";
                                            // Builds a comma list of source column names from
                                            // every mapping row. For a DbField that contains the
                                            // strsp marker, only the column part is kept: piece 0
                                            // when the value starts with the marker, piece 1 when
                                            // text comes before it.
                                            foreach (DataRow dr in dtlinkdetail.Rows)
                                                strcolvalue = strcolvalue + (dr["DbField"].ToString().Contains("1####<Folderstring>####1") ? (!dr["DbField"].ToString().StartsWith("1####<Folderstring>####1") ? dr["DbField"].ToString().Split(strsp, StringSplitOptions.RemoveEmptyEntries)[1] : dr["DbField"].ToString().Split(strsp, StringSplitOptions.RemoveEmptyEntries)[0]) : dr["DbField"].ToString()) + ",";

                                            // Drops the trailing comma left by the loop; with no
                                            // mapping rows the list stays empty.
                                            if (strcolvalue.EndsWith(",")) strcolvalue = strcolvalue.Remove(strcolvalue.LastIndexOf(','));

                                            // " WHERE 1=1 " lets each later condition be appended
                                            // with AND without checking whether it is the first.
                                            string QryUniqueFilter = " WHERE 1=1 ";
                                            if (QueryFilter != "" && DataEntryViewModel.lstSearch.Count > 0)
                                            {
                                                // Entries whose DbFld is "Primary Sort" or "Second
                                                // Sort" are sort choices and are kept apart. Every
                                                // other entry in DataEntryViewModel.lstSearch
                                                // becomes a condition inside one parenthesised
                                                // group.
                                                int i = 0; searchcriteria primary = null, second = null;
                                                foreach (searchcriteria sc in DataEntryViewModel.lstSearch)
                                                {
                                                    if (sc.DbFld == "Primary Sort") primary = sc;
                                                    else if (sc.DbFld == "Second Sort") second = sc;
                                                    else
                                                    {
                                                        if (i == 0)
                                                            QryUniqueFilter += " AND (  ";
                                                        // The search entry names a card field by DesignId,
                                                        // and the mapping row with that CardField supplies
                                                        // the source column.
                                                        DataRow[] drs = dtlinkdetail.Select("CardField='" + sc.DesignId + "'");
                                                        if (i > 0) QryUniqueFilter = QryUniqueFilter + " " + sc.Operator + " ";
                                                        // Each condition has the form ( column op 'value' ),
                                                        // with op taken from ReportViewModel.GetOperatorText
                                                        // and the value from ReportViewModel.FormatString.
                                                        // Entries after the first are joined by their own
                                                        // Operator, e.g. " AND (  ( Dept = 'A' ) OR ( City =
                                                        // 'B' ) )".
                                                        if (drs.Length > 0) QryUniqueFilter = QryUniqueFilter + "( " + drs[0]["DbField"].ToString() + " " + ReportViewModel.GetOperatorText(sc.OperatorString) + " '" + ReportViewModel.FormatString(sc.Search, sc.ConditionString.Replace("'", "''")) + "' ) ";

                                                        i++;
                                                    }
                                                }
                                                if (i > 0) QryUniqueFilter = QryUniqueFilter + ")";
                                            }

                                            // The record count comes from dtlivelnk, not from the
                                            // linked database, so dtlivelnk must hold the source
                                            // rows before this call. An empty table ends the load
                                            // with totalrecords 0.
                                            if (dtlivelnk.Rows.Count == 0) { totalrecords = 0; return null; }

                                            // " Printed!=0" in the filter keeps the rows whose
                                            // Printed is '1'. " Printed=0" keeps all the others,
                                            // treating null as unprinted. With 10 rows of which 4
                                            // are printed, these give 4 and 6.
                                            if (QueryFilter.Contains(" Printed!=0"))
                                                totalrecords = dtlivelnk.Select("Printed='1'").Length;
                                            else if (QueryFilter.Contains(" Printed=0"))
                                                totalrecords = dtlivelnk.Select("isnull(Printed, '0') <> '1'").Length;
                                            else
                                                totalrecords = dtlivelnk.Rows.Count;

                                            if (totalrecords < recordcount)
                                                recordcount = (int)totalrecords;

                                            if (totalrecords == decimal.Zero)
                                                return null;

                                            if (recordcount == 0)
                                                recordcount = (int)totalrecords;

                                            if (!(sqlCon.State == ConnectionState.Open))
                                                sqlCon.Open();

                                            // The mapping row with CardField 'U' names the
                                            // source's unique key column. Without that row,
                                            // Rows[0] throws and the catch below reports a
                                            // connection failure and returns null.
                                            string strcoluniquevalue = ConnectionHelper.ExecuteDataTable("select  DbField from Card_LiveLink_Detail where LiveLinkId = " + liveLinkRow["LiveLinkId"].ToString() + " AND CardField='U'").Rows[0][0].ToString(); ;
                                            DataTable dtdata = new DataTable();
                                            string[] colsel = strcolvalue.Split(',');
                                            string colvalue = "";


                                            // Aliases each mapped source column as
                                            // Field_<CardField>, e.g. DbField "Dept" for CardField
                                            // 12 gives "Dept as Field_12". The flag stops a
                                            // mapping row from being added twice when its column
                                            // appears more than once in the list.
                                            foreach (DataRow dr in dtlinkdetail.Rows)
                                            {
                                                bool gcolforomat = false;
                                                foreach (string s in colsel)
                                                {
                                                    string p = dr["DbField"].ToString();
                                                    if (p.StartsWith("1####<Folderstring>####1"))
                                                        p = p.Split(strsp, StringSplitOptions.RemoveEmptyEntries)[0];
                                                    else
                                                        if (p.Contains("1####<Folderstring>####1"))
                                                            p = p.Split(strsp, StringSplitOptions.RemoveEmptyEntries)[1];

                                                    if (p == s && !gcolforomat)
                                                    {
                                                        gcolforomat = true;
                                                        colvalue = colvalue + s + " as Field_" + dr["CardField"].ToString() + ",";
                                                    }
                                                }
                                            }
                                            if (colvalue.EndsWith(",")) colvalue = colvalue.Remove(colvalue.LastIndexOf(','));

                                            StringBuilder sSQLBuilder = new StringBuilder();
                                            // The unique key column is also returned as
                                            // UFLDEXCELREFNEW_U, the same column name that
                                            // dtlivelnk uses.
                                            sSQLBuilder.Append("Select " + colvalue + "," + strcoluniquevalue + " AS UFLDEXCELREFNEW_U ");
                                            // The recordcount-th key in dtlivelnk, filtered the
                                            // same way as the count above, picks the one source
                                            // row. The key column is turned into text through
                                            // CONVERT(VARCHAR(200)) before it is compared with the
                                            // quoted key, and quotes inside the key are doubled.
                                            if(QueryFilter.Contains(" Printed!=0"))
                                                sSQLBuilder.Append(" from " + strTable + QryUniqueFilter + " AND CONVERT(VARCHAR(200)," + strcoluniquevalue + ")='" + dtlivelnk.Select("isnull(Printed, '0') = '1'")[recordcount - 1]["UFLDEXCELREFNEW_U"].ToString().Replace("'", "''") + "'");
                                            else if(QueryFilter.Contains(" Printed=0"))
                                                sSQLBuilder.Append(" from " + strTable + QryUniqueFilter + " AND CONVERT(VARCHAR(200)," + strcoluniquevalue + ")='" + dtlivelnk.Select("isnull(Printed, '0') <> '1'")[recordcount - 1]["UFLDEXCELREFNEW_U"].ToString().Replace("'", "''") + "'");
                                            else
                                                sSQLBuilder.Append(" from " + strTable + QryUniqueFilter + " AND CONVERT(VARCHAR(200)," + strcoluniquevalue + ")='" + dtlivelnk.Rows[recordcount - 1]["UFLDEXCELREFNEW_U"].ToString().Replace("'", "''") + "'");
                                            using (SqlCommand cmd = new SqlCommand(sSQLBuilder.ToString(), sqlCon))
                                            {
                                                using (SqlDataAdapter sqlda = new SqlDataAdapter(cmd))
                                                {
                                                    cmd.CommandTimeout = 500;

                                                    try
                                                    {
                                                        sqlda.Fill(dtdata);
                                                    }
                                                    catch (Exception exMemory)
                                                    {
                                                        // An out-of-memory error is retried once; any other error, or a second failure,
                                                        // goes to the outer catch.
                                                        if (!exMemory.Message.ToLower().Contains("memory"))
                                                            throw;
                                                        System.Threading.Thread.Sleep(200);
                                                        sqlda.Fill(dtdata);
                                                    }

                                                    if (sqlCon.State == ConnectionState.Open)
                                                        sqlCon.Close();

                                                    // Only the first returned row is used; no match
                                                    // gives null.
                                                    return dtdata.Rows.Count == 0 ? null : dtdata.Rows[0];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Reached only when Open returned without an error but
                                            // the state is not Open.
                                            MessageBox.Show("Could Not Connect To Sql Server");
                                            return null;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Could not Connect to Sql Server" + System.Environment.NewLine + ex.Message);
                                        return null;
                                    }
                                    finally
                                    {
                                        // Closes the connection on every path, including the early
                                        // returns inside the try.
                                        sqlCon.Close();
                                    }
                                }
                                #endregion

                                #region Oracle
                                else if (liveLinkRow["LinkedTo"].ToString() == "Oracle")
                                {
                                    // Same steps as the Sql Server branch; only the driver and the
                                    // key comparison differ.
                                    livelinktype = "Oracle";
                                    System.Data.OracleClient.OracleConnection sqlCon = new System.Data.OracleClient.OracleConnection();
                                    sqlCon.ConnectionString = liveLinkRow["ConnectionString"].ToString();
                                    try
                                    {
                                        sqlCon.Open();
                                        if (sqlCon.State == ConnectionState.Open)
                                        {
                                            dt.Rows.Clear();
                                            dt.AcceptChanges();

                                            string strcolvalue = "";
                                            foreach (DataRow dr in dtlinkdetail.Rows)
                                                strcolvalue = strcolvalue + (dr["DbField"].ToString().Contains("1####<Folderstring>####1") ? (!dr["DbField"].ToString().StartsWith("1####<Folderstring>####1") ? dr["DbField"].ToString().Split(strsp, StringSplitOptions.RemoveEmptyEntries)[1] : dr["DbField"].ToString().Split(strsp, StringSplitOptions.RemoveEmptyEntries)[0]) : dr["DbField"].ToString()) + ",";

                                            if (strcolvalue.EndsWith(",")) strcolvalue = strcolvalue.Remove(strcolvalue.LastIndexOf(','));

                                            string QryUniqueFilter = " WHERE 1=1 ";
                                            if (QueryFilter != "" && DataEntryViewModel.lstSearch.Count > 0)
                                            {
                                                int i = 0; searchcriteria primary = null, second = null;
                                                foreach (searchcriteria sc in DataEntryViewModel.lstSearch)
                                                {
                                                    if (sc.DbFld == "Primary Sort") primary = sc;
                                                    else if (sc.DbFld == "Second Sort") second = sc;
                                                    else
                                                    {
                                                        if (i == 0)
                                                            QryUniqueFilter += " AND (  ";
                                                        DataRow[] drs = dtlinkdetail.Select("CardField='" + sc.DesignId + "'");
                                                        if (i > 0) QryUniqueFilter = QryUniqueFilter + " " + sc.Operator + " ";
                                                        if (drs.Length > 0) QryUniqueFilter = QryUniqueFilter + "( " + drs[0]["DbField"].ToString() + " " + ReportViewModel.GetOperatorText(sc.OperatorString) + " '" + ReportViewModel.FormatString(sc.Search, sc.ConditionString.Replace("'", "''")) + "' ) ";

                                                        i++;
                                                    }
                                                }
                                                if (i > 0) QryUniqueFilter = QryUniqueFilter + ")";
                                            }

                                            if (dtlivelnk.Rows.Count == 0) { totalrecords = 0; return null; }

                                            if (QueryFilter.Contains(" Printed!=0"))
                                                totalrecords = dtlivelnk.Select("Printed='1'").Length;
                                            else if (QueryFilter.Contains(" Printed=0"))
                                                totalrecords = dtlivelnk.Select("isnull(Printed, '0') <> '1'").Length;
                                            else
                                                totalrecords = dtlivelnk.Rows.Count;

                                            if (totalrecords < recordcount)
                                                recordcount = (int)totalrecords;

                                            if (totalrecords == decimal.Zero)
                                                return null;

                                            if (recordcount == 0)
                                                recordcount = (int)totalrecords;

                                            if (!(sqlCon.State == ConnectionState.Open))
                                                sqlCon.Open();

                                            string strcoluniquevalue = ConnectionHelper.ExecuteDataTable("select  DbField from Card_LiveLink_Detail where LiveLinkId = " + liveLinkRow["LiveLinkId"].ToString() + " AND CardField='U'").Rows[0][0].ToString(); ;
                                            DataTable dtdata = new DataTable();
                                            string[] colsel = strcolvalue.Split(',');
                                            string colvalue = "";


                                            foreach (DataRow dr in dtlinkdetail.Rows)
                                            {
                                                bool gcolforomat = false;
                                                foreach (string s in colsel)
                                                {
                                                    string p = dr["DbField"].ToString();
                                                    if (p.StartsWith("1####<Folderstring>####1"))
                                                        p = p.Split(strsp, StringSplitOptions.RemoveEmptyEntries)[0];
                                                    else
                                                        if (p.Contains("1####<Folderstring>####1"))
                                                            p = p.Split(strsp, StringSplitOptions.RemoveEmptyEntries)[1];

                                                    if (p == s && !gcolforomat)
                                                    {
                                                        gcolforomat = true;
                                                        colvalue = colvalue + s + " as Field_" + dr["CardField"].ToString() + ",";
                                                    }
                                                }
                                            }
                                            if (colvalue.EndsWith(",")) colvalue = colvalue.Remove(colvalue.LastIndexOf(','));

                                            StringBuilder sSQLBuilder = new StringBuilder();
                                            sSQLBuilder.Append("Select " + colvalue + "," + strcoluniquevalue + " AS UFLDEXCELREFNEW_U ");
                                            // TO_CHAR turns the key column into text before it is
                                            // compared with the quoted key taken from dtlivelnk.
                                            if(QueryFilter.Contains(" Printed!=0"))
                                                sSQLBuilder.Append(" from " + strTable + QryUniqueFilter + " AND TO_CHAR(" + strcoluniquevalue + ")='" + dtlivelnk.Select("isnull(Printed, '0') = '1'")[recordcount - 1]["UFLDEXCELREFNEW_U"].ToString().Replace("'", "''") + "'");
                                            else if(QueryFilter.Contains(" Printed=0"))
                                                sSQLBuilder.Append(" from " + strTable + QryUniqueFilter + " AND TO_CHAR(" + strcoluniquevalue + ")='" + dtlivelnk.Select("isnull(Printed, '0') <> '1'")[recordcount - 1]["UFLDEXCELREFNEW_U"].ToString().Replace("'", "''") + "'");
                                            else
                                                sSQLBuilder.Append(" from " + strTable + QryUniqueFilter + " AND TO_CHAR(" + strcoluniquevalue + ")='" + dtlivelnk.Rows[recordcount - 1]["UFLDEXCELREFNEW_U"].ToString().Replace("'", "''") + "'");

                                            using (System.Data.OracleClient.OracleCommand cmd = new System.Data.OracleClient.OracleCommand(sSQLBuilder.ToString(), sqlCon))
                                            {
                                                using (System.Data.OracleClient.OracleDataAdapter sqlda = new System.Data.OracleClient.OracleDataAdapter(cmd))
                                                {
                                                    cmd.CommandTimeout = 500;

                                                    try
                                                    {
                                                        sqlda.Fill(dtdata);
                                                    }
                                                    catch (Exception exMemory)
                                                    {
                                                        // An out-of-memory error is retried once; any other error, or a second failure,
                                                        // goes to the outer catch.
                                                        if (!exMemory.Message.ToLower().Contains("memory"))
                                                            throw;
                                                        System.Threading.Thread.Sleep(200);
                                                        sqlda.Fill(dtdata);
                                                    }

                                                    if (sqlCon.State == ConnectionState.Open)
                                                        sqlCon.Close();

                                                    return dtdata.Rows.Count == 0 ? null : dtdata.Rows[0];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show("Could Not Connect To Oracle");
                                            return null;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Could not Connect to Oracle" + System.Environment.NewLine + ex.Message);
                                        return null;
                                    }
                                    finally
                                    {
                                        sqlCon.Close();
                                    }
                                }
                                #endregion

                                #region Access
                                else if (liveLinkRow["LinkedTo"].ToString() == "Access")
                                {
                                    // Counts the same way as the other database branches. In
                                    // addition, the search entries marked Primary Sort and Second
                                    // Sort become an ORDER BY clause, and the key literal is
                                    // quoted or not depending on the key column's data type.
                                    livelinktype = "Access";
                                    OleDbDataAdapter oledbAdapter;
                                    OleDbConnection OleDbCon = new OleDbConnection();
                                    OleDbCon.ConnectionString = liveLinkRow["ConnectionString"].ToString();
                                    try
                                    {
                                        OleDbCon.Open();
                                        if (OleDbCon.State == ConnectionState.Open)
                                        {
                                            dt.Rows.Clear();
                                            dt.AcceptChanges();

                                            string strcolvalue = "";

                                            foreach (DataRow dr in dtlinkdetail.Rows)
                                                strcolvalue = strcolvalue + (dr["DbField"].ToString().Contains("1####<Folderstring>####1") ? (!dr["DbField"].ToString().StartsWith("1####<Folderstring>####1") ? dr["DbField"].ToString().Split(strsp, StringSplitOptions.RemoveEmptyEntries)[1] : dr["DbField"].ToString().Split(strsp, StringSplitOptions.RemoveEmptyEntries)[0]) : dr["DbField"].ToString()) + ",";

                                            if (strcolvalue.EndsWith(",")) strcolvalue = strcolvalue.Remove(strcolvalue.LastIndexOf(','));

                                            string QryUniqueFilter = " WHERE 1=1 ";
                                            string QryBuildSort = "";
                                            if (QueryFilter != "" && DataEntryViewModel.lstSearch.Count > 0)
                                            {
                                                int i = 0; searchcriteria primary = null, second = null;
                                                foreach (searchcriteria sc in DataEntryViewModel.lstSearch)
                                                {
                                                    if (sc.DbFld == "Primary Sort") primary = sc;
                                                    else if (sc.DbFld == "Second Sort") second = sc;
                                                    else
                                                    {
                                                        if (i == 0)
                                                            QryUniqueFilter += " AND (  ";
                                                        DataRow[] drs = dtlinkdetail.Select("CardField='" + sc.DesignId + "'");
                                                        if (i > 0) QryUniqueFilter = QryUniqueFilter + " " + sc.Operator + " ";
                                                        if (drs.Length > 0) QryUniqueFilter = QryUniqueFilter + "( " + drs[0]["DbField"].ToString() + " " + ReportViewModel.GetOperatorText(sc.OperatorString) + " '" + ReportViewModel.FormatString(sc.Search, sc.ConditionString).Replace("'", "''") + "' ) ";

                                                        i++;
                                                    }
                                                }
                                                if (i > 0) QryUniqueFilter = QryUniqueFilter + ")";
                                                // Builds " ORDER BY column" followed by each entry's
                                                // Operator text; with both sorts set it gives e.g. "
                                                // ORDER BY Name ASC,City DESC". A sort entry whose
                                                // DesignId has no mapping row makes drs[0] throw.
                                                if ((primary != null) || (second != null))
                                                {
                                                    QryBuildSort = QryBuildSort + " ORDER BY ";
                                                    if (primary != null)
                                                    {
                                                        DataRow[] drs = dtlinkdetail.Select("CardField='" + primary.DesignId + "'");
                                                        QryBuildSort = QryBuildSort + drs[0]["DbField"].ToString() + " " + primary.Operator;
                                                        if (second != null) QryBuildSort += ",";
                                                    }
                                                    if (second != null)
                                                    {
                                                        DataRow[] drs = dtlinkdetail.Select("CardField='" + second.DesignId + "'");
                                                        QryBuildSort = QryBuildSort + drs[0]["DbField"].ToString() + " " + second.Operator;
                                                    }
                                                    if (QryBuildSort.EndsWith(",")) QryBuildSort = QryBuildSort.Remove(QryBuildSort.LastIndexOf(','));
                                                }

                                            }

                                            if (dtlivelnk.Rows.Count == 0) { totalrecords = 0; return null; }

                                            if (QueryFilter.Contains(" Printed!=0"))
                                                totalrecords = dtlivelnk.Select("Printed='1'").Length;
                                            else if (QueryFilter.Contains(" Printed=0"))
                                                totalrecords = dtlivelnk.Select("isnull(Printed, '0') <> '1'").Length;
                                            else
                                                totalrecords = dtlivelnk.Rows.Count;

                                            if (totalrecords == decimal.Zero)
                                                return null;

                                            if (totalrecords < recordcount)
                                                recordcount = (int)totalrecords;

                                            if (recordcount == 0)
                                                recordcount = (int)totalrecords;

                                            if (!(OleDbCon.State == ConnectionState.Open))
                                                OleDbCon.Open();
                                            string strcoluniquevalue = ConnectionHelper.ExecuteDataTable("select  DbField from Card_LiveLink_Detail where LiveLinkId = " + liveLinkRow["LiveLinkId"].ToString() + " AND CardField='U'").Rows[0][0].ToString(); ;
                                            using (oledbAdapter = new OleDbDataAdapter("select " + strcolvalue + " from " + strTable, OleDbCon))
                                            {
                                                DataTable dtdata = new DataTable();
                                                string[] arrstrcolvalue = strcolvalue.Split(',');
                                                string strvlue = "";


                                                foreach (DataRow dr in dtlinkdetail.Rows)
                                                {
                                                    bool gcolforomat = false;
                                                    foreach (string s in arrstrcolvalue)
                                                    {
                                                        string p = dr["DbField"].ToString();
                                                        if (p.StartsWith("1####<Folderstring>####1"))
                                                            p = p.Split(strsp, StringSplitOptions.RemoveEmptyEntries)[0];
                                                        else
                                                            if (p.Contains("1####<Folderstring>####1"))
                                                                p = p.Split(strsp, StringSplitOptions.RemoveEmptyEntries)[1];

                                                        if (p == s && !gcolforomat)
                                                        {
                                                            gcolforomat = true;
                                                            strvlue = strvlue + s + " as Field_" + dr["CardField"].ToString() + ",";

                                                        }
                                                    }
                                                }

                                                if (strvlue.EndsWith(",")) strvlue = strvlue.Remove(strvlue.LastIndexOf(','));
                                                // Default sort on the key column; it is replaced by
                                                // the search sort when one was built.
                                                string strrecvalue = " order by " + strcoluniquevalue;

                                                if(QryBuildSort!="")
                                                    strrecvalue = QryBuildSort;

                                                StringBuilder sSQLBuilder = new StringBuilder();
                                                // Fetches the key column under the same filter only
                                                // to learn its data type from the first value. An
                                                // empty result makes Rows[0] throw, and the catch
                                                // reports a connection failure.
                                                sSQLBuilder.Append("Select " + strcoluniquevalue + " from " + strTable + " " + QryUniqueFilter);
                                                OleDbDataAdapter sqlda = new OleDbDataAdapter(sSQLBuilder.ToString(), OleDbCon);
                                                DataTable dttemp = new DataTable();
                                                sqlda.Fill(dttemp);

                                                // A string key is quoted, with its inner quotes
                                                // doubled. A numeric key is written as a bare
                                                // literal in the else branch, e.g. "= 'A17' "
                                                // against "= 17".
                                                if (dttemp.Rows[0][0].GetType().ToString().Equals("System.String"))
                                                {
                                                    sSQLBuilder = new StringBuilder();
                                                    sSQLBuilder.Append("Select " + strvlue + "," + strcoluniquevalue + " AS UFLDEXCELREFNEW_U from " + strTable + " " + QryUniqueFilter + " AND " + strcoluniquevalue + " = '");
                                                    if(QueryFilter.Contains(" Printed!=0"))
                                                        sSQLBuilder.Append(dtlivelnk.Select("isnull(Printed, '0') = '1'")[recordcount-1]["UFLDEXCELREFNEW_U"].ToString().Replace("'", "''") + "' ");
                                                    else if(QueryFilter.Contains(" Printed=0"))
                                                        sSQLBuilder.Append(dtlivelnk.Select("isnull(Printed, '0') <> '1'")[recordcount-1]["UFLDEXCELREFNEW_U"].ToString().Replace("'", "''") + "' ");
                                                    else
                                                        sSQLBuilder.Append(dtlivelnk.Rows[recordcount - 1][0].ToString().Replace("'", "''") + "' ");
                                                    // The search sort, if any, is appended after the key
                                                    // condition.
                                                    if (QryBuildSort != "")
                                                        sSQLBuilder.Append(" " + QryBuildSort);

                                                    using (OleDbCommand cmd = new OleDbCommand(sSQLBuilder.ToString(), OleDbCon))
                                                    {
                                                        using (oledbAdapter = new OleDbDataAdapter(cmd))
                                                        {
                                                            cmd.CommandTimeout = 500;
                                                            
                                                            try
                                                            {
                                                                oledbAdapter.Fill(dtdata);
                                                            }
                                                            catch (Exception exMemory)
                                                            {
                                                                // An out-of-memory error is retried once; any other error, or a second failure,
                                                                // goes to the outer catch.
                                                                if (!exMemory.Message.ToLower().Contains("memory"))
                                                                    throw;
                                                                System.Threading.Thread.Sleep(200);
                                                                oledbAdapter.Fill(dtdata);
                                                            }

                                                            if (OleDbCon.State == ConnectionState.Open)
                                                                OleDbCon.Close();

                                                            return dtdata.Rows.Count == 0 ? null : dtdata.Rows[0];
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    sSQLBuilder = new StringBuilder();
                                                    // Numeric keys are appended without quotes and
                                                    // without quote doubling.
                                                    sSQLBuilder.Append("Select " + strvlue + "," + strcoluniquevalue + " AS UFLDEXCELREFNEW_U from " + strTable + " " + QryUniqueFilter + " AND " + strcoluniquevalue + " = ");
                                                    if (QueryFilter.Contains(" Printed!=0"))
                                                        sSQLBuilder.Append(dtlivelnk.Select("isnull(Printed, '0') = '1'")[recordcount - 1]["UFLDEXCELREFNEW_U"].ToString());
                                                    else if (QueryFilter.Contains(" Printed=0"))
                                                        sSQLBuilder.Append(dtlivelnk.Select("isnull(Printed, '0') <> '1'")[recordcount - 1]["UFLDEXCELREFNEW_U"].ToString());
                                                    else
                                                        sSQLBuilder.Append(dtlivelnk.Rows[recordcount - 1][0].ToString());

                                                    using (OleDbCommand cmd = new OleDbCommand(sSQLBuilder.ToString(), OleDbCon))
                                                    {
                                                        using (oledbAdapter = new OleDbDataAdapter(cmd))
                                                        {
                                                            cmd.CommandTimeout = 500;
                                                            
                                                            try
                                                            {
                                                                oledbAdapter.Fill(dtdata);
                                                            }
                                                            catch (Exception exMemory)
                                                            {
                                                                // An out-of-memory error is retried once; any other error, or a second failure,
                                                                // goes to the outer catch.
                                                                if (!exMemory.Message.ToLower().Contains("memory"))
                                                                    throw;
                                                                System.Threading.Thread.Sleep(200);
                                                                oledbAdapter.Fill(dtdata);
                                                            }

                                                            if (OleDbCon.State == ConnectionState.Open)
                                                                OleDbCon.Close();

                                                            return dtdata.Rows.Count == 0 ? null : dtdata.Rows[0];
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show("Could Not Connect To Access");
                                            return null;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Could not Connect to Access" + System.Environment.NewLine + ex.Message);
                                        return null;
                                    }
                                    finally
                                    {
                                        OleDbCon.Close();
                                    }
                                }
                                #endregion

                                #region Excel
                                else if (liveLinkRow["LinkedTo"].ToString() == "Excel")
                                {
                                    // Excel source: every step works on the in-memory dsExcel
                                    // table with DataTable.Select expressions. Any exception is
                                    // swallowed, and the method then falls through to return the
                                    // first row of dt (the single card-table row read above), or
                                    // null when that table is empty.
                                    try
                                    {
                                        livelinktype = "Excel";
                                        string[] ss = { " Order by " };

                                        // An empty sheet ends the load with totalrecords 0; a null
                                        // dsExcel throws and ends in the catch.
                                        if(dsExcel.Rows.Count==0){totalrecords=0;return null;}

                                        // Without an order clause, QueryFilter is a Select
                                        // expression. The printed markers are cut out and replaced
                                        // by a test on UFLDEXCELREFNEW_U_Printed. What remains is
                                        // joined directly to that test, so it must end with a
                                        // connector: "Dept='A' and Printed=0" becomes "Dept='A'
                                        // and isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'".
                                        if (!QueryFilter.ToLower().Contains("order by"))
                                        {
                                            if (QueryFilter.Contains(" Printed!=0"))
                                                totalrecords = QueryFilter.Replace(" Printed!=0", "").Equals("") ? dsExcel.Select("UFLDEXCELREFNEW_U_Printed='1'").Length : dsExcel.Select(QueryFilter.Replace(" Printed!=0", "") + " UFLDEXCELREFNEW_U_Printed='1'").Length;
                                            else if (QueryFilter.Contains(" Printed=0"))
                                                totalrecords = QueryFilter.Replace(" Printed=0", "").Equals("") ? dsExcel.Select("isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'").Length : dsExcel.Select(QueryFilter.Replace(" Printed=0", "") + " isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'").Length;
                                            else
                                                totalrecords = QueryFilter.Equals("") ? dsExcel.Rows.Count : dsExcel.Select(QueryFilter).Length;
                                        }
                                        else
                                        {
                                            // A filter holding both a condition and " Order by "
                                            // is split into a Select expression (piece 0) and a
                                            // sort (piece 1); for "Dept='A' Order by Name" that is
                                            // Select("Dept='A'", "Name").
                                            if (!QueryFilter.ToLower().Replace(" ", "").StartsWith("orderby"))
                                            {
                                                if (QueryFilter.Contains(" Printed!=0"))
                                                    totalrecords = QueryFilter.Replace(" Printed!=0", "").Equals("") ? dsExcel.Select("UFLDEXCELREFNEW_U_Printed='1'", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]).Length : dsExcel.Select(QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[0].Replace(" Printed!=0", "") + " UFLDEXCELREFNEW_U_Printed='1'", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]).Length;
                                                else if (QueryFilter.Contains(" Printed=0"))
                                                    totalrecords = QueryFilter.Replace(" Printed=0", "").Equals("") ? dsExcel.Select("isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]).Length : dsExcel.Select(QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[0].Replace(" Printed=0", "") + " isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]).Length;
                                                else
                                                    totalrecords = QueryFilter.Equals("") ? dsExcel.Rows.Count : dsExcel.Select(QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[0], QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]).Length;
                                            }
                                            else
                                            {
                                                // A filter that is only an order clause counts every
                                                // row.
                                                totalrecords = dsExcel.Rows.Count;
                                            }
                                        }

                                        // No match ends the load with null.
                                        if (totalrecords == 0) { totalrecords = 0; return null; }

                                        if (totalrecords < recordcount)
                                            recordcount = (int)totalrecords;

                                        if (recordcount == 0)
                                            recordcount = (int)totalrecords;

                                        // The row is taken from the same expression and sort used
                                        // for counting, so the position agrees with the count.
                                        if (QueryFilter.ToLower().Contains("order by"))
                                        {
                                            DataRow[] drs = null;

                                            if (QueryFilter.ToLower().Replace(" ", "").StartsWith("orderby"))
                                            {
                                                // For a filter that starts with the order clause,
                                                // the split removes " Order by ", so " Order by
                                                // Name" leaves "Name" as the sort over all rows.
                                                drs = dsExcel.Select("1=1", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[0]);
                                                return drs[recordcount - 1];
                                            }

                                            if (QueryFilter.Contains(" Printed!=0"))
                                                drs = QueryFilter.Replace(" Printed!=0", "").Equals("") ? dsExcel.Select("UFLDEXCELREFNEW_U_Printed='1'", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]) : dsExcel.Select(QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[0].Replace(" Printed!=0", "") + " UFLDEXCELREFNEW_U_Printed='1'", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]);
                                            else if (QueryFilter.Contains(" Printed=0"))
                                                drs = QueryFilter.Replace(" Printed=0", "").Equals("") ? dsExcel.Select("isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]) : dsExcel.Select(QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[0].Replace(" Printed=0", "") + " isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]);
                                            else
                                                drs = QueryFilter.Equals("") ? dsExcel.Select("1=1", QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[0]) : dsExcel.Select(QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[0], QueryFilter.Split(ss, StringSplitOptions.RemoveEmptyEntries)[1]);

                                            return drs[recordcount - 1];
                                        }

                                        // Rows are returned straight from dsExcel, so the caller
                                        // receives the live row of the shared sheet, not a copy.
                                        if (QueryFilter.Contains(" Printed!=0"))
                                            return QueryFilter.Replace(" Printed!=0", "").Equals("") ? dsExcel.Select("UFLDEXCELREFNEW_U_Printed='1'")[recordcount - 1] : dsExcel.Select(QueryFilter.Replace(" Printed!=0", "") + " UFLDEXCELREFNEW_U_Printed='1'")[recordcount - 1];

                                        if (QueryFilter.Contains(" Printed=0"))
                                            return QueryFilter.Replace(" Printed=0", "").Equals("") ? dsExcel.Select("isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'")[recordcount - 1] : dsExcel.Select(QueryFilter.Replace(" Printed=0", "") + " isnull(UFLDEXCELREFNEW_U_Printed, '0') <> '1'")[recordcount - 1];


                                        // For a plain filter, returns the recordcount-th matching
                                        // row; with no filter, the recordcount-th row of the
                                        // sheet.
                                        if (!QueryFilter.Equals(""))
                                            return dsExcel.Select(QueryFilter)[recordcount - 1];
                                        else
                                            return dsExcel.Rows[recordcount - 1];

                                    }
                                    catch (Exception) { }
                                }
                                #endregion
                            }
                        }
                    }
                    else
                    {
                        // Search mode: QueryFilter is free text looked up in the fields rather
                        // than a condition.
                        string strQuery;
                        string strCardQuery;
                        if (liveLinkRow == null)
                        {
                            // With no filter text this query is never run and dt stays empty, so
                            // the method returns null.
                            strCardQuery = "select * from  Card_" + CardId + " where ";

                            if ((QueryFilter != ""))
                            {
                                // Reads the card table's column list and adds a LIKE test for each
                                // column whose name starts with Field_, so the text may match
                                // anywhere in the value.
                                foreach (DataRow dr in GetTableColumns(CardId).Rows)
                                {
                                    if (dr["name"].ToString().StartsWith("Field_"))
                                        strCardQuery += String.Format(dr["name"].ToString() + " like '%" + QueryFilter.Replace("'", "''") + "%'  or ");
                                }
                                // TrimEnd removes trailing 'o', 'r' and space characters, which
                                // strips the last "  or ". For example, "... Field_2 like '%ab%'
                                // or " ends at the closing quote. With no Field_ columns the text
                                // ends in "where", the query fails, and the empty catch leaves dt
                                // empty.
                                dt = ConnectionHelper.ExecuteDataTable(strCardQuery.TrimEnd("or ".ToCharArray()));
                            }
                        }
                        else
                        {
                            string strConnection = liveLinkRow["ConnectionString"].ToString();
                            string strLinkedTo = liveLinkRow["LinkedTo"].ToString();
                            string strLiveLinkId = liveLinkRow["LiveLinkId"].ToString();
                            string strTable = liveLinkRow["TableName"].ToString();

                            strQuery = "select CardField, DbField, LiveLinkDetId from Card_LiveLink_Detail where LiveLinkId = " + strLiveLinkId;

                            DataTable dtLiveLinkDetail = ConnectionHelper.ExecuteDataTable(strQuery);
                            // As in filter mode, this single card row gives the column layout for
                            // the copied records.
                            dt = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId + " limit 1");

                            #region Sql Server
                            // Search against Sql Server reads every row of the linked table,
                            // converts each one to a card-shaped row and returns the first.
                            if (strLinkedTo == "Sql Server")
                            {
                                SqlDataAdapter sqlAdapter;
                                SqlConnection sqlCon = new SqlConnection();
                                sqlCon.ConnectionString = strConnection;
                                try
                                {
                                    sqlCon.Open();
                                    if (sqlCon.State == ConnectionState.Open)
                                    {
                                        dt.Rows.Clear();
                                        dt.AcceptChanges();
                                        // The select list is the plain DbField values joined by
                                        // commas, with no aliasing.
                                        sqlAdapter = new SqlDataAdapter("select " + string.Join(",", dtLiveLinkDetail.AsEnumerable().Select(x => x["DbField"].ToString()).ToArray()) + " from " + strTable, sqlCon);

                                        DataTable dtdata = new DataTable();
                                        sqlAdapter.Fill(dtdata);
                                        foreach (DataRow dr in dtdata.Rows)
                                        {
                                            DataRow drnew = dt.NewRow();
                                            foreach (DataRow dr1 in dtLiveLinkDetail.Rows)
                                                drnew["Field_" + dr1["CardField"].ToString()] = (dr[dr1["DbField"].ToString()].ToString());
                                            dt.Rows.Add(drnew);
                                            dt.AcceptChanges();
                                        }
                                        // Rows are added to dt in source order; only the first one
                                        // is returned.
                                        return dt.Rows.Count == 0 ? null : dt.Rows[0];
                                    }
                                    MessageBox.Show("Could Not Connect To Sql Server");
                                    return null;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Could not Connect to Sql Server" + System.Environment.NewLine + ex.Message);
                                    return null;
                                }
                            }
                            #endregion

                            #region Access
                            else if (strLinkedTo == "Access")
                            {
                                // Same steps as the Sql Server search branch, through OLE DB.
                                OleDbDataAdapter oledbAdapter;
                                OleDbConnection OleDbCon = new OleDbConnection();
                                OleDbCon.ConnectionString = strConnection;
                                try
                                {
                                    OleDbCon.Open();
                                    if (OleDbCon.State == ConnectionState.Open)
                                    {
                                        dt.Rows.Clear();
                                        dt.AcceptChanges();
                                        oledbAdapter = new OleDbDataAdapter("select " + string.Join(",", dtLiveLinkDetail.AsEnumerable().Select(x => x["DbField"].ToString()).ToArray()) + " from " + strTable, OleDbCon);

                                        DataTable dtdata = new DataTable();
                                        oledbAdapter.Fill(dtdata);
                                        foreach (DataRow dr in dtdata.Rows)
                                        {
                                            DataRow drnew = dt.NewRow();
                                            foreach (DataRow dr1 in dtLiveLinkDetail.Rows)
                                                drnew["Field_" + dr1["CardField"].ToString()] = (dr[dr1["DbField"].ToString()].ToString());
                                            dt.Rows.Add(drnew);
                                            dt.AcceptChanges();
                                        }
                                        return dt.Rows.Count == 0 ? null : dt.Rows[0];
                                    }
                                    MessageBox.Show("Could Not Connect To Access");
                                    return null;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Could not Connect to Access" + System.Environment.NewLine + ex.Message);
                                    return null;
                                }
                            }
                            #endregion
                        }
                    }
                }
                catch (Exception) { }

                // Reached by local loads, by swallowed errors and by branches that did not return.
                // An empty dt gives null; otherwise its first row is returned.
                if (dt.Rows.Count == 0)
                    return null;
                return dt.Rows[0];
        }
        /// <summary>
        /// Table-returning overload with the same modes. It loads every matching record instead of
        /// one, and it leaves totalrecords, dttotal and livelinktype alone. Results from the linked
        /// databases carry Field_&lt;CardField&gt; columns like the card table.
        /// </summary>
        public DataTable LoadCardRecords(long CardId, string QueryFilter, DataRow liveLinkRow, string type)
        {
            DataTable dt = new DataTable();
            SearchType = type;
            {
                try
                {
                    if (type.Equals(string.Empty))
                    {
                        string strDbQuery;
                        if (liveLinkRow == null)
                        {
                            // Accepts the same three filter shapes as the single-record overload,
                            // but the query returns the full rows directly.
                            if (QueryFilter.IndexOf("Order") == 1)
                                strDbQuery = "select * from Card_" + CardId + QueryFilter;
                            else if (QueryFilter != "")
                                strDbQuery = "select * from Card_" + CardId + " where " + QueryFilter;
                            else
                                strDbQuery = "select * from Card_" + CardId;

                            // After loading, the bookkeeping columns AddedDate, AddedBy,
                            // ModifiedDate and ModifiedBy are removed. If one of them is absent,
                            // Remove throws and the outer catch returns dt with only the earlier
                            // removals applied.
                            dt = ConnectionHelper.ExecuteDataTable(strDbQuery, false);
                            dt.Columns.Remove("AddedDate");
                            dt.Columns.Remove("AddedBy");
                            dt.Columns.Remove("ModifiedDate");
                            dt.Columns.Remove("ModifiedBy");

                        }
                        else
                        {
                            string strConnection = liveLinkRow["ConnectionString"].ToString();
                            string strLinkedTo = liveLinkRow["LinkedTo"].ToString();
                            string strLiveLinkId = liveLinkRow["LiveLinkId"].ToString();
                            string strTable = liveLinkRow["TableName"].ToString();


                            // Plain DesignId join, with no per-dialect conversion and no explicit
                            // exclusion of the 'U' row.
                            string detailQuery = "select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON Design_Master.DesignId = Card_LiveLink_Detail.CardField  where LiveLinkId = " + strLiveLinkId;

                            DataTable dtlinkdetail = ConnectionHelper.ExecuteDataTable(detailQuery);
                            dt = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId + " limit 1");

                            #region Sql Server
                            if (strLinkedTo == "Sql Server")
                            {
                                SqlDataAdapter sqlAdapter;
                                SqlConnection sqlCon = new SqlConnection();
                                sqlCon.ConnectionString = strConnection+";Connection Timeout=5000";
                                try
                                {
                                    sqlCon.Open();
                                    if (sqlCon.State == ConnectionState.Open)
                                    {
                                        dt.Rows.Clear();
                                        dt.AcceptChanges();

                                        // Comma list of the raw DbField values, marker text
                                        // included; it is split again below to match each mapping
                                        // row.
                                        string strcolvalue = string.Join(",", dtlinkdetail.AsEnumerable().Select(x => x["DbField"].ToString()).ToArray());
                                        string strcoluniquevalue = ConnectionHelper.ExecuteDataTable("select  DbField from Card_LiveLink_Detail where LiveLinkId = " + strLiveLinkId + " AND CardField='U'").Rows[0][0].ToString(); ;

                                        DataTable dtdata = new DataTable();
                                        string[] arrstrcolvalue = strcolvalue.Split(',');
                                        string strvlue = "";

                                        foreach (DataRow dr1 in dtlinkdetail.Rows)
                                        {
                                            // Rewrites card field names in the filter to source
                                            // columns: "Field_12 " becomes "Dept " when mapping
                                            // row 12 points at Dept. Only occurrences followed by
                                            // a space are replaced.
                                            if (QueryFilter.Contains("Field_" + dr1["CardField"]?.ToString() + " "))
                                            {
                                                QueryFilter = QueryFilter.Replace("Field_" + dr1["CardField"]?.ToString() + " ", dr1["Dbfield"].ToString() + " ");
                                            }
                                            bool gcolforomat = false;
                                            foreach (string s in arrstrcolvalue)
                                            {
                                                if (dr1["DbField"].ToString() == s && !gcolforomat)
                                                {
                                                    gcolforomat = true;
                                                    // A marker DbField splits into prefix, column and
                                                    // suffix and becomes a T-SQL concatenation, e.g.
                                                    // 'C:\Photos\' + EmpId + '.jpg' as Field_12. All
                                                    // three pieces must be present, or index [2] throws.
                                                    if (s.Contains("1####<Folderstring>####1"))
                                                    {
                                                        strvlue = strvlue + "'" + s.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[0] + "' + " + s.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[1] + " + '" + s.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[2] + "' as Field_" + dr1["CardField"].ToString() + ",";
                                                    }
                                                    else
                                                        strvlue = strvlue + s + " as Field_" + dr1["CardField"].ToString() + ",";

                                                    // Field types 3 and 9 receive the same value a
                                                    // second time, as Field_Bg_<CardField>.
                                                    if (dr1["TypeID"].ToString() == "3" || dr1["TypeID"].ToString() == "9")
                                                        if (s.Contains("1####<Folderstring>####1"))
                                                        {
                                                            strvlue = strvlue + "'" + s.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[0] + "' + " + s.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[1] + " + '" + s.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[2] + "' as Field_Bg_" + dr1["CardField"].ToString() + ",";
                                                        }
                                                        else
                                                            strvlue = strvlue + s + " as Field_Bg_" + dr1["CardField"].ToString() + ",";

                                                }
                                            }
                                        }

                                        if (strvlue.EndsWith(",")) strvlue = strvlue.Remove(strvlue.LastIndexOf(','));
                                        
                                        // The inner query numbers the rows by the unique key as
                                        // Row_Number, so the outer WHERE can refer to it. An ORDER
                                        // BY filter or an empty one is appended without AND, e.g.
                                        // "Where 1=1   Order by Dept", while a condition gives
                                        // "Where 1=1  AND Dept = 'A'".
                                        using (SqlCommand cmd = new SqlCommand("Select " + strvlue + " from (Select ROW_NUMBER() OVER ( order by " + strcoluniquevalue + ") as 'Row_Number', * from " + strTable + ") as tbl Where 1=1  " + ((QueryFilter.StartsWith(" Order") || QueryFilter.Equals("")) ? "" : " AND ") + (QueryFilter == "" ? "" : QueryFilter), sqlCon))
                                        {
                                            using (sqlAdapter = new SqlDataAdapter(cmd))
                                            {
                                                cmd.CommandTimeout = 500;
                                                sqlAdapter.Fill(dtdata);
                                                if (sqlCon.State == ConnectionState.Open)
                                                    sqlCon.Close();
                                                return dtdata;
                                            }
                                        }
                                    }
                                    MessageBox.Show("Could Not Connect To Sql Server");
                                    return null;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Could not Connect to Sql Server" + System.Environment.NewLine + ex.Message);
                                    return null;
                                }
                            }
                            #endregion

                            #region Access
                            else if (strLinkedTo == "Access")
                            {
                                OleDbDataAdapter oledbAdapter;
                                OleDbConnection OleDbCon = new OleDbConnection();
                                OleDbCon.ConnectionString = strConnection;
                                try
                                {
                                    OleDbCon.Open();
                                    if (OleDbCon.State == ConnectionState.Open)
                                    {
                                        dt.Rows.Clear();
                                        dt.AcceptChanges();
                                        string strvlue = "";
                                        string strvlue1 = "";
                                        // Builds two lists: strvlue keeps the full marker DbField
                                        // of each folder-style mapping, and strvlue1 is the select
                                        // list with each column aliased Field_<CardField>.
                                        foreach (DataRow dr1 in dtlinkdetail.Rows)
                                        {
                                            if (QueryFilter.Contains("Field_" + dr1["CardField"]?.ToString() + " "))
                                            {
                                                QueryFilter = QueryFilter.Replace("Field_" + dr1["CardField"]?.ToString() + " ", dr1["Dbfield"].ToString() + " ");
                                            }
                                            // A field name at the very end of the filter has no
                                            // following space, so it is replaced here as well.
                                            if (QueryFilter.EndsWith("Field_" + dr1["CardField"]?.ToString()))
                                            {
                                                QueryFilter = QueryFilter.Replace("Field_" + dr1["CardField"]?.ToString(), dr1["Dbfield"].ToString());
                                            }
                                            if (dr1["DbField"].ToString().Contains("1####<Folderstring>####1"))
                                            {
                                                strvlue = strvlue + (strvlue.Equals("") ? "" : ",") + dr1["DbField"].ToString();
                                                // The mapping row's DbField is overwritten with the
                                                // bare column name, so the Select("DbField='...'")
                                                // lookups after the fill can find the row by column.
                                                // This must run before those lookups.
                                                dr1["DbField"] = dr1["DbField"].ToString().Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                            }
                                            strvlue1 = strvlue1 + (strvlue1.Equals("") ? "" : ",") + dr1["DbField"].ToString() + " as Field_" + dr1["CardField"].ToString();
                                            // Image fields (type 3) get empty Field_Bg_ and
                                            // Field_ImgType_ columns in the select list.
                                            if (dr1["typeid"].ToString() == "3")
                                                strvlue1 = strvlue1 + (strvlue1.Equals("") ? "" : ",") + "'' as Field_Bg_" + dr1["CardField"].ToString() + ",'' as Field_ImgType_" + dr1["CardField"].ToString();
                                        }

                                        // WriteLines appends the select text to the daily log
                                        // file.
                                        WriteLines("select " + strvlue1 + " from " + strTable);
                                        using (oledbAdapter = new OleDbDataAdapter("select " + strvlue1 + " from " + strTable + " WHERE 1=1 " + ((QueryFilter.StartsWith(" Order") || QueryFilter.Equals("")) ? "" : " AND ") + (QueryFilter == "" ? "" : QueryFilter), OleDbCon))
                                        {
                                            DataTable dtdata = new DataTable();
                                            oledbAdapter.Fill(dtdata);
                                            // After the fill, each folder-style field is rebuilt
                                            // in memory as the prefix, a backslash if the prefix
                                            // lacks one, the stored value, and then the suffix.
                                            // For prefix C:\Photos, suffix .jpg and value 1042,
                                            // the field becomes C:\Photos\1042.jpg.
                                            if(strvlue!="")
                                                foreach(DataRow dr1 in dtdata.Rows)
                                                {
                                                    foreach(string ss in strvlue.Split(','))
                                                    {
                                                        // Logs how many mapping rows match the column, and
                                                        // the target field name, before the value is
                                                        // rewritten.
                                                        WriteLines(dtlinkdetail.Select("DbField='" + ss.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[1] + "'").Length.ToString());
                                                        WriteLines("Field_" + dtlinkdetail.Select("DbField='" + ss.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[1] + "'")[0]["CardField"].ToString());
                                                        dr1["Field_" + dtlinkdetail.Select("DbField='" + ss.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[1] + "'")[0]["CardField"].ToString()] = ss.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[0] + (ss.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[0].EndsWith("\\") ? "" : "\\") + dr1["Field_" + dtlinkdetail.Select("DbField='" + ss.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[1] + "'")[0]["CardField"].ToString()].ToString() + ss.Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[2];
                                                    }
                                                }
                                            return dtdata;
                                        }
                                    }
                                    MessageBox.Show("Could Not Connect To Access");
                                    return null;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Could not Connect to Access" + System.Environment.NewLine + ex.Message);
                                    return null;
                                }
                            }
                            #endregion

                            #region Oracle
                            else if (strLinkedTo == "Oracle")
                            {
                                // Builds the Oracle select list from plain columns, or, for marker
                                // fields, a literal path built with ||, adding a backslash after
                                // the prefix when it lacks one. Image fields (type 3) add empty
                                // Field_bg_ and Field_ImgType_ columns.
                                string strQry = "SELECT ";
                                foreach (DataRow dr1 in dtlinkdetail.Rows)
                                {
                                    strQry = strQry + (strQry == "SELECT " ? "" : ", ") + (dr1["DBField"].ToString().Contains("1####<Folderstring>####1") ? (" '" + dr1["DBField"].ToString().Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[0] +
                                        (dr1["DBField"].ToString().Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[0].EndsWith("\\") ? "" : "\\") + "'||" +
                                        dr1["DBField"].ToString().Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[1] + "||'" +
                                        dr1["DBField"].ToString().Split(new string[] { "1####<Folderstring>####1" }, StringSplitOptions.RemoveEmptyEntries)[2] + "'") : dr1["DBField"].ToString()) + " AS Field_" + dr1["CardField"].ToString() +
                                        (dr1["typeid"].ToString() == "3" ? ", '' AS Field_bg_" + dr1["CardField"].ToString() + ", '' as Field_ImgType_" + dr1["CardField"].ToString() : "");
                                    // Every Field_<CardField> in the filter is swapped for the
                                    // full DbField text.
                                    QueryFilter = QueryFilter.Replace("Field_" + dr1["CardField"].ToString(), dr1["DbField"].ToString());
                                }
                                strQry = strQry + " FROM " + strTable + " ";
                                if (!QueryFilter.Equals(""))
                                {
                                    // A filter starting with " order by", in any case, is appended
                                    // as it is; anything else becomes a WHERE condition.
                                    if (QueryFilter.ToLower().StartsWith(" order by"))
                                    {
                                        strQry += QueryFilter;
                                    }
                                    else
                                    {
                                        strQry = strQry + " WHERE " + QueryFilter;
                                    }
                                }
                                // This branch has no catch of its own. A connection or query error
                                // goes to the outer empty catch, and the method then returns dt,
                                // the single card-table row read above.
                                using (System.Data.OracleClient.OracleConnection sqlCon = new System.Data.OracleClient.OracleConnection(strConnection))
                                {
                                    using (System.Data.OracleClient.OracleCommand SQLcmd = new System.Data.OracleClient.OracleCommand(strQry, sqlCon))
                                    {
                                        SQLcmd.CommandType = CommandType.Text;
                                        sqlCon.Open();
                                        using (System.Data.OracleClient.OracleDataAdapter sqlAdapter = new System.Data.OracleClient.OracleDataAdapter(SQLcmd))
                                        {
                                            DataTable dtData = new DataTable();
                                            sqlAdapter.Fill(dtData);
                                            sqlCon.Close();

                                            return dtData;
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region Excel
                            else if (strLinkedTo == "Excel")
                            {
                                // When dsExcel is null nothing is returned here, and the method
                                // ends by returning dt, the single-row card table.
                                if (dsExcel != null)
                                {
                                    if (QueryFilter == "")
                                    {
                                        // The shared sheet itself is returned, so changes made by
                                        // the caller alter dsExcel.
                                        return dsExcel;
                                    }
                                    else
                                    {
                                        // The order clause, found case-insensitively, is cut off
                                        // before filtering, because DataTable.Select takes the
                                        // sort separately.
                                        string vlQueryFilter = QueryFilter;
                                        if (QueryFilter.ToLower().Contains("order by"))
                                            vlQueryFilter = vlQueryFilter.Remove(QueryFilter.ToLower().IndexOf("order by"));
                                        // Copy followed by Rows.Clear yields an empty table with
                                        // the sheet's columns. The matching rows are then copied
                                        // cell by cell, so the result is detached from dsExcel.
                                        DataTable dtnew = dsExcel.Copy();
                                        DataRow[] drs = dsExcel.Select(vlQueryFilter);
                                        dtnew.Rows.Clear();
                                        foreach (DataRow dr in drs)
                                        {
                                            DataRow drnew = dtnew.NewRow();
                                            foreach (DataColumn dc in dtnew.Columns)
                                            {
                                                drnew[dc] = dr[dc.ColumnName];
                                            }
                                            dtnew.Rows.Add(drnew);
                                        }
                                        if (QueryFilter.ToLower().Contains("order by"))
                                        {
                                            // The sort text is the clause from "order by" onward
                                            // with the exact text "Order by" removed; for " Order
                                            // by Name desc" the sort is " Name desc".
                                            dtnew.DefaultView.Sort = QueryFilter.Substring(QueryFilter.ToLower().IndexOf("order by")).Replace("Order by", "");
                                            dtnew = dtnew.DefaultView.ToTable();
                                        }
                                        return dtnew;
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // Search mode mirrors the single-record overload but returns every
                        // converted row.
                        string strQuery;
                        string strCardQuery;
                        if (liveLinkRow == null)
                        {
                            strCardQuery = "select * from  Card_" + CardId + " where ";

                            if ((QueryFilter != ""))
                            {
                                foreach (DataRow dr in GetTableColumns(CardId).Rows)
                                {
                                    if (dr["name"].ToString().StartsWith("Field_"))
                                        strCardQuery += String.Format(dr["name"].ToString() + " like '%" + QueryFilter.Replace("'", "''") + "%'  or ");
                                }
                                dt = ConnectionHelper.ExecuteDataTable(strCardQuery.TrimEnd("or ".ToCharArray()));
                            }
                        }
                        else
                        {
                            string strConnection = liveLinkRow["ConnectionString"].ToString();
                            string strLinkedTo = liveLinkRow["LinkedTo"].ToString();
                            string strLiveLinkId = liveLinkRow["LiveLinkId"].ToString();
                            string strTable = liveLinkRow["TableName"].ToString();

                            strQuery = "select CardField, DbField, LiveLinkDetId from Card_LiveLink_Detail where LiveLinkId = " + strLiveLinkId;

                            DataTable dtLiveLinkDetail = ConnectionHelper.ExecuteDataTable(strQuery);
                            dt = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId + " limit 1");

                            // Reads all rows of the linked table and maps each one into a
                            // card-shaped row.
                            if (strLinkedTo == "Sql Server")
                            {
                                SqlDataAdapter sqlAdapter;
                                SqlConnection sqlCon = new SqlConnection();
                                sqlCon.ConnectionString = strConnection;
                                try
                                {
                                    sqlCon.Open();
                                    if (sqlCon.State == ConnectionState.Open)
                                    {
                                        dt.Rows.Clear();
                                        dt.AcceptChanges();
                                        sqlAdapter = new SqlDataAdapter("select " + string.Join(",", dtLiveLinkDetail.AsEnumerable().Select(x => x["DbField"].ToString()).ToArray()) + " from " + strTable, sqlCon);

                                        DataTable dtdata = new DataTable();
                                        sqlAdapter.Fill(dtdata);
                                        foreach (DataRow dr in dtdata.Rows)
                                        {
                                            DataRow drnew = dt.NewRow();
                                            foreach (DataRow dr1 in dtLiveLinkDetail.Rows)
                                                drnew["Field_" + dr1["CardField"].ToString()] = (dr[dr1["DbField"].ToString()].ToString());
                                            dt.Rows.Add(drnew);
                                            dt.AcceptChanges();
                                        }
                                        return dt;

                                    }
                                    MessageBox.Show("Could Not Connect To Sql Server");
                                    return null;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Could not Connect to Sql Server" + System.Environment.NewLine + ex.Message);
                                    return null;
                                }
                            }
                            else if (strLinkedTo == "Access")
                            {
                                OleDbDataAdapter oledbAdapter;
                                OleDbConnection OleDbCon = new OleDbConnection();
                                OleDbCon.ConnectionString = strConnection;
                                try
                                {
                                    OleDbCon.Open();
                                    if (OleDbCon.State == ConnectionState.Open)
                                    {
                                        dt.Rows.Clear();
                                        dt.AcceptChanges();
                                        oledbAdapter = new OleDbDataAdapter("select " + string.Join(",", dtLiveLinkDetail.AsEnumerable().Select(x => x["DbField"].ToString()).ToArray()) + " from " + strTable, OleDbCon);

                                        DataTable dtdata = new DataTable();
                                        oledbAdapter.Fill(dtdata);
                                        foreach (DataRow dr in dtdata.Rows)
                                        {
                                            DataRow drnew = dt.NewRow();
                                            foreach (DataRow dr1 in dtLiveLinkDetail.Rows)
                                                drnew["Field_" + dr1["CardField"].ToString()] = (dr[dr1["DbField"].ToString()].ToString());
                                            dt.Rows.Add(drnew);
                                            dt.AcceptChanges();
                                        }
                                        return dt;
                                    }
                                    MessageBox.Show("Could Not Connect To Access");
                                    return null;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Could not Connect to Access" + System.Environment.NewLine + ex.Message);
                                    return null;
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            // Returns dt for local loads, for searches without a linked source, and after any
            // swallowed error; in those cases it may still hold the single card-table row read for
            // the layout.
            return dt;

        }
        /// <summary>
        /// Builds a random file name from three numbers between 100000 and 999998, the control id
        /// and ".png", e.g. "123456-234567-345678-12.png".
        /// </summary>
        public static string GetImgName(string cntrid)
        {
            Random rnd = new Random();
            return rnd.Next(100000, 999999) + "-" + rnd.Next(100000, 999999) + "-" + rnd.Next(100000, 999999) + "-" + cntrid + ".png";
        }
        /// <summary>
        /// Method to retrieve the card field names
        /// </summary>
        /// <param name="CardId"></param>
        public System.ComponentModel.ICollectionView GetCardFields(long CardId)
        {
            // Lists the Field Name and Text property rows of every element on the card, with the
            // field type name; the joins are parenthesised in the Access form.
            return CollectionViewSource.GetDefaultView(ConnectionHelper.ExecuteDataTable("select dp.DesignId,FTM.TypeName, dp.PropertyValue, ftd.ActualPropertyName from ((Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId) inner join  FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId)  inner join FIELDTYPE_MASTER FTM on FTM.TypeId=ftd.TypeId where CardId =" + CardId + " and ActualPropertyName in ('Field Name','Text') "));
        }

        public System.ComponentModel.ICollectionView GetCardFields(long CardId, bool isFilter, bool isNo)
        {
            // Only elements of field types 1, 4, 5 and 15 are listed.
            if (!ConnectionHelper.ActiveConnection.Equals("Oracle"))
                return CollectionViewSource.GetDefaultView(ConnectionHelper.ExecuteDataTable("select dp.DesignId,FTM.TypeName, dp.PropertyValue, ftd.ActualPropertyName from ((Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId) inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId) inner join FIELDTYPE_MASTER FTM on FTM.TypeId=ftd.TypeId where CardId =" + CardId + " and ActualPropertyName in ('Field Name','Text') AND FTM.TypeId in (1,4,5,15)"));

            else
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("select dp.DesignId,FTM.TypeName, dp.PropertyValue, ftd.ActualPropertyName from ((Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId) inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId) inner join FIELDTYPE_MASTER FTM on FTM.TypeId=ftd.TypeId where CardId =" + CardId + " and ActualPropertyName in ('Field Name','Text') AND FTM.TypeId in (1,4,5,15)");
                // For Oracle, columns are renamed by position to the mixed-case names that
                // bindings use, so the select list order must not change.
                dt.Columns[0].ColumnName = "DesignId";
                dt.Columns[1].ColumnName = "TypeName";
                dt.Columns[2].ColumnName = "PropertyValue";
                dt.Columns[3].ColumnName = "ActualPropertyName";
                return CollectionViewSource.GetDefaultView(dt);
            }
        }

        /// <summary>
        /// Collects the encoding layout for a card type: table 0 holds its Encoding_Sectors rows
        /// and table 1 its Encoding_Memory_Blocks rows.
        /// </summary>
        public static DataSet SelectCardMapping(int cardTypeID)
        {
            DataSet cardMappingDataSet = new DataSet();
            cardMappingDataSet.Tables.Add(ConnectionHelper.ExecuteDataTable("SELECT * FROM Encoding_Sectors WHERE CardTypeID = " + cardTypeID));
            cardMappingDataSet.Tables.Add(ConnectionHelper.ExecuteDataTable("SELECT * FROM Encoding_Memory_Blocks WHERE CardTypeID = " + cardTypeID));

            return cardMappingDataSet;
        }

        /// <summary>
        /// Method to retrieve the card field names
        /// </summary>
        /// <param name="CardId"></param>
        public System.ComponentModel.ICollectionView GetCardFields(long CardId, bool st)
        {
            // Same field list as the first GetCardFields, with CardId quoted and no parentheses
            // around the joins.
            DataTable dt= ConnectionHelper.ExecuteDataTable("select dp.DesignId,FTM.TypeName, dp.PropertyValue, ftd.ActualPropertyName from Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId inner join FIELDTYPE_MASTER FTM on FTM.TypeId=ftd.TypeId where CardId ='" + CardId + "' and ActualPropertyName in ('Field Name','Text') ;"); 

            // A "--Select--" placeholder goes first; its DesignId and other columns are left null.
            DataRow dr1 = dt.NewRow();
            dr1["PropertyValue"] = "--Select--";
            dt.Rows.InsertAt(dr1, 0);
            return CollectionViewSource.GetDefaultView(dt);
        }

        //Method to Create New Table with card_id name
        public void CreateTable(long CardId, string Columns)
        {
            // Creates Card_<CardId> with the RecId column definition from ConnectionHelper.RecId
            // followed by the given column definitions. It then records the table name in
            // Card_Master, so TableCreated no longer reports NOTCREATED.
            if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
            {
                ConnectionHelper.ExecuteNonQuery("create table Card_" + CardId + " (" + ConnectionHelper.RecId + ", " + Columns + ")");
                ConnectionHelper.ExecuteNonQuery("update Card_Master set TableName = 'Card_" + CardId + "' where CardId = " + CardId);
            }
            else
            {
                // The same two statements, sent as one batch.
                ConnectionHelper.ExecuteNonQuery("create table Card_" + CardId + " (" + ConnectionHelper.RecId + ", " + Columns + ");" + "update Card_Master set TableName = 'Card_" + CardId + "' where CardId = " + CardId);
            }
        }
        public DataTable GetTableColumns(long CardId)
        {
            if (ConnectionHelper.ActiveConnection.Equals("Sql Server"))
                return ConnectionHelper.ExecuteDataTable("select * from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME='Card_" + CardId + "'");
            if (ConnectionHelper.ActiveConnection == "Oracle")
                return ConnectionHelper.ExecuteDataTable("SELECT column_name FROM   all_tab_cols WHERE  table_name = 'CARD_" + CardId + "'");
            
            else
                return ConnectionHelper.ExecuteDataTable("PRAGMA table_info(Card_" + CardId + ")");
        }
        //Method to Update columns in the table
        public void AlterTable(long CardId, string Columns, string typename)
        {
            // Adds one column, Field_<Columns>. Photo, logo and signature types get the image
            // column type; any other type gets the string type. Sql Server and Oracle syntax omits
            // the COLUMN keyword. Example: card 7, Columns "15", type PHOTO gives "alter table
            // Card_7 add Field_15" followed by DataTypeStringImage.
            if (typename.Equals("PHOTO") || typename.Equals("LOGO") || typename.Equals("SIGNATURE"))
            {
                if (ConnectionHelper.ActiveConnection == "Sql Server")
                    ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add Field_" + Columns + ConnectionHelper.DataTypeStringImage);
                else if (ConnectionHelper.ActiveConnection == "Oracle")
                    ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add Field_" + Columns + ConnectionHelper.DataTypeStringImage);
                else
                    ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add column Field_" + Columns + ConnectionHelper.DataTypeStringImage);
            }
            else
            {
                if (ConnectionHelper.ActiveConnection == "Sql Server")
                    ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add Field_" + Columns + ConnectionHelper.DataTypeString);
                else if (ConnectionHelper.ActiveConnection == "Oracle")
                    ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add Field_" + Columns + ConnectionHelper.DataTypeString);
                else
                    ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add column Field_" + Columns + ConnectionHelper.DataTypeString);
            }
        }

        /// <summary>
        /// Adds the Field_ImgType_&lt;Columns&gt; column with the short string type, using the same
        /// per-dialect ALTER syntax as the overload above.
        /// </summary>
        public void AlterTable(long CardId, string Columns, bool img)
        {
            if (ConnectionHelper.ActiveConnection == "Sql Server")
                ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add Field_ImgType_" + Columns + ConnectionHelper.DataTypeStringShort);
            else if (ConnectionHelper.ActiveConnection == "Oracle")
                ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add Field_ImgType_" + Columns + ConnectionHelper.DataTypeStringShort);
            else
                ConnectionHelper.ExecuteNonQuery("alter table Card_" + CardId + " add column Field_ImgType_" + Columns + ConnectionHelper.DataTypeStringShort);
        }

        //Runs the given statement (inserts or updates); always returns 0
        public long SaveDataEntry(string query)
        {
            ConnectionHelper.ExecuteNonQuery(query);
            return 0;
        }

        //Method to remove a Card record permanently
        public bool RemoveCardRecord(long CardID, string RecId)
        {
            // Runs the deletes only when RecId parses as an int, removing the record's imagesource
            // and ImageSave rows before the card row. True is returned in every case, including a
            // non-numeric RecId where nothing is deleted.
            if (TryParseInt(RecId))
            {
                ConnectionHelper.ExecuteNonQuery("Delete from imagesource where recid=" + RecId + " and CardID =" + CardID);
                ConnectionHelper.ExecuteNonQuery("Delete from ImageSave where CardID =" + CardID + " and RecId=" + RecId);
                ConnectionHelper.ExecuteNonQuery("Delete from Card_" + CardID + " where RecId=" + RecId);
            }
            return true;
        }
        /// <summary>
        /// int.TryParse rejects empty text, decimals such as "3.0", and values beyond the int
        /// range.
        /// </summary>
        static bool TryParseInt(string vl)
        {
            int i = 0;
            return int.TryParse(vl, out i);
        }

        //Method to remove all the records in the table
        public bool RemoveAllCardRecords(long CardID)
        {
            // Empties the card table and then all image rows of the card; returns true whenever no
            // statement throws.
            ConnectionHelper.ExecuteNonQuery("Delete from Card_" + CardID);
            ConnectionHelper.ExecuteNonQuery("Delete from ImageSave where CardID =" + CardID);
            ConnectionHelper.ExecuteNonQuery("Delete from imagesource where CardID =" + CardID);
            return true;
        }

        /// <summary>
        /// True when another record, one with a RecId other than rid, already holds fldvalue in
        /// fldName. The record's own row is excluded, so an unchanged value is not reported.
        /// fldvalue must not be null.
        /// </summary>
        public static bool IsUniqueExists(string fldName, string fldvalue, int cardid, int rid)
        {
            using (SQLiteConnection Con = ConnectionHelper.sqlCon())
            {
                using (DataSet ds = ConnectionHelper.ExecuteDataSet("SELECT * FROM Card_" + cardid + " WHERE " + fldName + "= '" + fldvalue.Replace("'", "''") + "' and RecId<>" + rid))
                {
                    return ds.Tables[0].Rows.Count > 0;
                }
            }
        }

        /// <summary>
        /// Returns the rights rows of the current user. The user id column and its quoting differ
        /// per dialect: Uid_User quoted on Oracle, Uid unquoted on Access, and Uid quoted
        /// elsewhere.
        /// </summary>
        public static DataTable getprivileges()
        {
            if (ConnectionHelper.ActiveConnection == "Oracle")
                return ConnectionHelper.ExecuteDataTable("select * from User_roll where Uid_User='" + Project.CurrentUId + "'");
            return ConnectionHelper.ActiveConnection == "Access" ? ConnectionHelper.ExecuteDataTable("select * from User_roll where Uid=" + Project.CurrentUId) : ConnectionHelper.ExecuteDataTable("select * from User_roll where Uid='" + Project.CurrentUId + "'");
        }
        /// <summary>
        /// Deletes every row of LogTable.
        /// </summary>
        internal static void FinalLogProcess()
        {
            ConnectionHelper.ExecuteNonQuery("Delete from LogTable");
        }

        #region DataBase

        /// <summary>
        /// Returns the Path and PhotoID settings of one field on the card held in
        /// DataEntryViewModel.getcardid.
        /// </summary>
        public DataTable GetFieldSettings(string FieldId)
        {
            return ConnectionHelper.ExecuteDataTable("select Path, PhotoID from DATAENTRY_SETTINGS where CardId = " + DataEntryViewModel.getcardid + " and FieldId = " + FieldId);
        }

        #endregion

        /// <summary>
        /// Sets Printed on one record: type "print" adds one to the stored count, and any other
        /// type resets it to 0. A missing record or a failed statement is swallowed.
        /// </summary>
        public void SetPrintFields(string cardIds, string recordId, string type)
        {
            using (SQLiteConnection Con = ConnectionHelper.sqlCon())
            {
                try
                {
                    using (DataTable dtFldProp = ConnectionHelper.ExecuteDataTable(String.Format("select * from Card_" + cardIds + " where RecId=" + recordId)))
                    {
                        try
                        {
                            string strQueryFields;
                            if (type.Equals("print"))
                            {
                                // A Printed value that is empty or not numeric counts as 0, so the
                                // first print stores 1; a stored 2 becomes 3.
                                int.TryParse(dtFldProp.Rows[0]["Printed"].ToString(), out int intPrinted);
                                strQueryFields = String.Format("update Card_" + cardIds + " set Printed=" + (intPrinted + 1) + " where RecId=" + recordId);
                            }
                            else
                            {
                                strQueryFields = String.Format("update Card_" + cardIds + " set Printed=" + 0 + " where RecId=" + recordId);
                            }
                            ConnectionHelper.ExecuteNonQuery(strQueryFields);
                        }
                        catch { }
                    }
                }
                catch
                {

                }

                // Closes the connection only when it is open; the using block disposes it either
                // way.
                if (!(Con.State == ConnectionState.Open)) return;

                Con.Close();
            }
        }

        /// <summary>
        /// Stores the (LiveLinkId, FieldValue) pair only if it is not already present, so the table
        /// holds each pair at most once. Errors, including a null value, are swallowed.
        /// </summary>
        public static void UpdateLiveLinkPrintCount(string livelinkid, string value)
        {
            using (SQLiteConnection Con = ConnectionHelper.sqlCon())
            {
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand("SELECT * FROM LiveLink_Print_Details WHERE LiveLinkId='" + (livelinkid ?? "").Replace("'", "''") + "' and FieldValue='" + value.Replace("'", "''") + "'", Con);
                    sqlCommand.CommandType = CommandType.Text;
                    // The existence test runs through ConnectionHelper, using the command's text.
                    if(ConnectionHelper.ExecuteDataTable(sqlCommand.CommandText).Rows.Count==0)
                    {
                        sqlCommand = new SQLiteCommand("INSERT INTO LiveLink_Print_Details(LiveLinkId, FieldValue)VALUES('" + (livelinkid ?? "").Replace("'", "''") + "','" + value.Replace("'", "''") + "')", Con);
                        sqlCommand.CommandType = CommandType.Text;
                        ConnectionHelper.ExecuteNonQuery(sqlCommand);
                    }
                    sqlCommand.Dispose();
                }
                catch
                {
                }
                if (!(Con.State == ConnectionState.Open)) return;

                Con.Close();
            }
        }

        /// <summary>
        /// Appends one time-stamped line to a daily log file. Every error, such as a missing
        /// C:\logs folder, is swallowed, so logging does not interrupt the caller.
        /// </summary>
        public static void WriteLines(string line)
        {
            try
            {
                // One file per day, named errlog_ddMMyyyy.txt and opened in append mode; each line
                // starts with a 12-hour time with AM or PM.
                using (StreamWriter sw = new StreamWriter("C:\\logs\\errlog_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", true))
                {
                    sw.WriteLine(DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss tt, ") + line);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// True when the pair was stored by UpdateLiveLinkPrintCount; value must not be null.
        /// </summary>
        public static bool IsLiveLinkDataPrinted(string livelinkid, string value)
        {
            return ConnectionHelper.ExecuteDataTable("SELECT * FROM LiveLink_Print_Details WHERE LiveLinkId='" + (livelinkid ?? "").Replace("'", "''") + "' and FieldValue='" + value.Replace("'", "''") + "'").Rows.Count > 0;
        }
    }

    #endregion 
}
