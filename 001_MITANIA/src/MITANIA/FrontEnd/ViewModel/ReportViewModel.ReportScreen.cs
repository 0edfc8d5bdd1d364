/*
 * Builds a report of one card's records. Choosing a card in ListCardsAcc loads its fields into
 * FieldList. ShowReport turns the chosen conditions and sorts into a filter, reads that card's
 * Card_ table, and draws a header strip and one strip per record into wpanelTextAcc. The rows read
 * are kept in dtReport, which SaveReport writes out as CSV, so a report must be shown before it
 * can be saved.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// The custom report: the records of a card, by the conditions and sorts chosen, listed in
    /// the report's wpanelText.
    /// </summary>
    public partial class ReportViewModel
    {
        /// <summary>
        /// The view passed to the constructor, seen as a Report.
        /// </summary>
        Report objReport { get { return (Report)objView; } }
        DataTable dtReport;

        /// <summary>
        /// The cards of the open project ("All" first); the report lists the chosen one.
        /// </summary>
        public System.ComponentModel.ICollectionView CardList { get; set; }

        /// <summary>
        /// The card list is read for the static ProjectViewModel.projectID. The selection handler
        /// is attached here, so FieldList follows every card change.
        /// </summary>
        public ReportViewModel(Report r)
        {
            objView = r;
            CardList = new DEntry().DataEntryCardTemplatesRept(ProjectViewModel.projectID.ToString());
            objReport.ListCardsAcc.SelectionChanged += new SelectionChangedEventHandler(CardSelection);
        }

        /// <summary>
        /// A new card brings its fields to the condition and sort lists.
        /// </summary>
        private void CardSelection(object sender, SelectionChangedEventArgs e)
        {
            if (objReport.ListCardsAcc.SelectedValue == null)
                return;
            // The selected value is the card id.
            FieldList = new DEntry().GetCardFields(System.Convert.ToInt64(objReport.ListCardsAcc.SelectedValue), true);
            // Raised here so the bound condition and sort lists refresh.
            OnPropertyChanged("FieldList");
        }

        public ICommand ShowReport
        {
            get { return new RelayCommand(param => onShowReport()); }
        }

        /// <summary>
        /// One header strip of the field names, then one strip of cells per record.
        /// </summary>
        private void onShowReport()
        {
            objReport.wpanelTextAcc.Children.Clear();
            // Index 0 is the All row, which lists nothing; the panel has already been cleared.
            if (objReport.ListCardsAcc.SelectedIndex <= 0 || FieldList == null)
                return;
            // Three field, operator and value rows joined by Or or And, and optional primary and
            // secondary sorts with their Desc choices, go to GetCriteria and GetCriteriaText.
            string filter = GetCriteriaText(GetCriteria((bool)objReport.SelectByCriteriaAcc.IsChecked,
                new[] { objReport.cbFields1Acc, objReport.cbFields2Acc, objReport.cbFields3Acc },
                new[] { objReport.cbOperator1ACC, objReport.cbOperator2Acc, objReport.cbOperator3Acc },
                new[] { objReport.valueTextbox1Acc, objReport.valueTextbox2Acc, objReport.valueTextbox3Acc },
                new[] { objReport.rdoOr1Acc, objReport.rdOr2Acc }, new[] { objReport.rdoAnd1Acc, objReport.rdAnd2Acc },
                (bool)objReport.PrimarySortVisibleACC.IsChecked, objReport.psFieldAcc, objReport.rdPSDescAcc,
                (bool)objReport.SecondarySortVisibleAcc.IsChecked, objReport.ssFieldAcc, objReport.rdSSDescAcc));
            // No where is added when the filter is empty or has Order at index 1. For example,
            // card 5 with no conditions reads select * from Card_5.
            dtReport = ConnectionHelper.ExecuteDataTable("select * from Card_" + objReport.ListCardsAcc.SelectedValue + (filter.IndexOf("Order") == 1 || filter == "" ? "" : " where") + filter, false);
            StackPanel header = new StackPanel() { Orientation = Orientation.Horizontal };
            // The column headers are the field labels, each 100 wide.
            foreach (DataRow field in ReportFields())
                header.Children.Add(new TextBlock() { Width = 100, Foreground = Brushes.White, Background = Brushes.DarkBlue, TextWrapping = System.Windows.TextWrapping.Wrap, Text = "  " + field["PropertyValue"] + "  " });
            objReport.wpanelTextAcc.Children.Add(header);
            foreach (DataRow row in dtReport.Rows)
            {
                StackPanel spanel = new StackPanel() { Orientation = Orientation.Horizontal };
                // Each record's cells follow the same ReportFields order as the header, so the
                // columns line up.
                foreach (DataRow field in ReportFields())
                    spanel.Children.Add(new TextBlock() { Width = 100, Background = Brushes.Silver, TextWrapping = System.Windows.TextWrapping.Wrap, Text = "  " + row["Field_" + field["DesignId"]] + " " });
                objReport.wpanelTextAcc.Children.Add(spanel);
            }
        }

        public ICommand SaveReport
        {
            get { return new RelayCommand(param => onSaveReport()); }
        }

        /// <summary>
        /// Writes the listed records to a CSV file, the field names first.
        /// </summary>
        private void onSaveReport()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog() { Filter = "CSV (*.csv)|*.csv" };
            // Nothing is saved if no report has been shown, and then the dialog does not open;
            // nothing is saved either if the dialog is cancelled.
            if (dtReport == null || dlg.ShowDialog() != true)
                return;
            List<DataRow> fields = ReportFields();
            // A header line of quoted labels, then one quoted line per record, in the listed
            // column order.
            List<string> lines = new List<string>() { string.Join(",", fields.Select(f => Quote(f["PropertyValue"]))) };
            foreach (DataRow row in dtReport.Rows)
                lines.Add(string.Join(",", fields.Select(f => Quote(row["Field_" + f["DesignId"]]))));
            System.IO.File.WriteAllLines(dlg.FileName, lines);
        }

        /// <summary>
        /// The card's fields that the listed table holds, in the card's order.
        /// </summary>
        private List<DataRow> ReportFields()
        {
            // Skips fields without a DesignId and fields whose Field_<DesignId> column was not
            // read; a field with DesignId 12 is kept only if Field_12 is in dtReport.
            return FieldList.Cast<DataRowView>().Select(v => v.Row).Where(f => f["DesignId"] != System.DBNull.Value && dtReport.Columns.Contains("Field_" + f["DesignId"])).ToList();
        }

        private static string Quote(object value)
        {
            // Wraps the value in double quotes and doubles any inner ones, so a"b becomes "a""b"
            // and commas stay inside one cell.
            return "\"" + value.ToString().Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Clears the conditions, the sorts and the listed rows.
        /// </summary>
        public ICommand DeleteCriteria
        {
            get { return new RelayCommand(param => onDeleteCriteria()); }
        }

        private void onDeleteCriteria()
        {
            // Each field and sort list goes back to its first entry.
            foreach (ComboBox cb in new[] { objReport.cbFields1Acc, objReport.cbFields2Acc, objReport.cbFields3Acc, objReport.psFieldAcc, objReport.ssFieldAcc })
                cb.SelectedIndex = 0;
            foreach (TextBox tb in new[] { objReport.valueTextbox1Acc, objReport.valueTextbox2Acc, objReport.valueTextbox3Acc })
                tb.Text = "";
            // dtReport is kept, so Save still writes the last report shown.
            objReport.wpanelTextAcc.Children.Clear();
        }

        public ICommand CloseReport
        {
            // Closes the modal with true.
            get { return new RelayCommand(param => GlobalServices.ModalService.GoBackward(true)); }
        }
    }
}
