/*
 * Supplies WPF collection views and tables for a screen that maps card design fields to columns of
 * an external database table, and it stores those mappings. Lookups read the application's own
 * database through ConnectionHelper. The column lists of the external table are read directly from
 * the given connection string with SqlClient, OracleClient or OleDb. When ActiveConnection is
 * "Oracle", upper-case result columns are renamed to the mixed-case names the bindings use.
 * ProjectId must be set before LiveLinkSource or GetCardTemplates is read. SaveLink keeps one
 * Card_LiveLink header row per card, with one Card_LiveLink_Detail row per mapped field plus a 'U'
 * row naming the unique field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Data;
using System.Data.OleDb;
using System.Data.OracleClient;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.ViewModel;
using static MITANIA.Card.FrontEnd.GlobalServices;


namespace MITANIA.FrontEnd.Model
{
    /// <summary>
    /// Its only state is ProjectId; every other property and method runs its SQL again on each read
    /// or call and returns a new table or view.
    /// </summary>
    public class LiveLinkModel
    {
        #region Properties

        /// <summary>
        /// Each read queries Project_Master afresh; on any failure the message is shown in a box
        /// and null is returned, so a bound control simply gets no items.
        /// </summary>
        public ICollectionView GetProjectTemplates
        {
            get
            {
                try
                {                
                    // Oracle reports unquoted identifiers in upper case, so only the two columns
                    // the bindings use are renamed; any other column keeps Oracle's casing.
                    if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                    {
                        DataTable dt = ConnectionHelper.ExecuteDataTable("select * from Project_Master");
                        if (dt.Columns.Contains("PROJECTID"))
                            dt.Columns["PROJECTID"].ColumnName = "ProjectId";
                        if (dt.Columns.Contains("PROJECTNAME"))
                            dt.Columns["PROJECTNAME"].ColumnName = "ProjectName";
                        return CollectionViewSource.GetDefaultView(dt);
                    }

                    // Other databases are expected to return ProjectId and ProjectName already in
                    // this casing, so the table is used unchanged.
                    return CollectionViewSource.GetDefaultView(ConnectionHelper.ExecuteDataTable("select * from Project_Master"));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
        }

        //for live linking content
        public ICollectionView LiveLinkSource
        {
            // Lists the saved links of the current project, each Card_LiveLink row joined to its
            // card's name. ProjectId is appended unquoted, so it must hold numeric text; otherwise
            // the query fails, the error box appears and null is returned.
            get
            {
                try
                {
                    if (ConnectionHelper.ActiveConnection == "Oracle")
                    {
                        DataTable dt = ConnectionHelper.ExecuteDataTable("select cll.*,cm.CardName from Card_LiveLink cll inner join Card_Master cm on cll.CardId=cm.CardId where ProjectId = " + ProjectId);
                        // Renames the six columns the link grid reads; the non-Oracle branch below
                        // relies on the database already returning these names.
                        if (dt.Columns.Contains("TABLENAME"))
                            dt.Columns["TABLENAME"].ColumnName = "TableName";
                        if (dt.Columns.Contains("LINKEDTO"))
                            dt.Columns["LINKEDTO"].ColumnName = "LinkedTo";
                        if (dt.Columns.Contains("CARDID"))
                            dt.Columns["CARDID"].ColumnName = "CardId";
                        if (dt.Columns.Contains("CONNECTIONSTRING"))
                            dt.Columns["CONNECTIONSTRING"].ColumnName = "ConnectionString";
                        if (dt.Columns.Contains("LIVELINKID"))
                            dt.Columns["LIVELINKID"].ColumnName = "LiveLinkId";
                        if (dt.Columns.Contains("CARDNAME"))
                            dt.Columns["CARDNAME"].ColumnName = "CardName";
                        return CollectionViewSource.GetDefaultView(dt);
                    }

                    else
                        return CollectionViewSource.GetDefaultView(ConnectionHelper.ExecuteDataTable("select cll.*,cm.CardName from Card_LiveLink cll inner join Card_Master cm on cll.CardId=cm.CardId where ProjectId = " + ProjectId));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
        }
        /// <summary>
        /// Filter for LiveLinkSource and GetCardTemplates, read at the moment each of those
        /// properties is read, so change it before reading them again.
        /// </summary>
        public string ProjectId { get; set; }

        public ICollectionView GetCardTemplates
        {
            // Returns the project's cards with a placeholder row (CardId "0", CardName
            // "---Select---") at index 0, so a combo box starts on it; SaveLink treats CardId "0"
            // as no card chosen.
            get
            {
                try
                {

                    if (ConnectionHelper.ActiveConnection == "Oracle")
                    {
                        DataTable dt = ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master Where ProjectId = " + ProjectId);
                        if (dt.Columns.Contains("CARDID"))
                            dt.Columns["CARDID"].ColumnName = "CardId";
                        if (dt.Columns.Contains("CARDNAME"))
                            dt.Columns["CARDNAME"].ColumnName = "CardName";
                        // The placeholder is filled by position, relying on the query's column
                        // order CardId, CardName; the DataRow converts the string "0" to the
                        // CardId column's type.
                        DataRow dr1 = dt.NewRow();
                        dr1[0] = "0";
                        dr1[1] = "---Select---";
                        dt.Rows.InsertAt(dr1, 0);
                        // AcceptChanges marks the inserted placeholder as Unchanged, so it does
                        // not show up as a pending added row.
                        dt.AcceptChanges();

                        return CollectionViewSource.GetDefaultView(dt);
                    }
                    else
                    {
                        // Same as the Oracle branch, without the column renaming.
                        DataTable dt = ConnectionHelper.ExecuteDataTable("select CardId, CardName from Card_Master Where ProjectId = " + ProjectId);
                        DataRow dr1 = dt.NewRow();
                        dr1[0] = "0";
                        dr1[1] = "---Select---";
                        dt.Rows.InsertAt(dr1, 0);
                        dt.AcceptChanges();
                        return CollectionViewSource.GetDefaultView(dt);
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
        }


        //get fields in card for linking
        public DataTable GetCardFields(long CardId)
        {
            // Stays null if the query throws, because the empty catch below swallows the error, so
            // callers must check for null.
            DataTable dt = null;
            try
            {
                // Fetches the 'Field Name' and 'Text' properties of card CardId's design elements
                // whose type is one of the listed ids; GROUP BY over every selected column
                // collapses duplicate rows. CardId is compared as a quoted literal here.
                dt = ConnectionHelper.ExecuteDataTable("select dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName, ftm.TypeName, ftd.TypeId from Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId INNER JOIN FieldType_Master FTM ON FTD.TypeId = FTM.TypeId where CardId ='" + CardId + "' and dm.TypeId in (1,3,5,9,15) and ActualPropertyName in ('Field Name', 'Text') GROUP BY dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName, ftm.TypeName, ftd.TypeId ;");
                // For TypeId 5 only the 'Field Name' row is kept; an element of that type with
                // both properties ends up as one row. Select returns a separate array, so rows can
                // be removed from dt.Rows inside this loop.
                foreach (DataRow drr in dt.Select("TypeId='5' and ActualPropertyName='Text'"))
                    dt.Rows.Remove(drr);
            }
            catch (Exception ex) { }
            return dt;
        }

        /// <summary>
        /// Same result as GetCardFields, except that the joins are nested in parentheses (the form
        /// Access SQL needs for more than one join), CardId is unquoted, and TypeId comes before
        /// TypeName.
        /// </summary>
        public DataTable GetCardFieldsLvLnk(long CardId)
        {
            DataTable dt = null;
            try
            {
                // If the query on the next line throws, dt keeps this empty table, so this method
                // returns an empty table where GetCardFields returns null.
                dt = new DataTable();
                dt = ConnectionHelper.ExecuteDataTable("select dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName, ftd.TypeId, ftm.TypeName from ((Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId) inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId) INNER JOIN FieldType_Master FTM ON FTD.TypeId = FTM.TypeId where CardId =" + CardId + " and dm.TypeId in (1,3,5,9,15) and ActualPropertyName in ('Field Name', 'Text') GROUP BY dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName, ftd.TypeId, ftm.TypeName");
                foreach (DataRow drr in dt.Select("TypeId='5' and ActualPropertyName='Text'"))
                    dt.Rows.Remove(drr);
            }
            catch (Exception ex) { }
            return dt;
        }



        /// <summary>
        /// Lists the columns of TableName in the SQL Server database at ConStr, sorted by name, as
        /// FieldName plus the numeric xtype aliased Type. Fill opens and closes the connection
        /// itself, and any error returns null without a message.
        /// </summary>
        public ICollectionView GetDbFields(string TableName, string ConStr)
        {
            try
            {
                DataTable dt = new DataTable();
                // sysobjects holds views as well as tables, so a view name also yields its
                // columns.
                SqlDataAdapter sda = new SqlDataAdapter("select col.name as FieldName, col.xtype as Type from syscolumns col inner join sysobjects obj on col.id = obj.id where obj.name='" + SqlEscape(TableName) + "' ORDER BY FieldName ASC", ConStr); ;
                sda.Fill(dt);
                return CollectionViewSource.GetDefaultView(dt);
            }
            catch (Exception ex) { return null; }
        }

        /// <summary>
        /// Oracle counterpart. user_tab_columns covers only objects owned by the connected user,
        /// and TABLE_NAME must match exactly as the dictionary stores it.
        /// </summary>
        public ICollectionView GetOracleDbFields(string TableName, string ConStr)
        {
            try
            {
                DataTable dt = new DataTable();
                OracleDataAdapter sda = new OracleDataAdapter("select COLUMN_NAME, DATA_TYPE from user_tab_columns where TABLE_NAME = '" + SqlEscape(TableName) + "' ORDER BY COLUMN_NAME ASC", ConStr); ;
                sda.Fill(dt);
                // Renamed so bindings can use FieldName as with GetDbFields; DATA_TYPE keeps its
                // own name, whereas the SQL Server version calls that column Type.
                dt.Columns[0].ColumnName = "FieldName";
                return CollectionViewSource.GetDefaultView(dt);
            }
            catch (Exception ex) { return null; }
        }

        /// <summary>
        /// Like GetDbFields, but without the type column or ordering, and with a 'Please select
        /// unique field' row inserted at index 0 and marked Unchanged.
        /// </summary>
        public ICollectionView GetDbFieldsUnique(string TableName, string ConStr)
        {
            try
            {
                DataTable dt = new DataTable();
                SqlDataAdapter sda = new SqlDataAdapter("select col.name as FieldName from syscolumns col inner join sysobjects obj on col.id = obj.id where obj.name='" + SqlEscape(TableName) + "'", ConStr); ;
                sda.Fill(dt);
                DataRow drnew = dt.NewRow();
                drnew[0] = "Please select unique field";
                dt.Rows.InsertAt(drnew, 0);
                dt.AcceptChanges();
                return CollectionViewSource.GetDefaultView(dt);
            }
            catch (Exception ex) { return null; }
        }

        /// <summary>
        /// Same as GetDbFieldsUnique, except that columns whose xtype is 34 are left out.
        /// </summary>
        public ICollectionView GetDbFieldsUniqueFltr(string TableName, string ConStr)
        {
            try
            {
                DataTable dt = new DataTable();
                SqlDataAdapter sda = new SqlDataAdapter("select col.name as FieldName from syscolumns col inner join sysobjects obj on col.id = obj.id where col.xtype!=34 and obj.name='" + SqlEscape(TableName) + "'", ConStr); ;
                sda.Fill(dt);
                DataRow drnew = dt.NewRow();
                drnew[0] = "Please select unique field";
                dt.Rows.InsertAt(drnew, 0);
                dt.AcceptChanges();
                return CollectionViewSource.GetDefaultView(dt);
            }
            catch (Exception ex) { return null; }
        }

        /// <summary>
        /// Oracle version of the filtered list: it drops columns whose DATA_TYPE is in the NOT IN
        /// clause, renames column 0 to FieldName and then adds the placeholder row.
        /// </summary>
        public ICollectionView GetOracleDbFieldsUniqueFltr(string TableName, string ConStr)
        {
            try
            {
                DataTable dt = new DataTable();
                OracleDataAdapter sda = new OracleDataAdapter("select COLUMN_NAME, DATA_TYPE from user_tab_columns where TABLE_NAME = '" + SqlEscape(TableName) + "' AND DATA_TYPE not in('CLOB', 'BLOB', 'BFILE', 'BINARY_FLOAT', 'BINARY DOUBLE', 'NCLOB') ORDER BY COLUMN_NAME ASC", ConStr); ;
                sda.Fill(dt);
                dt.Columns[0].ColumnName = "FieldName";
                DataRow drnew = dt.NewRow();
                drnew[0] = "Please select unique field";
                dt.Rows.InsertAt(drnew, 0);
                dt.AcceptChanges();

                return CollectionViewSource.GetDefaultView(dt);
            }
            catch (Exception ex) { return null; }
        }



        /// <summary>
        /// Reads column names from the OLE DB provider's Columns schema rowset. The restriction
        /// array is catalog, schema, table, column, so only the table name is constrained, and rows
        /// come in whatever order the provider returns.
        /// </summary>
        public ICollectionView GetDbFieldsUniqueFltrAccess(string TableName, string ConStr)
        {
            try
            {
                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn("FieldName", typeof(String)));
                using (OleDbConnection con = new OleDbConnection(ConStr))
                {
                    con.Open();
                    DataTable cols = con.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, TableName, null });
                    // dt has the single FieldName column, so Rows.Add with one value fills it.
                    foreach (DataRow dr in cols.Rows)
                        dt.Rows.Add(dr["COLUMN_NAME"].ToString());
                }
                DataRow drnew = dt.NewRow();
                drnew[0] = "Please select unique field";
                dt.Rows.InsertAt(drnew, 0);
                dt.AcceptChanges();
                return CollectionViewSource.GetDefaultView(dt);
            }
            catch (Exception ex) { return null; }
        }


        #endregion Properties




        #region Methods

        //save live link mapping
        public void SaveLink(string CardId, string LinkedTo, string ConnectionString, string TableName,
            List<LinkDbFields> CardDbFieldLink, string uniquefldname, bool isnewmode)
        {
            // Every outcome is reported by message box; the method never throws to its caller.
            try
            {
                // Checks run in this order: the placeholder card id "0", then a table name still
                // containing the ---Select--- placeholder, then a missing mapping list. A null
                // TableName throws here and is reported by the catch.
                if (CardId == "0")
                    MessageBox.Show("Please select the card");
                else if (TableName.Contains("---Select---"))
                    MessageBox.Show("Please select the table/view");
                else if (CardDbFieldLink == null)
                {
                    MessageBox.Show("Invalid field mapping");
                }
                else
                {
                    string uniqueinsert = "";
                    // At most one Card_LiveLink row per card is kept: if one exists, edit mode
                    // overwrites it and new mode refuses.
                    string cardcheck = "select 1 from Card_LiveLink where CardId = " + CardId;
                    if (ConnectionHelper.ExecuteDataTable(cardcheck).Rows.Count > 0)
                    {
                        if (isnewmode)                        
                            MessageBox.Show("Card Link Already Exists");
                        else
                        {
                            // The header is rewritten in place, so its LiveLinkId is unchanged and
                            // can be read back on the next lines to replace all the detail rows.
                            ConnectionHelper.ExecuteNonQuery("UPDATE Card_LiveLink SET CardId = " + CardId + ", LinkedTo = '" + SqlEscape(LinkedTo) + "', TableName = '" + SqlEscape(TableName) + "', ConnectionString = '" + SqlEscape(ConnectionString) + "' WHERE CardId = " + CardId);
                            long livelinkid;
                            livelinkid = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("SELECT LiveLinkId FROM Card_LiveLink WHERE CardId=" + CardId).Rows[0][0]);
                            // Old mappings are deleted before reinsertion, so fields no longer
                            // mapped do not remain.
                            ConnectionHelper.ExecuteNonQuery("Delete from Card_LiveLink_Detail WHERE LiveLinkId=" + livelinkid);

                            foreach (LinkDbFields db in CardDbFieldLink)
                            {
                                // Image fields stored through a folder pack three parts into
                                // DbField, joined by the marker 1####<Folderstring>####1: folder,
                                // selected field, image format (empty when imgformat is null).
                                // Folder Photos, field EmpNo and format jpg give
                                // Photos1####<Folderstring>####1EmpNo1####<Folderstring>####1jpg.
                                if ((db.Type == "SIGNATURE" || db.Type == "PHOTO") && db.ImageFolder == true)
                                {
                                    ConnectionHelper.ExecuteNonQuery("insert into Card_LiveLink_Detail (LiveLinkId, CardField, DbField) values (" + livelinkid.ToString() + ",'" + db.DesignId.ToString() + "','" + SqlEscape(db.FolderString) + "1####<Folderstring>####1" + SqlEscape(db.FieldSelectedItem[0].ToString()) + "1####<Folderstring>####1" + (db.imgformat == null ? "" : SqlEscape(db.imgformat[0].ToString())) + "')");
                                }
                                else
                                    ConnectionHelper.ExecuteNonQuery("insert into Card_LiveLink_Detail (LiveLinkId, CardField, DbField) values (" + livelinkid.ToString() + ",'" + db.DesignId.ToString() + "','" + SqlEscape(db.FieldSelectedItem[0].ToString()) + "')");

                            }
                            // The unique field is stored as an extra detail row whose CardField is
                            // the literal 'U' instead of a DesignId.
                            ConnectionHelper.ExecuteNonQuery("insert into Card_LiveLink_Detail (LiveLinkId, CardField, DbField) values (" + livelinkid.ToString() + ",'U','" + SqlEscape(uniquefldname) + "')");

                            ConnectionHelper.ExecuteNonQuery(uniqueinsert);

                            MessageBox.Show("Live link saved successfully");
                            // Navigation back happens only after a completed save; validation
                            // failures and the "already exists" case leave the screen open.
                            ModalService.GoBackward(true);
                        }
                    }
                    else
                    {
                        // The new header's id is needed for every detail row. Outside Oracle,
                        // GetLastInsertRowID is appended after ';' to the insert, and the first
                        // cell of the returned table is taken as the id.
                        long livelinkid;

                        // On Oracle the largest LIVELINKID is read after the insert and taken as
                        // this row's id, which holds only if ids increase and no other row is
                        // inserted between the two statements.
                        if (ConnectionHelper.ActiveConnection == "Oracle")
                        {
                            ConnectionHelper.ExecuteNonQuery("insert into Card_LiveLink (CardId, LinkedTo, TableName, ConnectionString) values('" + CardId + "','" + SqlEscape(LinkedTo) + "','" + SqlEscape(TableName) + "','" + SqlEscape(ConnectionString) + "')");
                            ConnectionHelper.ExecuteDataTable(cardcheck);
                            livelinkid = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("SELECT MAX(LIVELINKID) FROM Card_LiveLink").Rows[0][0].ToString());
                        }
                        else

                            livelinkid = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("insert into Card_LiveLink (CardId, LinkedTo, TableName, ConnectionString) values('" + CardId + "','" + SqlEscape(LinkedTo) + "','" + SqlEscape(TableName) + "','" + SqlEscape(ConnectionString) + "');" + ConnectionHelper.GetLastInsertRowID).Rows[0][0]);

                        // Writes the same detail rows as the edit path, but here LiveLinkId is
                        // written as a quoted literal.
                        foreach (LinkDbFields db in CardDbFieldLink)
                        {
                            if ((db.Type == "SIGNATURE" || db.Type == "PHOTO") && db.ImageFolder == true)
                            {
                                ConnectionHelper.ExecuteNonQuery("insert into Card_LiveLink_Detail (LiveLinkId, CardField, DbField) values ('" + livelinkid.ToString() + "','" + db.DesignId.ToString() + "','" + SqlEscape(db.FolderString) + "1####<Folderstring>####1" + SqlEscape(db.FieldSelectedItem[0].ToString()) + "1####<Folderstring>####1" + (db.imgformat == null ? "" : SqlEscape(db.imgformat[0].ToString())) + "')");
                            }
                            else
                                ConnectionHelper.ExecuteNonQuery("insert into Card_LiveLink_Detail (LiveLinkId, CardField, DbField) values ('" + livelinkid.ToString() + "','" + db.DesignId.ToString() + "','" + SqlEscape(db.FieldSelectedItem[0].ToString()) + "')");
                        }
                        ConnectionHelper.ExecuteNonQuery("insert into Card_LiveLink_Detail (LiveLinkId, CardField, DbField) values ('" + livelinkid.ToString() + "','U','" + SqlEscape(uniquefldname) + "')");

                        ConnectionHelper.ExecuteNonQuery(uniqueinsert);
                        MessageBox.Show("Live link saved successfully");
                        ModalService.GoBackward(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Statements that ran before the exception are not undone here, so a failure
                // partway through can leave a header with only some of its detail rows.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes a link's header, its field mappings and its LiveLink_Print_Details rows.
        /// LiveLinkId is concatenated unquoted, so it must be numeric text; with no catch, a
        /// database error reaches the caller and leaves the later tables untouched.
        /// </summary>
        public void DeleteLink(string LiveLinkId)
        {
            ConnectionHelper.ExecuteNonQuery("delete from Card_LiveLink where LiveLinkId = " + LiveLinkId);
            ConnectionHelper.ExecuteNonQuery("delete from Card_LiveLink_Detail where LiveLinkId = " + LiveLinkId);
            ConnectionHelper.ExecuteNonQuery("delete from LiveLink_Print_Details WHERE LiveLinkId=" + LiveLinkId);

        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal: it's becomes
        /// it''s. Null stays null and concatenates as an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


        #region Combo Defaults

        /// <summary>
        /// A card list holding only the placeholder row. CardId is typed Int32, so the string "0"
        /// is converted on assignment and matches the id SaveLink rejects.
        /// </summary>
        public ICollectionView ComboDefault
        {
            get
            {

                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn("CardId", typeof(Int32)));
                dt.Columns.Add(new DataColumn("CardName", typeof(String)));
                DataRow drnew = dt.NewRow();
                drnew[0] = "0";
                drnew[1] = "---Select---";
                dt.Rows.InsertAt(drnew, 0);
                dt.AcceptChanges();
                return CollectionViewSource.GetDefaultView(dt);
            }
        }

        /// <summary>
        /// A single-row list with the ---Select--- placeholder under TableName; SaveLink rejects
        /// any table name that still contains it.
        /// </summary>
        public ICollectionView TableDefault
        {
            get
            {

                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn("TableName", typeof(String)));
                DataRow drnew = dt.NewRow();
                drnew[0] = "---Select---";
                dt.Rows.InsertAt(drnew, 0);
                dt.AcceptChanges();
                return CollectionViewSource.GetDefaultView(dt);
            }
        }

        /// <summary>
        /// Static, so it needs no instance or ProjectId. It returns one link's detail rows, renamed
        /// for Oracle like the other queries, and with no catch, errors propagate.
        /// </summary>
        public static DataTable SelectLiveLinkDetailsById(int livelinkid)
        {
            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT * FROM CARD_LIVELINK_DETAIL WHERE LiveLinkId=" + livelinkid);
                if (dt.Columns.Contains("CARDFIELD"))
                    dt.Columns["CARDFIELD"].ColumnName = "CardField";
                if (dt.Columns.Contains("DBFIELD"))
                    dt.Columns["DBFIELD"].ColumnName = "DbField";
                if (dt.Columns.Contains("LIVELINKDETID"))
                    dt.Columns["LIVELINKDETID"].ColumnName = "LiveLinkDetId";
                if (dt.Columns.Contains("LIVELINKID"))
                    dt.Columns["LIVELINKID"].ColumnName = "LiveLinkId";
                return dt;
            }

            return ConnectionHelper.ExecuteDataTable("SELECT * FROM CARD_LIVELINK_DETAIL WHERE LiveLinkId=" + livelinkid);
        }


        /// <summary>
        /// A placeholder-only list under FieldName, the same column name the database field lists
        /// above expose.
        /// </summary>
        public ICollectionView FieldDefault
        {
            get
            {

                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn("FieldName", typeof(String)));
                DataRow drnew = dt.NewRow();
                drnew[0] = "---Select---";
                dt.Rows.InsertAt(drnew, 0);
                dt.AcceptChanges();
                return CollectionViewSource.GetDefaultView(dt);
            }
        }
        #endregion Combo Defaults



        #endregion Methods
    }
}
