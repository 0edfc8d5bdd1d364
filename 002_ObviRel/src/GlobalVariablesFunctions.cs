/*
 * Shared static helpers for a Windows Forms client backed by SQL Server, plus session-wide
 * settings kept in public static fields. One SqlConnection, GblConn, is built from a connection
 * string read out of the application's config file when the class is first used. That connection
 * is reused by every query, grid, combo and logging helper. The query helpers open it on demand
 * and report failures as return values. Beside the database code sit XML config read and write,
 * text-file logging, an edition limit check, grid and Excel export helpers, and a reversible
 * numeric encoding for passwords.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;

namespace ObviRel
{
    static public class GlobalVariablesFunctions
    {

        /// <summary>
        /// Plain flag holder; no method here reads it.
        /// </summary>
        static public short IsDebug = 0;
        /// <summary>
        /// Edition and product strings, empty until set at runtime;
        /// ReturnRestrictedOrNotWithVersion compares them against upper-case literals, so they must
        /// be stored upper case to match.
        /// </summary>
        static public string GblVersion = "";
        static public string GblProduct = "";
        /// <summary>
        /// Static initializers run in textual order, so this config read happens before GblConn
        /// below is built from its result. With an empty attribute the helper returns the node's
        /// inner text, or "Error" if the read failed.
        /// </summary>
        static public object GblConnectionString = ReturnValueFromXMLNode("ObviRel.dll.config", "/configuration/applicationSettings/ObviRel.My.MySettings/setting/value", "");
        /// <summary>
        /// The single connection shared by all helpers; TestSQLConnectivity and ChangeConnection
        /// can replace it.
        /// </summary>
        static public SqlConnection GblConn = new SqlConnection(Conversions.ToString(GblConnectionString));
        static public string GblEmpID = "";
        /// <summary>
        /// Employee ceilings per product and edition, used only by the EMPLOYEE branch of
        /// ReturnRestrictedOrNotWithVersion; a count equal to the ceiling still passes.
        /// </summary>
        static public short GblExeclTime_Classic_EmployeeMax = 10;
        static public short GblExeclTime_Elite_EmployeeMax = 200;
        static public short GblTalravio_Classic_EmployeeMax = 100;
        static public short GblTalravio_Elite_EmployeeMax = 500;
        static public bool GblConnectedMachines = false;
        /// <summary>
        /// Recorded as UserID in every row written by WriteToLogTable.
        /// </summary>
        static public string GblUser = "admin";
        static public string GblUserLevel = "Normal";
        static public string GblLocation = "Sharjah";
        static public bool GblPrivilegeForPosting = false;
        /// <summary>
        /// Taken once, when the class is first initialized, not when a user actually signs in.
        /// </summary>
        static public DateTime GblLogintime = DateAndTime.Now;

        /// <summary>
        /// Answers "YES" or "NO" for whether the current product and edition still allow more
        /// records of the kind named by TempField. PROFESSIONAL always answers "YES". For EMPLOYEE,
        /// the employee count must not exceed the ceiling for the product and edition pair. For
        /// SHIFT, CLASSIC allows at most one shift and ELITE at most three. Any other TempField,
        /// product or edition ends in "NO". Example: CLASSIC edition with a ceiling of 10 and 11
        /// employees gives 11 &gt; 10, so "NO"; with exactly 10 it gives "YES".
        /// </summary>
        static public string ReturnRestrictedOrNotWithVersion(string TempField)
        {
            // Both counts are queried before the edition check, so the database is hit even when
            // the answer is "YES" regardless.
            Int16 EmployeeCount = Conversions.ToShort(ExecuteScalarFunction("Select count(*) From Employee"));
            Int16 ShiftCount = Conversions.ToShort(ExecuteScalarFunction("Select count(*) From Shift"));

            if (GblVersion == "PROFESSIONAL")
            {
                return "YES";
            }
            switch (TempField)
            {
                case "EMPLOYEE":
                    // & on bools evaluates both sides without short-circuit; the outcome is the
                    // same as with &&.
                    if (GblProduct == "TALRAVIO" & GblVersion == "CLASSIC")
                    {
                        if (EmployeeCount > GblTalravio_Classic_EmployeeMax)
                        {
                            return "NO";
                        }
                        return "YES";
                    }
                    else if (GblProduct == "TALRAVIO" & GblVersion == "ELITE")
                    {
                        if (EmployeeCount > GblTalravio_Elite_EmployeeMax)
                        {
                            return "NO";
                        }
                        return "YES";
                    }
                    if (GblProduct == "EXCELTIME" & GblVersion == "CLASSIC")
                    {
                        if (EmployeeCount > GblExeclTime_Classic_EmployeeMax)
                        {
                            return "NO";
                        }
                        return "YES";
                    }
                    else if (GblProduct == "EXCELTIME" & GblVersion == "ELITE")
                    {
                        if (EmployeeCount > GblExeclTime_Elite_EmployeeMax)
                        {
                            return "NO";
                        }
                        return "YES";
                    }
                    // No product/edition pair matched, so control leaves the switch and reaches
                    // the final "NO".
                    break;
                case "SHIFT":
                    if (GblProduct == "TALRAVIO" & GblVersion == "CLASSIC")
                    {
                        if (ShiftCount > 1)
                        {
                            return "NO";
                        }
                        else
                        {
                            return "YES";
                        }
                    }
                    else if (GblProduct == "TALRAVIO" & GblVersion == "ELITE")
                    {
                        if (ShiftCount > 3)
                        {
                            return "NO";
                        }
                        return "YES";
                    }
                    if (GblProduct == "EXCELTIME" & GblVersion == "CLASSIC")
                    {
                        if (ShiftCount > 1)
                        {
                            return "NO";
                        }
                        return "YES";

                    }
                    else if (GblProduct == "EXCELTIME" & GblVersion == "ELITE")
                    {
                        if (ShiftCount > 3)
                        {
                            return "NO";
                        }
                        return "YES";
                    }
                    break;
            }
            // Reached for unknown fields and for unmatched product or edition values.
            return "NO";
        }

        /// <summary>
        /// Prepares a value for embedding between single quotes in SQL text by doubling each quote,
        /// e.g. it's becomes it''s. A null becomes an empty string, so callers never concatenate a
        /// null.
        /// </summary>
        static private string SqlText(string Value)
        {
            return (Value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Adds one row to the Log table, stamped with the server clock via getdate() and the
        /// current GblUser. Passing the caller's transaction makes the log row commit or roll back
        /// together with that work. Errors from the insert are not caught here and reach the
        /// caller.
        /// </summary>
        static public void WriteToLogTable(string ActionName, string Desription, SqlTransaction tr = null)
        {
            ExecuteNonQueryFunction("Insert into Log( ActionName, Description, LDate, UserID) Values('" + SqlText(ActionName) + "','" + SqlText(Desription) + "'," + "getdate(),'" + SqlText(GblUser) + "')", tr);
        }

        /// <summary>
        /// Probes a connection string by opening and then closing a fresh connection. Returns
        /// "TRUE" on success, otherwise a text made of the connection string and the exception
        /// message, so callers must compare against "TRUE" rather than test for emptiness. When
        /// boolChangeConnection is set, the probed connection, now closed, becomes GblConn; the
        /// other helpers open it again on first use.
        /// </summary>
        static public string TestSQLConnectivity(string ConnStr, bool boolChangeConnection = false)
        {
            string functionReturnValue = null;
            try
            {
                SqlConnection ConnTest = new SqlConnection(ConnStr);
                if (ConnTest.State != System.Data.ConnectionState.Open)
                {
                    ConnTest.Open();
                    ConnTest.Close();
                    if (boolChangeConnection)
                    {
                        GblConn = ConnTest;
                    }
                    functionReturnValue = "TRUE";
                    return functionReturnValue;
                }
                else
                {
                    functionReturnValue = "Connection can not be opened.";
                    return functionReturnValue;
                }
            }
            catch (Exception ex)
            {
                // VB runtime error bookkeeping (Err object) kept around every catch in this class;
                // it has no effect on the returned value.
                ProjectData.SetProjectError(ex);
                functionReturnValue = ConnStr + " - " + ex.Message;
                ProjectData.ClearProjectError();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Toggles the Enabled state of the direct children of Pnl when no form is given, so Pnl
        /// must be non-null in that case. Types are matched by substring of the full type name,
        /// upper cased, so any control whose type name contains LABEL or CHECKBOX is treated as
        /// such.
        /// </summary>
        static public void EnableDisableControls(bool Enable, Form frm = null, Panel Pnl = null, bool EnbleCheckBox = true)
        {
            if ((frm != null))
            {
                foreach (Control c in frm.Controls)
                {
                }
            }
            else
            {
                foreach (Control c in Pnl.Controls)
                {
                    // Everything that is neither a label nor a checkbox is toggled; labels are
                    // never touched.
                    if ((!(c.GetType().ToString().ToUpper().Contains("LABEL") | c.GetType().ToString().ToUpper().Contains("CHECKBOX"))))
                    {
                        c.Enabled = Enable;
                    }
                    // Checkboxes follow Enable only when EnbleCheckBox is true, otherwise they
                    // keep their current state.
                    if ((c.GetType().ToString().ToUpper().Contains("CHECKBOX") & EnbleCheckBox))
                    {
                        c.Enabled = Enable;
                    }
                }
            }
        }

        /// <summary>
        /// Appends one timestamped line to a per-day text file in a LogFiles folder under the
        /// application directory, creating the folder if needed. The file name carries the current
        /// date, so a new file starts each day. Any I/O failure is swallowed and only written to
        /// the debug output, so logging never interrupts the caller.
        /// </summary>
        static public void WriteToLogFile(string Info)
        {
            try
            {
                System.IO.Directory.CreateDirectory(ObviRel.My.MyProject.Application.Info.DirectoryPath + "\\LogFiles");
                System.IO.StreamWriter LogfFile = new System.IO.StreamWriter(ObviRel.My.MyProject.Application.Info.DirectoryPath + "\\LogFiles\\Template Management " + Strings.Format(DateAndTime.Now.Date, "dd-MMM-yyyy") + ".txt", true);
                LogfFile.WriteLine(Info + " - " + Strings.Format(DateAndTime.Now, "dd-MMM-yyy hh:mm:ss"));
                LogfFile.Close();
            }

            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                System.Diagnostics.Debug.WriteLine("Error while writing to text file Error:" + ex.Message);
                ProjectData.ClearProjectError();
            }
        }
        /// <summary>
        /// Rebuilds GblConn from the current value of GblConnectionString without rereading the
        /// config file. A caller that saved a new string with SaveXMLNode must also assign
        /// GblConnectionString before calling this.
        /// </summary>
        static public void ChangeConnection()
        {
            try
            {
                SqlConnection LocalConn = new SqlConnection(Conversions.ToString(GblConnectionString));
                GblConn = LocalConn;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                WriteToLogFile("Error while writing to text file Error:" + ex.Message);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Loads FileName from the application base directory and selects the first node matching
        /// the XPath Path. With an Attribute name it returns that attribute's value, otherwise the
        /// node's inner text. Any failure, such as a missing file, no matching node or a missing
        /// attribute, shows a message box and returns the literal "Error". Callers therefore cannot
        /// tell that result apart from a stored value of "Error".
        /// </summary>
        static public string ReturnValueFromXMLNode(string FileName, string Path, string Attribute = "")
        {
            string functionReturnValue = null;
            try
            {
                
                XmlDocument xmlDoc = new XmlDocument();
                // Without a resolver, DTDs and external entities referenced by the file are not
                // fetched during Load.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + "\\" + FileName);
                XmlNode xmlName = xmlDoc.DocumentElement.SelectSingleNode(Path);
                if (!string.IsNullOrEmpty(Attribute))
                {
                    functionReturnValue = xmlName.Attributes[Attribute].Value;
                    return functionReturnValue;
                }
                else
                {
                    functionReturnValue = xmlName.InnerText;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Interaction.MsgBox("Error Parsing XML File:" + FileName + " Path:" + Path + " Attribute:" + Attribute);
                functionReturnValue = "Error";
                ProjectData.ClearProjectError();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Overwrites the inner text of the first node matching Path and saves the file back in
        /// place. Returns "TRUE" on success, or the exception message after showing it in a message
        /// box. A Path that matches nothing fails on the assignment and leaves the file unchanged.
        /// </summary>
        public static string SaveXMLNode(string FileName, string Path, string Value)
        {
            string functionReturnValue = null;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + "\\" + FileName);
                XmlNode xmlName = xmlDoc.DocumentElement.SelectSingleNode(Path);
                xmlName.InnerText = Value;
                xmlDoc.Save(AppDomain.CurrentDomain.BaseDirectory + "\\" + FileName);
                functionReturnValue = "TRUE";
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Interaction.MsgBox(ex.Message + " Error Parsing XML File:" + FileName + " Path:" + Path + " Value:" + Value);
                functionReturnValue = ex.Message;
                ProjectData.ClearProjectError();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Opens GblConn if it is not already open and returns "Success", or the exception message.
        /// The query helpers ignore this string and check GblConn.State afterwards instead.
        /// </summary>
        static public string OpenDatabase()
        {
            string functionReturnValue = null;
            try
            {
                if ((GblConn.State != System.Data.ConnectionState.Open))
                {
                    GblConn.Open();
                }
                functionReturnValue = "Success";
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                functionReturnValue = ex.Message;
                ProjectData.ClearProjectError();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Returns "Closed", or the exception message; closing an already closed SqlConnection does
        /// not throw.
        /// </summary>
        static public string CloseDatabase()
        {
            string functionReturnValue = null;
            try
            {
                GblConn.Close();
                functionReturnValue = "Closed";
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                functionReturnValue = ex.Message;
                ProjectData.ClearProjectError();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Counts rows of TableName filtered by an optional FieldName = Value match and an optional
        /// raw Condition joined with "and". Returns true when the count is not zero. Example:
        /// ("Shift", "Code", "A", "Active=1") runs "Select count(*) as Count From Shift Where
        /// Code='A' and Active=1". An empty Value and Condition count the whole table. Any error,
        /// including a connection that will not open, yields false.
        /// </summary>
        static public bool CheckFieldValueExist(string TableName, string FieldName, string Value = "", string Condition = "")
        {
            bool functionReturnValue = false;
            string WhereCondition;
            string ReturnValue;
            string QueryString;
            try
            {
                if ((GblConn.State != System.Data.ConnectionState.Open))
                {
                    OpenDatabase();
                }

                if ((GblConn.State == System.Data.ConnectionState.Open))
                {
                    // Only Value is quote-escaped; TableName, FieldName and Condition go into the
                    // SQL text as given.
                    WhereCondition = Conversions.ToString(Interaction.IIf(string.IsNullOrEmpty(Value), "", " Where " + FieldName + "='" + SqlText(Value) + "'"));
                    if (!string.IsNullOrEmpty(Condition))
                    {
                        if (WhereCondition == "")
                        {
                            WhereCondition = " Where " + Condition;
                        }
                        else
                        {
                            WhereCondition = WhereCondition + " and " + Condition;
                        }
                    }
                    QueryString = "Select count(*) as Count From " + TableName + WhereCondition;
                    SqlCommand Command = new SqlCommand(QueryString, GblConn);
                    ReturnValue = Conversions.ToString(Command.ExecuteScalar());
                    if (ReturnValue.Trim() != "0")
                    {
                        functionReturnValue = true;
                        return functionReturnValue;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                functionReturnValue = false;
                ProjectData.ClearProjectError();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Runs a statement on GblConn, opening it first if needed, and returns true when the
        /// reported row count is nonzero. Statements that report -1, such as DDL, also count as
        /// true; an update matching no rows gives false. Exceptions are not caught, so callers see
        /// SQL errors directly. A supplied transaction must belong to GblConn.
        /// </summary>
        static public bool ExecuteNonQueryFunction(string QueryString, SqlTransaction SQLTrans = null)
        {
            if ((GblConn.State != System.Data.ConnectionState.Open))
            {
                OpenDatabase();
            }

            if ((GblConn.State == System.Data.ConnectionState.Open))
            {
                SqlCommand Command = new SqlCommand(QueryString, GblConn, SQLTrans);
                int ReturnValue = Command.ExecuteNonQuery();

                if (ReturnValue != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first column of the first row, opening GblConn if needed. The result reports
        /// problems through sentinel values instead of exceptions: DBNull becomes the string
        /// "Null", an unopened connection gives boolean false, and any exception gives the string
        /// "Error". An empty result set returns null, because ExecuteScalar yields null and
        /// IsDBNull(null) is false.
        /// </summary>
        static public object ExecuteScalarFunction(string QueryString, SqlTransaction SQLTrans = null)
        {
            object functionReturnValue = null;
            try
            {
                if ((GblConn.State != System.Data.ConnectionState.Open))
                {
                    OpenDatabase();
                }

                if ((GblConn.State == System.Data.ConnectionState.Open))
                {
                    SqlCommand Command = new SqlCommand(QueryString, GblConn, SQLTrans);
                    object tempValue = Command.ExecuteScalar();
                    if ((Information.IsDBNull(tempValue)))
                    {
                        functionReturnValue = "Null";
                    }
                    else
                    {
                        functionReturnValue = tempValue;
                    }
                }
                else
                {
                    functionReturnValue = false;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                functionReturnValue = "Error";
                ProjectData.ClearProjectError();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Replaces the combo's items with the first column of each row returned by SQLStr,
        /// preceded by AddItem when given. The entry whose text matches defaultItem, ignoring case,
        /// is selected; if several match, the last one wins. Example: AddItem "All" with rows X and
        /// Y and default "y" gives items All, X, Y and selects index 2.
        /// </summary>
        static public void FillCombo(ComboBox cmb, string SQLStr, string defaultItem = "", string AddItem = "")
        {
            var Adapter = new SqlDataAdapter(SQLStr, GblConn);
            bool found = false;
            var DT = new System.Data.DataTable();
            short index = 0;
            // Fill opens GblConn itself when it is closed and restores that state afterwards, so
            // no OpenDatabase call is needed here.
            Adapter.Fill(DT);
            cmb.Items.Clear();
            if (!string.IsNullOrEmpty(AddItem))
            {
                cmb.Items.Add(AddItem);
            }
            short i;
            var LastRow = DT.Rows.Count - 1;
            for (i = 0; i <= LastRow; i++)
            {
                cmb.Items.Add(DT.Rows[i][0]);
                if (DT.Rows[i][0].ToString().ToUpper() == defaultItem.ToUpper())
                {
                    found = true;
                    // The index is taken from the item count, so the AddItem entry at the top is
                    // already accounted for.
                    index = (short)(cmb.Items.Count - 1);
                }
            }
            if ((found)){
                cmb.SelectedIndex = index;
        }}

        /// <summary>
        /// Pads or cuts Item to exactly Length characters using a fixed run of spaces. Left = true
        /// puts the padding in front, right-aligning the text. Example: ("ab", 5, true) gives "
        /// ab", ("ab", 5, false) gives "ab   ", and ("abcdef", 3, either) gives "abc". Length may
        /// not exceed the length of the space run, or Substring throws.
        /// </summary>
        static public string FormatString(string Item, short Length, bool Left)
        {
            string FullString = "                                                                    ";
            if (Item.Length > Length)
            {
                Item = Item.Substring(0, Length);
            }
            else if (Left)
            {
                Item = FullString.Substring(0, Length - Item.Length) + Item;
            }
            else
            {
                Item = Item + FullString.Substring(0, Length - Item.Length);
            }
            return Item;
        }

        /// <summary>
        /// Binds the grid directly to a new DataTable filled from SQLStr and returns that table.
        /// Edits in the grid therefore land in the returned table. AutoSizeColumn and
        /// InvisibleColumn, when given, must name columns of the result.
        /// </summary>
        static public System.Data.DataTable FillDataGridView(DataGridView DGV, string SQLStr, string AutoSizeColumn = "", string InvisibleColumn = "")
        {
            SqlDataAdapter Adapter = new SqlDataAdapter(SQLStr, GblConn);

            System.Data.DataTable dataset = new System.Data.DataTable();
            Adapter.Fill(dataset);
            DGV.DataSource = dataset;

            if ((!string.IsNullOrEmpty(AutoSizeColumn)))
            {
                DGV.Columns[AutoSizeColumn].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }

            if ((!string.IsNullOrEmpty(InvisibleColumn)))
            {
                DGV.Columns[InvisibleColumn].Visible = false;
            }
            return dataset;
        }

        /// <summary>
        /// Returns the query result as a DataTable. With a transaction, the command is built
        /// explicitly so the transaction can be attached; SqlClient refuses commands on a
        /// connection with a pending transaction unless they carry it. The DataSet table is named
        /// "dt", and the first table is returned.
        /// </summary>
        static public System.Data.DataTable ReturnDataTable(string SQLStr, SqlTransaction Tr = null)
        {
            SqlDataAdapter ad;
            if (Tr==null)
            { ad = new SqlDataAdapter(SQLStr, GblConn); }
            else
            {
                SqlCommand cmd = new SqlCommand(SQLStr, GblConn, Tr);
                ad = new SqlDataAdapter(cmd);
            }
            DataSet ds;

            ds = new DataSet();
            ad.Fill(ds, "dt");
            return ds.Tables[0];
        }

        /// <summary>
        /// Clears the grid and appends one row per result row, copying the first ColumnNumber
        /// fields positionally. This suits grids with columns defined in the designer rather than
        /// data binding. ColumnNumber must be 1 to 10 and may not exceed the grid's column count;
        /// any other value leaves the grid empty after the clear.
        /// </summary>
        static public void FillDataGridViewRowbyRow(DataGridView DGV, string SQLStr, short ColumnNumber)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter(SQLStr, GblConn);

            System.Data.DataTable dataset = new System.Data.DataTable();
            Adapter.Fill(dataset);
            
            DGV.Rows.Clear();
            foreach (DataRow DR in dataset.Rows)
            {
                switch (ColumnNumber)
                {
                    case 1:
                        {
                            DGV.Rows.Add(DR[0]);
                            break;
                        }
                    case 2:
                        {
                            DGV.Rows.Add(DR[0], DR[1]);
                            break;
                        }
                    case 3:
                        {
                            DGV.Rows.Add(DR[0], DR[1], DR[2]);
                            break;
                        }
                    case 4:
                        {
                            DGV.Rows.Add(DR[0], DR[1], DR[2], DR[3]);
                            break;
                        }
                    case 5:
                        {
                            DGV.Rows.Add(DR[0], DR[1], DR[2], DR[3], DR[4]);
                            break;
                        }
                    case 6:
                        {
                            DGV.Rows.Add(DR[0], DR[1], DR[2], DR[3], DR[4], DR[5]);
                            break;
                        }
                    case 7:
                        {
                            DGV.Rows.Add(DR[0], DR[1], DR[2], DR[3], DR[4], DR[5], DR[6]);
                            break;
                        }
                    case 8:
                        {
                            DGV.Rows.Add(DR[0], DR[1], DR[2], DR[3], DR[4], DR[5], DR[6], DR[7]);
                            break;
                        }
                    case 9:
                        {
                            DGV.Rows.Add(DR[0], DR[1], DR[2], DR[3], DR[4], DR[5], DR[6], DR[7], DR[8]);
                            break;
                        }
                    case 10:
                        {
                            DGV.Rows.Add(DR[0], DR[1], DR[2], DR[3], DR[4], DR[5], DR[6], DR[7], DR[8], DR[9]);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Loads every file in the folder TextFilePath into an unbound-in-place DataTable. Each
        /// line becomes one row and each character becomes one cell. Columns are added on demand,
        /// named "0", "1" and so on, so the widest line fixes the column count. Shorter lines leave
        /// their trailing cells empty. Example: lines "AB1" and "C" give three columns, with row
        /// two holding "C" and two empty cells.
        /// </summary>
        static public void FillDataGridViewRowbyRowFromTextFile(DataGridView DGV, string TextFilePath)
        {
            char[] record;
            DataRow DR;
            System.Data.DataTable dt = new System.Data.DataTable();
            DataColumn dc;
            short counter = 0;
            // Binding the grid first means an empty folder still leaves the grid bound to an empty
            // table.
            DGV.DataSource = dt;

            string[] ListOfFiles = System.IO.Directory.GetFiles(TextFilePath);

            if (ListOfFiles.Length > 0)
            {
                short LastFile = Conversions.ToShort(unchecked(ListOfFiles.Length - 1)), i;
                for (i = 0; i <= LastFile; i++)
                {
                    System.IO.StreamReader SR = new System.IO.StreamReader(TextFilePath + "\\" + System.IO.Path.GetFileName(ListOfFiles[i]));
                    while (SR.Peek() != -1)
                    {
                        record = Conversions.ToCharArrayRankOne(SR.ReadLine());
                        DR = dt.NewRow();
                        counter = 0;
                        foreach (char item in record)
                        {
                            if (counter >= dt.Columns.Count)
                            {
                                dc = new DataColumn();
                                dc.ColumnName = counter.ToString();
                                dt.Columns.Add(dc);
                            }
                            // Cells are indexed by the short counter, so a line longer than 32767
                            // characters would overflow it.
                            DR[counter] = System.Convert.ToString(item);
                            counter++;
                        }
                        dt.Rows.Add(DR);
                    }
                }

                // Rebinding after loading makes the grid generate its columns for all the columns
                // added during the loop, which the width loop below then narrows.
                DGV.DataSource = dt;

                foreach (DataGridViewColumn C in DGV.Columns)
                {
                    C.Width = 25;
                }
            }
            else
            {
                Interaction.MsgBox("No Files");
                return;
            }
        }

        /// <summary>
        /// Strips Value down to characters allowed by Mode. POSITIVE keeps digits and dots;
        /// POSITIVE_NEGATIVE also keeps minus signs. With AllowFraction false, all dots are then
        /// removed. Example: "-12.5a" in POSITIVE with AllowFraction false gives "125"; in
        /// POSITIVE_NEGATIVE with AllowFraction true it gives "-12.5". No numeric validity is
        /// checked, so "1.2.3" passes through unchanged when fractions are allowed.
        /// </summary>
        static public string FilterCharacters(string Value, string Mode, string DefaultValue, bool AllowFraction)
        {
            string Tempstring = "";
            switch (Mode)
            {
                case "POSITIVE":
                    {
                        foreach (char C in Value.ToCharArray())
                        {
                            // & binds tighter than |, so this reads as (48 <= code <= 57, an ASCII
                            // digit) or a dot.
                            if ((Strings.Asc(C) >= 48 & Strings.Asc(C) <= 57 | C.ToString() == "."))
                            {
                                Tempstring = Tempstring + C.ToString();
                            }
                        }
                        if ((!AllowFraction))
                        {
                            Tempstring = Tempstring.Replace(".", "");
                        }
                        break;
                    }
                case "POSITIVE_NEGATIVE":
                    {
                        foreach (char C in Value.ToCharArray())
                        {
                            if ((Strings.Asc(C) >= 48 & Strings.Asc(C) <= 57 | C.ToString() == "." | C.ToString() == "-"))
                            {
                                Tempstring = Tempstring + C.ToString();
                            }
                        }
                        if ((!AllowFraction))
                        {
                            Tempstring = Tempstring.Replace(".", "");
                        }
                        break;
                    }
                case "NEGATIVE":
                    {
                        break;
                    }
                case "ANY":
                    {
                        break;
                    }
            }
            return Tempstring;
        }

        /// <summary>
        /// Copies the grid into a new Excel workbook through COM interop. Header texts go in row 1,
        /// in bold, and cell values start at row 2 in the same column order. Values whose text is
        /// TRUE or FALSE, in any case, are written as YES or NO. Everything else is written as
        /// text. Excel stays hidden while filling and is then shown and handed to the user, who
        /// owns saving and closing it.
        /// </summary>
        static public void ExportToExcel(DataGridView DGV)
        {
            int i, j, k;

            var App = new Microsoft.Office.Interop.Excel.Application();
            App.Visible = false;
            Microsoft.Office.Interop.Excel.Workbook WB = App.Workbooks.Add();
            Microsoft.Office.Interop.Excel.Worksheet WS = (Microsoft.Office.Interop.Excel.Worksheet)WB.ActiveSheet;

            for (i = 0; i <= DGV.Columns.Count - 1; i++)
            {
                WS.Cells[1, i + 1].Value = DGV.Columns[i].HeaderText;
                WS.Cells[1, i + 1].font.bold = true;
            }
            WS.Rows[2, Type.Missing].select();

            // Rows.Count includes the grid's blank new row when adding rows is allowed, which
            // exports as an empty line.
            for (j = 0; j <= DGV.Rows.Count - 1; j++)
            {
                for (k = 0; k <= DGV.Columns.Count - 1; k++)
                {
                    if (Convert.ToString(DGV[k, j].Value).ToUpper() == "TRUE")
                    {
                        WS.Cells[j + 2, k + 1].value = "YES";
                    }
                    else if (Convert.ToString(DGV[k, j].Value).ToUpper() == "FALSE")
                    {
                        WS.Cells[j + 2, k + 1].value = "NO";
                    }
                    else
                    {
                        WS.Cells[j + 2, k + 1].value = Convert.ToString(DGV[k, j].Value);
                    }
                }
            }
            App.Visible = true;
            App.UserControl = true;
        }

        /// <summary>
        /// Reverses EncryptPassword by reading StrPass in three-digit groups and subtracting 97
        /// from each. Example: "162163" splits into 162 and 163, giving character codes 65 and 66,
        /// so "AB". This only round-trips when every encoded code is exactly three digits, meaning
        /// character codes from 3 to 902. Math.Round on Length / 3 uses banker's rounding, so a
        /// length that is not a multiple of three can request a group past the end.
        /// </summary>
        static public string DencryptPassword(string StrPass)
        {
            string tempstring;
            int ctrl;
            int counter;
            if (string.IsNullOrEmpty(StrPass))
            {
                return "";
            }
            ctrl = Convert.ToInt32(Math.Round(StrPass.Length / 3d));
            tempstring = "";
            for (counter = 1; counter <= ctrl; counter++)
            {
                tempstring = tempstring + Conversions.ToString(Strings.Chr(Convert.ToInt32(StrPass.Substring((counter - 1) * 3, 3)) - 97));
            }
            return tempstring;
        }

        /// <summary>
        /// Writes each character's code plus 97 as decimal digits, concatenated. Example: "AB" has
        /// codes 65 and 66, which become "162" and "163", so "162163". DencryptPassword expects
        /// exactly three digits per character. Asc uses the system ANSI code page, so non-ASCII
        /// characters may not map back to the same character.
        /// </summary>
        static public string EncryptPassword(string StrPass)
        {
            if (string.IsNullOrEmpty(StrPass))
            {
                return "";
            }
            string tempstring = "";
            foreach (char C in StrPass.ToCharArray())
            {
                tempstring = tempstring + Convert.ToString((Strings.Asc(C) + 97));
            }
            return tempstring;
        }
    }

}
