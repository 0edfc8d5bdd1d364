/*
 * Builds a plain text grid of activity rows inside wpanelText when the window loads. Window_Loaded
 * uses activitiesTable if the opener supplied one, and otherwise runs Qry. It then calls
 * SetTableHeader, which renames upper-case columns and adds a dark header strip, and adds one
 * silver strip per row through AddCells. Each strip is a horizontal StackPanel of TextBlocks, and
 * header and cell widths are set to the same value per column so the strips line up.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.DataAccess;

using DalnoTia;
using MITANIA.FrontEnd;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Drawing;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using System.Windows.Ink;
namespace DalnoTia.View.Base
{
    /// <summary>
    /// Interaction logic for Report.xaml
    /// </summary>
    public partial class Report : System.Windows.Window
    {
        /// <summary>
        /// The rows to list: given by the opener, or else filled from Qry in Window_Loaded;
        /// SetTableHeader and the row loop both read it.
        /// </summary>
        public DataTable activitiesTable = null;
        DEntry DataEntryModel = new DEntry();
        /// <summary>
        /// SQL text handed to ConnectionHelper.ExecuteDataTable; it is only run when
        /// activitiesTable is still null at load time, so set it before the window is shown.
        /// </summary>
        public string Qry = "";

        public Report()
        {
            InitializeComponent();
        }
        private void SetTableHeader(int CardId)
        {
            // Any exception in here is caught below and dropped, so it never reaches the message
            // box in Window_Loaded.
            try
            {

                StackPanel pnlitem = new StackPanel();
                pnlitem.Orientation = System.Windows.Controls.Orientation.Horizontal;

                TextBlock lblslno = new TextBlock();
                lblslno.Width = 60;
                lblslno.Foreground = System.Windows.Media.Brushes.White;
                lblslno.Background = System.Windows.Media.Brushes.DarkBlue;
                lblslno.TextWrapping = System.Windows.TextWrapping.Wrap;
                lblslno.Text = "  Sl NO ";

                pnlitem.Children.Add(lblslno);
                // Renaming to mixed case lets the case-sensitive Equals checks below and the fixed
                // names in Window_Loaded match; for example, a query returning USERNAME gets the
                // header User Name at width 130.
                if (activitiesTable.Columns.Contains("USERNAME"))
                    activitiesTable.Columns["USERNAME"].ColumnName = "UserName";
                if (activitiesTable.Columns.Contains("CARDNAME"))
                    activitiesTable.Columns["CARDNAME"].ColumnName = "CardName";
                if (activitiesTable.Columns.Contains("ACTION"))
                    activitiesTable.Columns["ACTION"].ColumnName = "Action";
                if (activitiesTable.Columns.Contains("DATEANDTIME"))
                    activitiesTable.Columns["DATEANDTIME"].ColumnName = "DateAndTime";
                if (activitiesTable.Columns.Contains("DATEVALUE"))
                    activitiesTable.Columns["DATEVALUE"].ColumnName = "DateValue";

                // One header block per table column, in table order, while each row always shows
                // the same four named columns after the serial number; any other column, such as
                // DateValue, still gets a header block with no text and no fixed width.
                foreach (DataColumn item in activitiesTable.Columns)
                {

                    TextBlock lbl = new TextBlock();
                    lbl.Foreground = System.Windows.Media.Brushes.White;
                    lbl.Background = System.Windows.Media.Brushes.DarkBlue;
                    lbl.TextWrapping = System.Windows.TextWrapping.Wrap;
                    if (item.ColumnName.Equals("UserName"))
                    {
                        lbl.Text = "  User Name ";
                        lbl.TextAlignment = TextAlignment.Left;
                        lbl.Width = 130;
                    }
                    if (item.ColumnName.Equals("CardName"))
                    {
                        lbl.Text = "  Card Name ";
                        lbl.TextAlignment = TextAlignment.Left;
                        lbl.Width = 130;
                    }

                    if (item.ColumnName.Equals("Action"))
                    {
                        lbl.Text = "  Action ";
                        lbl.TextAlignment = TextAlignment.Left;
                        lbl.Width = 160;
                    }
                    if (item.ColumnName.Equals("DateAndTime"))
                    {
                        lbl.Text = "  Date And Time ";
                        lbl.TextAlignment = TextAlignment.Left;
                        lbl.Width = 160;
                    }

                    pnlitem.Children.Add(lbl);
                }

                wpanelText.Children.Add(pnlitem);
            }
            catch (Exception ex)
            {

            }
        }

        private void OnViewReport(object param)
        {

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // Any exception from the query or the layout is shown to the user below, and the
                // window may be left blank or only partly filled.
                if (activitiesTable == null)
                    activitiesTable = ConnectionHelper.ExecuteDataTable(Qry);
                SetTableHeader(0);
                int slno = 0;
                // Each row names its columns directly, so a table lacking one of the four throws
                // on dr[...] in AddCells: with only USERNAME and ACTION, the header shows Sl NO,
                // User Name and Action, then the first row fails on CardName, its strip is never
                // added and the error appears in the message box.
                foreach (DataRow row in activitiesTable.Rows)
                {
                    // Serial numbers start at 1 and count rows in table order.
                    slno = slno + 1;
                    StackPanel pnlitem = new StackPanel();
                    pnlitem.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    AddCells(slno.ToString(), pnlitem, row, true);
                    AddCells("UserName", pnlitem, row, false);
                    AddCells("CardName", pnlitem, row, false);
                    AddCells("Action", pnlitem, row, false);
                    AddCells("DateAndTime", pnlitem, row, false);


                    wpanelText.Children.Add(pnlitem);


                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Report", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// With slno true, columnname carries the serial number text to display rather than a
        /// column name, and the cell is 60 wide like the Sl NO header; otherwise the width defaults
        /// to 100 unless the name is one of the four known columns.
        /// </summary>
        private void AddCells(string columnname, StackPanel pnl, DataRow dr, bool slno)
        {
            TextBlock txt = new TextBlock();
            txt.Width = 100;
            txt.Background = System.Windows.Media.Brushes.Silver;
            txt.TextWrapping = System.Windows.TextWrapping.Wrap;
            if (!slno)
            {
                if (columnname == "UserName")
                {
                    txt.TextAlignment = TextAlignment.Left;
                    txt.Width = 130;
                }
                else if (columnname.Equals("CardName"))
                {
                    txt.TextAlignment = TextAlignment.Left;
                    txt.Width = 130;
                }

                else if (columnname.Equals("Action"))
                {
                    txt.TextAlignment = TextAlignment.Left;
                    txt.Width = 160;
                }
                if (columnname.Equals("DateAndTime"))
                {
                    txt.TextAlignment = TextAlignment.Left;
                    txt.Width = 160;
                }

                // DBNull values become an empty string through ToString, so such a cell shows only
                // its padding.
                txt.Text = "  " + dr[columnname].ToString() + " ";
            }
            else
            {
                txt.Width = 60;
                txt.Text = "  " + columnname + " ";

            }

            pnl.Children.Add(txt);
        }
    }
}
