/*
 * Loads the key values of records from an external data source tied to the current card's live
 * link, and marks which of those values are already recorded as printed. UpdateLiveLinkDT reads
 * the card-to-column mappings from the application database through ConnectionHelper. It then
 * branches on LiveLinkRow["LinkedTo"]. For SQL Server, Oracle or Access it builds a filtered,
 * optionally sorted query from the static lstSearch and fills the shared DEntry.dtlivelnk with one
 * text column, UFLDEXCELREFNEW_U. For Excel it merges printed flags into DEntry.dsExcel.
 * showqicksearch opens a QuickSearch dialog and, on confirmation, loads one card record and
 * advances the static RecordCount.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Threading;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.Card.FrontEnd;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Reads LiveLinkRow and the static searchCriteria and lstSearch, and writes either
        /// DEntry.dtlivelnk or DEntry.dsExcel. Connection and query errors are shown in a
        /// MessageBox and are not rethrown, so callers continue with whatever those tables then
        /// hold. For a LinkedTo value other than the four handled names, only the final
        /// printed-merge step runs, on the existing dtlivelnk.
        /// </summary>
        private void UpdateLiveLinkDT()
        {



            #region livelink

            // Maps each card design field (CardField) to its external column (DbField) for this
            // link. CardField is compared with the numeric DesignId in a way that depends on the
            // active database: SQL Server converts DesignId to VARCHAR, Access converts CardField
            // with cint, and other databases compare directly. On Access, rows whose CardField is
            // 'U' are filtered out by the CardField<>'U' condition.
            DataTable dtlivelinkfld = ConnectionHelper.ActiveConnection == "Sql Server" ? ConnectionHelper.ExecuteDataTable("select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON CONVERT(VARCHAR,Design_Master.DesignId) = Card_LiveLink_Detail.CardField  where LiveLinkId = " + LiveLinkRow["LiveLinkId"].ToString())
                : (ConnectionHelper.ActiveConnection == "Access" ? ConnectionHelper.ExecuteDataTable("select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON Design_Master.DesignId =cint(Card_LiveLink_Detail.CardField)  where LiveLinkId = " + LiveLinkRow["LiveLinkId"].ToString() + " and Card_LiveLink_Detail.CardField<>'U'") : ConnectionHelper.ExecuteDataTable("select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON Design_Master.DesignId = Card_LiveLink_Detail.CardField  where LiveLinkId = " + LiveLinkRow["LiveLinkId"].ToString()));

            // The connection string comes from the link row, with a 5000-second connection timeout
            // appended.
            if (LiveLinkRow["LinkedTo"].ToString() == "Sql Server")
            {
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                SqlConnection olecon = new SqlConnection();
                olecon.ConnectionString = LiveLinkRow["ConnectionString"].ToString() + ";Connection Timeout=5000";
                // Any failure inside, including a failed open, a missing mapping row or a second
                // out-of-memory error, ends in the catch below. The finally block closes the
                // connection in every case.
                try
                {
                    olecon.Open();
                    if (olecon.State == System.Data.ConnectionState.Open)
                    {
                        // Starting with 1=1 lets every later condition be appended with AND, with
                        // no need to check whether a WHERE clause already exists.
                        string strclient = " WHERE 1=1 ";
                        // Holds the filter values in the order they appear in the SQL text. Entry
                        // i is bound to the placeholder @wi, so the list order and the placeholder
                        // numbering must stay in step.
                        List<object> whereValues = new List<object>();

                        string strclientsort = "";
                        DataTable dtclientfld;
                        // Filtering and sorting apply only when searchCriteria is non-empty and
                        // lstSearch has entries. Otherwise the query returns every row of the
                        // table, unsorted.
                        if (DataEntryViewModel.searchCriteria != "" && DataEntryViewModel.lstSearch.Count > 0)
                        {

                            // k counts the filtering entries, whether or not a column mapping is
                            // found for them. The first one opens the parenthesis, and each later
                            // one is preceded by its own Operator text.
                            int k = 0;
                            searchcriteria primarysort = null; searchcriteria secondsort = null;
                            foreach (searchcriteria search in DataEntryViewModel.lstSearch)
                            {
                                // Entries tagged "Primary Sort" or "Second Sort" add no filter.
                                // They carry the DesignId of the sort field, and their Operator
                                // text is placed after the column in ORDER BY. If several carry
                                // the same tag, the last one wins.
                                if (search.DbFld == "Primary Sort")
                                    primarysort = search;
                                else if (search.DbFld == "Second Sort")
                                {
                                    secondsort = search;
                                }
                                else
                                {
                                    if (k == 0)
                                        strclient += " AND (  ";

                                    // Looks up the external column mapped to this entry's design
                                    // field. An entry with no mapping adds no condition, but it
                                    // still counts in k.
                                    DataRow[] dr = dtlivelinkfld.Select("CardField='" + search.DesignId.ToString() + "'");
                                    if (k > 0)
                                        strclient = strclient + " " + search.Operator + " ";
                                    if (dr.Length > 0)
                                    {
                                        // Only the value goes into a parameter, after being shaped
                                        // by FormatString with the entry's ConditionString. The
                                        // column name and the operator text go into the SQL text.
                                        // Example: two entries on columns Name and City, where
                                        // GetOperatorText returns "=" and the second entry's
                                        // Operator is OR, give " WHERE 1=1  AND (  ( Name = @w0 )
                                        // OR ( City = @w1 ) )".
                                        whereValues.Add(MITANIA.FrontEnd.ViewModel.ReportViewModel.FormatString(search.Search, search.ConditionString));
                                        strclient = strclient + "( " + dr[0]["DbField"].ToString() + " " + MITANIA.FrontEnd.ViewModel.ReportViewModel.GetOperatorText(search.OperatorString) + " @w" + (whereValues.Count - 1) + " ) ";
                                    }
                                    k++;
                                }
                            }

                            // Closes the parenthesis opened before the first filtering entry.
                            if (k > 0)
                                strclient += ")";

                            //Primary & Second sort
                            if (primarysort != null || secondsort != null)
                            {

                                // Primary sort comes first, then second sort, joined by ", ".
                                // Example: "ORDER BY Name ASC, City DESC" when the Operators hold
                                // ASC and DESC. Taking [0] of the Select result requires a mapping
                                // for the sort field; without one an exception reaches the outer
                                // catch.
                                strclientsort += " ORDER BY ";
                                if (primarysort != null)
                                {
                                    DataRow[] drprimarysort = dtlivelinkfld.Select("CardField='" + primarysort.DesignId.ToString() + "'");
                                    strclientsort += drprimarysort[0]["DbField"].ToString() + " " + primarysort.Operator;
                                    if (secondsort != null)
                                        strclientsort += ", ";
                                }
                                if (secondsort != null)
                                {
                                    DataRow[] drsecondsort = dtlivelinkfld.Select("CardField='" + secondsort.DesignId.ToString() + "'");
                                    strclientsort += drsecondsort[0]["DbField"].ToString() + " " + secondsort.Operator;
                                }
                                if (strclientsort.EndsWith(","))
                                    strclientsort = strclientsort.Remove(strclientsort.LastIndexOf(','));
                            }
                        }
                        // The DbField stored under CardField 'U' is the column whose values
                        // identify records. Reading Rows[0] assumes that row exists; if it does
                        // not, the error is shown by the outer catch.
                        dtclientfld = ConnectionHelper.ExecuteDataTable("select  DbField from Card_LiveLink_Detail where LiveLinkId = " + LiveLinkRow["LiveLinkId"].ToString() + " AND CardField='U'");
                        using (dataAdapter = new SqlDataAdapter("select " + dtclientfld.Rows[0][0].ToString() + " from " + LiveLinkRow["TableName"].ToString(), olecon))
                        {
                            if (strclientsort.EndsWith(","))
                                strclientsort = strclientsort.Remove(strclientsort.LastIndexOf(','));
                            if (strclientsort.StartsWith(","))
                                strclientsort = strclientsort.Substring(1);

                            StringBuilder strQry1 = new StringBuilder();
                            // CONVERT to VARCHAR(200) makes the key a string, which the later
                            // Field<string> reads and the comparison with printed values depend
                            // on. Longer text is cut to 200 characters.
                            strQry1.Append("Select CONVERT(VARCHAR(200)," + dtclientfld.Rows[0][0].ToString() + ") AS UFLDEXCELREFNEW_U from ");
                            strQry1.Append(LiveLinkRow["TableName"].ToString() + " " + strclient);
                            if (strclientsort != "")
                                strQry1.Append(" " + strclientsort);


                            // The command text and all parameters are bound to the same open
                            // connection. Each value in whereValues is added under the name of the
                            // placeholder that refers to it.
                            using (SqlCommand command = new SqlCommand(strQry1.ToString(), olecon))
                            {
                                for (int i = 0; i < whereValues.Count; i++)
                                    command.Parameters.AddWithValue("@w" + i, whereValues[i]);
                                SqlDataAdapter dataAdapter1;
                                using (dataAdapter1 = new SqlDataAdapter(command))
                                {
                                    // The 500-second command timeout limits the fill itself and is
                                    // separate from the connection timeout set earlier.
                                    command.CommandTimeout = 500;
                                    try
                                    {
                                        // A new table replaces the previous result before filling,
                                        // so rows from an earlier run are not mixed in. The merge
                                        // step at the end of this method reads this shared table.
                                        MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();
                                        dataAdapter1.Fill(DEntry.dtlivelnk);
                                    }
                                    catch (Exception ex)
                                    {
                                        // An out-of-memory error is retried once; any other error, or a second failure,
                                        // goes to the outer catch.
                                        if (!ex.Message.ToLower().Contains("memory"))
                                            throw;
                                        MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();
                                        // The retry waits 200 ms and fills a fresh table, so any
                                        // rows loaded before the first failure are discarded.
                                        Thread.Sleep(200);
                                        dataAdapter1.Fill(DEntry.dtlivelnk);
                                    }

                                    // The connection is closed as soon as the data is in memory.
                                    // The finally block closes it again, and Close on a closed
                                    // connection does nothing.
                                    if (olecon.State == System.Data.ConnectionState.Open)
                                        olecon.Close();
                                }
                            }
                        }

                    }
                    else
                    {
                        MessageBox.Show("Could Not Connect To Sql Server");

                    }

                }
                catch (Exception ex)
                {
                    // When the failure happens before the fill starts, dtlivelnk keeps its earlier
                    // content. That content then goes through the printed-merge step below.
                    MessageBox.Show("Could not Connect to Sql Server" + Environment.NewLine + ex.Message);
                }
                finally
                {
                    olecon.Close();
                }

            }
            else if (LiveLinkRow["LinkedTo"].ToString() == "Oracle")
            {
                // Follows the same steps as the SQL Server branch, using System.Data.OracleClient.
                // The differences are colon-prefixed named placeholders, TO_CHAR for the key, and
                // no timeout added to the connection string.
                OracleDataAdapter dataAdapter = new OracleDataAdapter();
                OracleConnection olecon = new OracleConnection();
                olecon.ConnectionString = LiveLinkRow["ConnectionString"].ToString() == null ? "" : LiveLinkRow["ConnectionString"].ToString();
                try
                {
                    olecon.Open();
                    if (olecon.State == System.Data.ConnectionState.Open)
                    {
                        string strclient = " WHERE 1=1 ";
                        List<object> whereValues = new List<object>();

                        string strclientsort = "";
                        DataTable dtclientfld;
                        if (DataEntryViewModel.searchCriteria != "" && DataEntryViewModel.lstSearch.Count > 0)
                        {

                            int k = 0;
                            searchcriteria primarysort = null; searchcriteria secondsort = null;
                            foreach (searchcriteria search in DataEntryViewModel.lstSearch)
                            {
                                if (search.DbFld == "Primary Sort")
                                    primarysort = search;
                                else if (search.DbFld == "Second Sort")
                                {
                                    secondsort = search;
                                }
                                else
                                {
                                    if (k == 0)
                                        strclient += " AND (  ";

                                    DataRow[] dr = dtlivelinkfld.Select("CardField='" + search.DesignId.ToString() + "'");
                                    if (k > 0)
                                        strclient = strclient + " " + search.Operator + " ";
                                    if (dr.Length > 0)
                                    {
                                        whereValues.Add(MITANIA.FrontEnd.ViewModel.ReportViewModel.FormatString(search.Search, search.ConditionString));
                                        // The placeholder is written as :wN in the SQL, while the
                                        // parameter is added below under the name wN, without the
                                        // colon.
                                        strclient = strclient + "( " + dr[0]["DbField"].ToString() + " " + MITANIA.FrontEnd.ViewModel.ReportViewModel.GetOperatorText(search.OperatorString) + " :w" + (whereValues.Count - 1) + " ) ";
                                    }
                                    k++;
                                }
                            }

                            if (k > 0)
                                strclient += ")";

                            //Primary & Second sort
                            if (primarysort != null || secondsort != null)
                            {

                                strclientsort += " ORDER BY ";
                                if (primarysort != null)
                                {
                                    DataRow[] drprimarysort = dtlivelinkfld.Select("CardField='" + primarysort.DesignId.ToString() + "'");
                                    strclientsort += drprimarysort[0]["DbField"].ToString() + " " + primarysort.Operator;
                                    if (secondsort != null)
                                        strclientsort += ", ";
                                }
                                if (secondsort != null)
                                {
                                    DataRow[] drsecondsort = dtlivelinkfld.Select("CardField='" + secondsort.DesignId.ToString() + "'");
                                    strclientsort += drsecondsort[0]["DbField"].ToString() + " " + secondsort.Operator;
                                }
                                if (strclientsort.EndsWith(","))
                                    strclientsort = strclientsort.Remove(strclientsort.LastIndexOf(','));
                            }
                        }
                        dtclientfld = ConnectionHelper.ExecuteDataTable("select  DbField from Card_LiveLink_Detail where LiveLinkId = " + LiveLinkRow["LiveLinkId"].ToString() + " AND CardField='U'");
                        using (dataAdapter = new OracleDataAdapter("select " + dtclientfld.Rows[0][0].ToString() + " from " + LiveLinkRow["TableName"].ToString(), olecon))
                        {
                            if (strclientsort.EndsWith(","))
                                strclientsort = strclientsort.Remove(strclientsort.LastIndexOf(','));
                            if (strclientsort.StartsWith(","))
                                strclientsort = strclientsort.Substring(1);

                            StringBuilder strQry1 = new StringBuilder();
                            // TO_CHAR gives the key column as text, for the same string-based
                            // comparison as the SQL Server branch.
                            strQry1.Append("Select TO_CHAR(" + dtclientfld.Rows[0][0].ToString() + ") AS UFLDEXCELREFNEW_U from ");
                            strQry1.Append(LiveLinkRow["TableName"].ToString() + " " + strclient);
                            if (strclientsort != "")
                                strQry1.Append(" " + strclientsort);


                            // Parameters are bound by name, in the same numbering as the
                            // placeholders built above.
                            using (OracleCommand command = new OracleCommand(strQry1.ToString(), olecon))
                            {
                                for (int i = 0; i < whereValues.Count; i++)
                                    command.Parameters.AddWithValue("w" + i, whereValues[i]);
                                OracleDataAdapter dataAdapter1;
                                using (dataAdapter1 = new OracleDataAdapter(command))
                                {
                                    command.CommandTimeout = 500;
                                    try
                                    {
                                        // The previous result is replaced before filling, as in
                                        // the SQL Server branch.
                                        MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();
                                        dataAdapter1.Fill(DEntry.dtlivelnk);
                                    }
                                    catch (Exception ex)
                                    {
                                        // An out-of-memory error is retried once; any other error, or a second failure,
                                        // goes to the outer catch.
                                        if (!ex.Message.ToLower().Contains("memory"))
                                            throw;
                                        MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();
                                        Thread.Sleep(200);
                                        dataAdapter1.Fill(DEntry.dtlivelnk);
                                    }

                                    if (olecon.State == System.Data.ConnectionState.Open)
                                        olecon.Close();
                                }
                            }
                        }

                    }
                    else
                    {
                        MessageBox.Show("Could Not Connect To Sql Server");

                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not Connect to Sql Server" + Environment.NewLine + ex.Message);
                }
                finally
                {
                    olecon.Close();
                }
            }
            else if (LiveLinkRow["LinkedTo"].ToString() == "Access")
            {
                // Access is reached through OLE DB, where "?" placeholders are bound by position
                // and not by name. The order of whereValues must therefore match the order in
                // which the "?" marks appear in the text.
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
                OleDbConnection olecon = new OleDbConnection();

                olecon.ConnectionString = LiveLinkRow["ConnectionString"].ToString();
                try
                {
                    olecon.Open();
                    if (olecon.State == System.Data.ConnectionState.Open)
                    {

                        string strclientfield1 = "";
                        List<object> whereValues = new List<object>();

                        if (strclientfield1.EndsWith(","))
                            strclientfield1 = strclientfield1.Remove(strclientfield1.LastIndexOf(','));
                        string strclient = " WHERE 1=1 ";

                        string strclientsort = "";
                        if (DataEntryViewModel.searchCriteria != "" && DataEntryViewModel.lstSearch.Count > 0)
                        {

                            int k = 0;
                            searchcriteria primarysort = null; searchcriteria secondsort = null;
                            foreach (searchcriteria search in DataEntryViewModel.lstSearch)
                            {
                                if (search.DbFld == "Primary Sort")
                                    primarysort = search;
                                else if (search.DbFld == "Second Sort")
                                {
                                    secondsort = search;
                                }
                                else
                                {


                                    if (k == 0)
                                        strclient += " AND (  ";

                                    DataRow[] dr = dtlivelinkfld.Select("CardField='" + search.DesignId.ToString() + "'");

                                    if (k > 0)
                                        strclient = strclient + " " + search.Operator + " ";
                                    if (dr.Length > 0)
                                    {
                                        whereValues.Add(MITANIA.FrontEnd.ViewModel.ReportViewModel.FormatString(search.Search, search.ConditionString));
                                        // Each mapped entry adds one positional "?", matching the
                                        // value just added to whereValues.
                                        strclient = strclient + "( " + dr[0]["DbField"].ToString() + " " + MITANIA.FrontEnd.ViewModel.ReportViewModel.GetOperatorText(search.OperatorString) + " ? ) ";
                                    }
                                    k++;
                                }
                            }
                            if (k > 0)
                                strclient += ")";
                            //Primary & Second sort
                            if (primarysort != null || secondsort != null)
                            {

                                strclientsort += " ORDER BY ";
                                if (primarysort != null)
                                {
                                    DataRow[] drprimarysort = dtlivelinkfld.Select("CardField='" + primarysort.DesignId.ToString() + "'");
                                    strclientsort += drprimarysort[0]["DbField"].ToString() + " " + primarysort.Operator;
                                    // The comma separating the primary and second sort columns is
                                    // written here without a following space.
                                    if (secondsort != null)
                                        strclientsort += ",";
                                }
                                if (secondsort != null)
                                {
                                    DataRow[] drsecondsort = dtlivelinkfld.Select("CardField='" + secondsort.DesignId.ToString() + "'");
                                    strclientsort += drsecondsort[0]["DbField"].ToString() + " " + secondsort.Operator;
                                }
                                if (strclientsort.EndsWith(","))
                                    strclientsort = strclientsort.Remove(strclientsort.LastIndexOf(','));
                            }
                        }
                        if (olecon.State != ConnectionState.Open)
                            olecon.Open();
                        // Reads the key column's name; Rows[0] assumes a 'U' mapping row exists
                        // for this link.
                        string strQuanlified = ConnectionHelper.ExecuteDataTable("select  DbField from Card_LiveLink_Detail where LiveLinkId = " + LiveLinkRow["LiveLinkId"].ToString() + " AND CardField='U'").Rows[0][0].ToString();
                        using (dataAdapter = new OleDbDataAdapter("select " + strclientfield1 + " from " + LiveLinkRow["TableName"].ToString(), olecon))
                        {

                            StringBuilder strQry1 = new StringBuilder();
                            // A probe query with the same filter but no conversion and no sort is
                            // run first. It is used to find the runtime type of the key column's
                            // values.
                            strQry1.Append("Select " + strQuanlified + " from " + LiveLinkRow["TableName"].ToString() + " " + strclient);
                            OleDbDataAdapter adp = new OleDbDataAdapter(strQry1.ToString(), olecon);
                            // The probe adapter has its own command, so the filter values must be
                            // bound to it separately, in the same positional order.
                            for (int i = 0; i < whereValues.Count; i++)
                                adp.SelectCommand.Parameters.AddWithValue("?", whereValues[i]);
                            DataTable dtEdit = new DataTable();
                            adp.Fill(dtEdit);
                            if (dtEdit.Rows.Count > 0)
                            {
                                // A key that is already a string is selected as is. Any other
                                // type, including DBNull when the first value is empty, is wrapped
                                // in CStr. In every case the result column is text named
                                // UFLDEXCELREFNEW_U.
                                if (dtEdit.Rows[0][0].GetType().ToString().Equals("System.String"))
                                {
                                    StringBuilder strQry1t = new StringBuilder();
                                    strQry1t.Append("Select " + strQuanlified + " AS UFLDEXCELREFNEW_U from " + LiveLinkRow["TableName"].ToString() + " " + strclient);
                                    if (strclientsort != "")
                                        strQry1t.Append(" " + strclientsort);

                                    using (OleDbCommand command = new OleDbCommand(strQry1t.ToString(), olecon))
                                    {
                                        for (int i = 0; i < whereValues.Count; i++)
                                            command.Parameters.AddWithValue("?", whereValues[i]);
                                        OleDbDataAdapter dataAdapter1;
                                        using (dataAdapter1 = new OleDbDataAdapter(command))
                                        {
                                            // Fill uses the same 500-second timeout and the same
                                            // single out-of-memory retry as the other branches.
                                            command.CommandTimeout = 500;
                                            try
                                            {
                                                MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();
                                                dataAdapter1.Fill(DEntry.dtlivelnk);
                                            }
                                            catch (Exception ex)
                                            {
                                                // An out-of-memory error is retried once; any other error, or a second failure,
                                                // goes to the outer catch.
                                                if (!ex.Message.ToLower().Contains("memory"))
                                                    throw;
                                                Thread.Sleep(200);
                                                MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();
                                                dataAdapter1.Fill(DEntry.dtlivelnk);
                                            }

                                            if (olecon.State == System.Data.ConnectionState.Open)
                                                olecon.Close();
                                        }
                                    }
                                }
                                else
                                {

                                    StringBuilder strQry1t = new StringBuilder();
                                    // CStr converts a numeric or date key to text so that the
                                    // later Field<string> reads succeed.
                                    strQry1t.Append("Select CStr(" + strQuanlified + ") AS UFLDEXCELREFNEW_U from " + LiveLinkRow["TableName"].ToString() + " " + strclient);
                                    if (strclientsort != "")
                                        strQry1t.Append(" " + strclientsort);
                                    using (OleDbCommand command = new OleDbCommand(strQry1t.ToString(), olecon))
                                    {
                                        for (int i = 0; i < whereValues.Count; i++)
                                            command.Parameters.AddWithValue("?", whereValues[i]);
                                        OleDbDataAdapter dataAdapter1;
                                        using (dataAdapter1 = new OleDbDataAdapter(command))
                                        {

                                            command.CommandTimeout = 500;
                                            try
                                            {
                                                MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();
                                                dataAdapter1.Fill(DEntry.dtlivelnk);
                                            }
                                            catch (Exception ex)
                                            {
                                                // An out-of-memory error is retried once; any other error, or a second failure,
                                                // goes to the outer catch.
                                                if (!ex.Message.ToLower().Contains("memory"))
                                                    throw;
                                                Thread.Sleep(200);
                                                MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();
                                                dataAdapter1.Fill(DEntry.dtlivelnk);
                                            }

                                            if (olecon.State == System.Data.ConnectionState.Open)
                                                olecon.Close();
                                        }
                                    }
                                }
                            }
                            else
                                MITANIA.FrontEnd.Model.DEntry.dtlivelnk = new DataTable();

                        }
                    }
                    else
                    {
                        MessageBox.Show("Could Not Connect To Access");

                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not Connect to Access" + Environment.NewLine + ex.Message);
                }
                finally
                {
                    olecon.Close();
                }
            }
            else if (LiveLinkRow["LinkedTo"].ToString() == "Excel")
            {
                // For Excel links no external query runs. The work is done only when
                // DEntry.dsExcel is not null; otherwise nothing is changed here.
                if (MITANIA.FrontEnd.Model.DEntry.dsExcel != null)
                {
                    try
                    {
                        // Loads the values already recorded as printed for this link, using the
                        // first column of the link row as the id. Each printed value is tagged '1'
                        // in UFLDEXCELREFNEW_U_Printed.
                        using (DataTable dtExcelPrinted = ConnectionHelper.ExecuteDataTable("SELECT FieldValue AS UFLDEXCELREFNEW_U, '1' AS UFLDEXCELREFNEW_U_Printed FROM LiveLink_Print_Details WHERE LiveLinkId=" + LiveLinkRow[0].ToString()))
                        {
                            var existingexceldt = MITANIA.FrontEnd.Model.DEntry.dsExcel.AsEnumerable().Select(c => c.Field<string>("UFLDEXCELREFNEW_U"));
                            var existingdt = dtExcelPrinted.AsEnumerable().Select(c => c.Field<string>("UFLDEXCELREFNEW_U"));
                            // Finds printed values that do not appear in the sheet data. Except
                            // yields each such value once, and the Select below then removes every
                            // row carrying it.
                            var notexisting = existingdt.Except(existingexceldt).ToList();
                            foreach (var v in notexisting)
                            {
                                // Single quotes are doubled for the filter literal; for example,
                                // O'Brien becomes 'O''Brien'.
                                DataRow[] drprint = dtExcelPrinted.Select("UFLDEXCELREFNEW_U='" + v.Replace("'", "''") + "'");

                                foreach (DataRow dr in drprint)
                                {
                                    // Removing these rows keeps Merge from adding new rows for
                                    // values that are absent from the sheet.
                                    dtExcelPrinted.Rows.Remove(dr);
                                }
                            }
                            // A primary key on the key column makes Merge match rows by value and
                            // update them, instead of appending rows. If the column holds
                            // duplicate or null values, this line throws. The empty outer catch
                            // then leaves dsExcel without the printed column.
                            MITANIA.FrontEnd.Model.DEntry.dsExcel.PrimaryKey = new DataColumn[] { MITANIA.FrontEnd.Model.DEntry.dsExcel.Columns["UFLDEXCELREFNEW_U"] };
                            try
                            {
                                // The old printed column is dropped so that only the current
                                // printed values end up marked. Merge then adds the column again
                                // from dtExcelPrinted, and rows that were never printed get null
                                // in it.
                                if (MITANIA.FrontEnd.Model.DEntry.dsExcel.Columns.Contains("UFLDEXCELREFNEW_U_Printed"))
                                    MITANIA.FrontEnd.Model.DEntry.dsExcel.Columns.Remove("UFLDEXCELREFNEW_U_Printed");
                            }
                            catch { }
                            // Each row in dsExcel whose key matches a printed value gets
                            // UFLDEXCELREFNEW_U_Printed set to '1'.
                            MITANIA.FrontEnd.Model.DEntry.dsExcel.Merge(dtExcelPrinted);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            try
            {
                // Runs only for database links that returned rows, and marks them the same way
                // with an integer Printed column.
                if (MITANIA.FrontEnd.Model.DEntry.dtlivelnk != null && MITANIA.FrontEnd.Model.DEntry.dtlivelnk.Rows.Count > 0 && LiveLinkRow["LinkedTo"].ToString() != "Excel")
                {
                    ConnectionHelper.sqlCon();
                    using (DataTable dtExcelPrinted = ConnectionHelper.ExecuteDataTable("SELECT FieldValue AS UFLDEXCELREFNEW_U, 1 AS Printed FROM LiveLink_Print_Details WHERE LiveLinkId=" + LiveLinkRow[0].ToString()))
                    {

                        // Field<string> requires the key column to be text, which the conversions
                        // in each database branch's query ensure.
                        var existingexceldt = MITANIA.FrontEnd.Model.DEntry.dtlivelnk.AsEnumerable().Select(c => c.Field<string>("UFLDEXCELREFNEW_U"));
                        var existingdt = dtExcelPrinted.AsEnumerable().Select(c => c.Field<string>("UFLDEXCELREFNEW_U"));
                        var notexisting = existingdt.Except(existingexceldt).ToList();
                        foreach (var v in notexisting)
                        {
                            DataRow[] drprint = dtExcelPrinted.Select("UFLDEXCELREFNEW_U='" + v.Replace("'", "''") + "'");

                            foreach (DataRow dr in drprint)
                            {
                                dtExcelPrinted.Rows.Remove(dr);
                            }
                        }
                        // The key is the first column, which is UFLDEXCELREFNEW_U from the queries
                        // above. Duplicate key values make this line throw. The empty catch then
                        // leaves dtlivelnk without any Printed column.
                        MITANIA.FrontEnd.Model.DEntry.dtlivelnk.PrimaryKey = new DataColumn[] { MITANIA.FrontEnd.Model.DEntry.dtlivelnk.Columns[0] };
                        // Matched rows receive Printed = 1, and all other rows get null in the
                        // added column.
                        MITANIA.FrontEnd.Model.DEntry.dtlivelnk.Merge(dtExcelPrinted);
                    }
                }
            }
            catch (Exception)
            { }
            #endregion
        }
        /// <summary>
        /// Stores the grid passed in, then opens QuickSearch as a modal view. The card id and live
        /// link row are captured when the dialog opens, so the callback uses those values even if
        /// the statics change meanwhile. searchCriteria, by contrast, is read only when the
        /// callback runs.
        /// </summary>
        public void showqicksearch(object param)
        {
            dataentrygrid = param;
            MITANIA.Card.FrontEnd.QuickSearch ad = new MITANIA.Card.FrontEnd.QuickSearch();
            long cid = DataEntryViewModel.dataentrycardId;
            DataRow livelinks = DataEntryViewModel.LiveLinkRow;
            GlobalServices.ModalService.NavigateTo(ad, new BackNavigationEventHandler(delegate (bool returnValue)
            {
                // A false return value means the dialog was not confirmed, and nothing is loaded
                // or changed.
                if (!returnValue)
                    return;
                DataRow dt = DataEntryModel.LoadCardRecords(cid, DataEntryViewModel.searchCriteria, livelinks, string.Empty, 1);

                // A null record means no match. The "No records" status is written only when a
                // txtRecordStatus element is found in param's logical tree.
                if (dt == null)
                {
                    if ((Label)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "txtRecordStatus") == null)
                        return;
                    ((ContentControl)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "txtRecordStatus")).Content = "No records";
                }
                else
                {
                    this.CardId = DataEntryViewModel.dataentrycardId;
                    // RecordCount advances by one and wraps to 0 when it reaches totalrecords.
                    // Example with totalrecords 3: a value of 1 becomes 2, and a value of 2
                    // becomes 3 and then resets to 0. A negative RecordCount is left unchanged by
                    // both checks.
                    if (DataEntryViewModel.RecordCount >= 0 && DataEntryViewModel.RecordCount < DEntry.totalrecords)
                        DataEntryViewModel.RecordCount++;
                    if (DataEntryViewModel.RecordCount >= DEntry.totalrecords)
                        DataEntryViewModel.RecordCount = 0;

                    // Fills every control on the stored grid from the loaded record row.
                    LoadControls(dt, dataentrygrid, "all");
                }
            }));
        }
    }
}
