/*
 * Loads rows from an Excel worksheet into the shared DEntry.dsExcel table on a background thread.
 * It maps spreadsheet columns to card fields using the Card_LiveLink_Detail rows for linkid.
 * onImportFromExcel drives Excel through Office interop, reads the header row to find columns by
 * name, and builds one DataTable row per sheet row. Label and progress updates reach the UI
 * through ChangeLabelValue and ChangePValue, queued on the dispatcher. It finishes by dispatching
 * ModalService.GoBackward with true after the rows are loaded, or false after an exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using static MITANIA.Card.FrontEnd.GlobalServices;
using MITANIA.FrontEnd;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.Model.Admin;
using MITANIA.FrontEnd.ViewModel;
namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for ReadExcel.xaml
    /// </summary>
    public partial class ReadExcel : UserControl
    {
        public delegate void CloseFrm();

        public ReadExcel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// These wrap ChangeLabelValue and ChangePValue so the worker thread can queue them on the
        /// UI dispatcher.
        /// </summary>
        public delegate void delChangelbl();
        public delegate void delChangeVl();

        /// <summary>
        /// Static, so every ReadExcel instance shares one value; onImportFromExcel parses it as a
        /// long.
        /// </summary>
        public static string linkid = "";
        public string DBString = "sql";

        private string _ImportStatusStr = "aaaaa";
        public string ImportStatusStr
        {
            get { return _ImportStatusStr; }
            set { _ImportStatusStr = value; }
        }
        private string _teststr;
        public string teststr
        {
            get { return _teststr; }
            set { _teststr = value; }
        }

        private double _ProgressStts;
        public double ProgressStts
        {
            // The getter clamps values below 1 up to 1 (a stored 0.4 reads as 1), while the setter
            // stores the raw value and pushes it to progressBar1.
            get { return _ProgressStts < 1 ? 1 : _ProgressStts; }
            set
            {
                _ProgressStts = value;
                progressBar1.Value = value;
            }
        }
        private void ImportProgress_Loaded(object sender, RoutedEventArgs e)
        {
            // The Excel and database work runs on a new thread so the UI thread stays free; that
            // thread touches controls only through dispatcher calls.
            new System.Threading.Thread(onImportFromExcel).Start();
        }



        /// <summary>
        /// Kept as a field rather than a local so the catch block can still quit Excel after a
        /// failure.
        /// </summary>
        Microsoft.Office.Interop.Excel.Application oXL = null;
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        private void onImportFromExcel()
        {
            try
            {
                lblvalue = "Reading the Excel File....";
                delChangelbl ch = new delChangelbl(ChangeLabelValue);
                // The lambda reads lblvalue when the queued call runs, not when it is queued, so
                // it shows whatever the field holds at that moment.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                       (Action)(() =>
                                       {
                                           ch();
                                       }));



                //start read excel
                oXL = new Microsoft.Office.Interop.Excel.ApplicationClass();
                Microsoft.Office.Interop.Excel.Workbook wb = oXL.Workbooks.Open(DataEntryViewModel.ExcelFilePath);

                // Excel sheet indexes start at 1, so this defaults to the first sheet; the loop
                // replaces it with the sheet named TableName if one exists.
                Microsoft.Office.Interop.Excel.Worksheet ws = (Microsoft.Office.Interop.Excel.Worksheet)wb.Sheets[1];



                foreach (Microsoft.Office.Interop.Excel.Worksheet wstt in wb.Sheets)
                {
                    if (wstt.Name == DataEntryViewModel.TableName)
                        ws = wstt;
                }

                int RowCount = ws.UsedRange.Cells.Rows.Count;
                int ColCount = ws.UsedRange.Cells.Columns.Count;
                if (RowCount > 0)
                {
                    // Getting Col Name
                    System.Data.DataTable ExceldsCol = new DataTable();
                    // Header texts from row 1 become column names at position j-1, matching Excel
                    // column j; lookups therefore add 1 to IndexOf. A repeated header name makes
                    // Columns.Add throw, which ends the import as a failure.
                    for (int j = 1; j <= ColCount; j++)
                    {
                        string ColName = ((Microsoft.Office.Interop.Excel.Range)ws.Cells[1, j]).Text;
                        ExceldsCol.Columns.Add(ColName);
                    }

                    //start Mapping Columns

                    string UnqFieldExcelColumn;

                    long liveLinkId;
                    // If linkid does not parse, liveLinkId stays 0.
                    long.TryParse(linkid, out liveLinkId);

                    // The row with CardField 'U' names the Excel column that holds each row's
                    // unique value. If no such row exists, Rows[0] throws and the outer catch
                    // reports failure.
                    using (System.Data.DataTable dt = ConnectionHelper.ExecuteDataTable("select  DbField from Card_LiveLink_Detail where LiveLinkId = " + liveLinkId + " AND CardField='U'"))
                    {
                        UnqFieldExcelColumn = dt.Rows[0][0].ToString();

                    }

                    // The inner join keeps only mappings whose CardField matches a DesignId in
                    // Design_Master.
                    System.Data.DataTable dtLiveLinkDetail = ConnectionHelper.ExecuteDataTable("select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail " +
                                                                                        "INNER JOIN Design_Master ON Design_Master.DesignId = Card_LiveLink_Detail.CardField " +
                                                                                        " where LiveLinkId = " + liveLinkId);


                    // Replaces the shared table on each run, so earlier imported rows are dropped.
                    DEntry.dsExcel = new DataTable();
                    foreach (DataRow drLiveLinkDetail in dtLiveLinkDetail.Rows)
                    {
                        // Several mappings to the same CardField share one column; later mappings
                        // overwrite earlier values in each row.
                        if (!DEntry.dsExcel.Columns.Contains("Field_" + drLiveLinkDetail["CardField"].ToString()))
                        DEntry.dsExcel.Columns.Add("Field_" + drLiveLinkDetail["CardField"].ToString());
                    }
                    DEntry.dsExcel.Columns.Add("UFLDEXCELREFNEW_U");
                    string[] folderSeparator = new string[1] { "1####<Folderstring>####1" };

                    delChangeVl chh = new delChangeVl(ChangePValue);
                    // Starts at row 2 to skip the header. The progress value uses integer
                    // arithmetic: with RowCount 50 and i 25, 2500/50 - 1 gives 49, and the last
                    // row gives 99.
                    for (int i = 2; i <= RowCount; i++)
                    {
                        pvalue = ((i * 100) / RowCount) - 1;
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                               (Action)(() =>
                               {
                                   chh();
                               }));

                        DataRow excelRow = DEntry.dsExcel.NewRow();
                        foreach (DataRow drLiveLinkDetail in dtLiveLinkDetail.Rows)
                        {
                            // Any exception in one mapping is swallowed so the rest of the row
                            // still fills. The failing field stays unset, or keeps text assigned
                            // before the failure.
                            try
                            {



                                // A DbField containing the marker builds a composed value instead
                                // of copying one cell; folderSeparator splits it with empty parts
                                // removed.
                                if (drLiveLinkDetail["DbField"].ToString().Contains("1####<Folderstring>####1"))
                                {


                                    if (drLiveLinkDetail["DbField"].ToString().StartsWith("1####<Folderstring>####1"))
                                    {

                                        // Marker-first form: the parts are column name and suffix.
                                        // For example, marker + "Photo" + marker + ".jpg", with
                                        // cell text "123", gives "123.jpg".
                                        string folder = drLiveLinkDetail["DbField"].ToString().Split(folderSeparator, StringSplitOptions.RemoveEmptyEntries)[0];
                                        Microsoft.Office.Interop.Excel.Range xlsRange2 = ((Microsoft.Office.Interop.Excel.Range)ws.Cells[i, ExceldsCol.Columns.IndexOf(folder) + 1]);
                                        
                                        excelRow["Field_" + drLiveLinkDetail["CardField"].ToString()] = ((string)xlsRange2.Text).ToString();

                                        excelRow["Field_" + drLiveLinkDetail["CardField"].ToString()] = excelRow["Field_" + drLiveLinkDetail["CardField"].ToString()].ToString() + drLiveLinkDetail["DbField"].ToString().Split(folderSeparator, StringSplitOptions.RemoveEmptyEntries)[1];

                                    }
                                    else
                                    {


                                        // Prefix form: the parts are prefix, column name and
                                        // suffix. For example, "Pics" + marker + "Photo" + marker
                                        // + ".jpg", with cell text "123", gives "Pics\123.jpg".
                                        string folder = drLiveLinkDetail["DbField"].ToString().Split(folderSeparator, StringSplitOptions.RemoveEmptyEntries)[1];
                                        Microsoft.Office.Interop.Excel.Range xlsRange2 = ((Microsoft.Office.Interop.Excel.Range)ws.Cells[i, ExceldsCol.Columns.IndexOf(folder) + 1]);
                                        excelRow["Field_" + drLiveLinkDetail["CardField"].ToString()] = ((string)xlsRange2.Text).ToString();


                                        excelRow["Field_" + drLiveLinkDetail["CardField"].ToString()] = drLiveLinkDetail["DbField"].ToString().Split(folderSeparator, StringSplitOptions.RemoveEmptyEntries)[0] + "\\" + excelRow["Field_" + drLiveLinkDetail["CardField"].ToString()].ToString() + drLiveLinkDetail["DbField"].ToString().Split(folderSeparator, StringSplitOptions.RemoveEmptyEntries)[2];


                                    }


                                }


                                else
                                {

                                    // Plain mapping: DbField is the Excel header name, and the
                                    // cell's displayed text is copied as is.
                                    Microsoft.Office.Interop.Excel.Range xlsRange = ((Microsoft.Office.Interop.Excel.Range)ws.Cells[i, ExceldsCol.Columns.IndexOf(drLiveLinkDetail["DbField"].ToString()) + 1]);

                                    excelRow["Field_" + drLiveLinkDetail["CardField"].ToString()] = ((string)xlsRange.Text).ToString();

                                }
                            }
                            catch
                            {

                            }
                        }
                        // This lookup sits outside the per-mapping try, so a failure here aborts
                        // the whole import through the outer catch.
                        Microsoft.Office.Interop.Excel.Range xlsRangess = ((Microsoft.Office.Interop.Excel.Range)ws.Cells[i, ExceldsCol.Columns.IndexOf(UnqFieldExcelColumn) + 1]);
                        
                            excelRow["UFLDEXCELREFNEW_U"] = xlsRangess.Text.ToString();
                        
                        DEntry.dsExcel.Rows.Add(excelRow);
                    }
                    // Excel is quit only inside the RowCount check; with no used rows the method
                    // returns without calling GoBackward.
                    if (oXL != null) oXL.Quit();


                // Success is reported only after every row has been added to DEntry.dsExcel.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                      (Action)(() =>
                                      {
                                          ModalService.GoBackward(true);
                                      }));

                }
            }
            catch (System.Exception)
            {
                // Any failure before the end quits Excel if it was started, then reports false.
                if (oXL != null) oXL.Quit();
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                       (Action)(() =>
                       {
                           ModalService.GoBackward(false);
                       }));

            }
        }

        /// <summary>
        /// ChangeLabelValue reads this field; the worker sets it before queuing that method.
        /// </summary>
        public string lblvalue = "";
        public void ChangeLabelValue()
        {
            label2.Content = lblvalue;
        }

        private double pvalue = 0;
        /// <summary>
        /// It must run on the UI thread because it sets a control, which is why the worker only
        /// reaches it through the dispatcher.
        /// </summary>
        public void ChangePValue()
        {
            progressBar1.Value = pvalue;
        }
    }
}
