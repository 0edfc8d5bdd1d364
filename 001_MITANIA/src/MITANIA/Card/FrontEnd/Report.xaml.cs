/*
 * Report screen code-behind that hands itself to a ReportViewModel, which reaches its date
 * pickers, criteria rows, sort options and buttons through the read-only Acc properties. Unless
 * ProjectViewModel.rept is "Custom Report", the constructor fetches user activity rows into
 * dtActivities and draws them in wpanelText as lines of text cells. SetTableHeader adds one header
 * line first, and each data row then becomes one horizontal line. Every cell is 100 wide and each
 * line starts with a serial-number cell, so header and rows share one column layout. On load the
 * window switches to software rendering.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for Report.xaml
    /// </summary>
    public partial class Report : UserControl
    {
        /// <summary>
        /// The user activity rows, filled in the constructor for any report but the custom one.
        /// </summary>
        DataTable dtActivities = new DataTable();

        /// <summary>
        /// Returns the element named Reports, which is itself of this Report type.
        /// </summary>
        public Report ReportsACC
        {
            get
            {
                return Reports;
            }
        }

        public ComboBox ListCardsAcc
        {
            get
            {
                return ListCards;
            }
        }

        public Button ViewButtonAcc
        {
            get
            {
                return ViewButton;
            }
        }

        public GroupBox gbSelDateAcc
        {
            get
            {
                return gbSelDate;
            }
        }

        public CheckBox SelectByDateVisibleACC
        {
            get
            {
                return SelectByDateVisible;
            }
        }

        /// <summary>
        /// These date pickers come from the Microsoft.Windows.Controls namespace, not from
        /// System.Windows.Controls.
        /// </summary>
        public Microsoft.Windows.Controls.DatePicker EndDateAcc
        {
            get
            {
                return EndDate;
            }
        }

        public Microsoft.Windows.Controls.DatePicker StartDateAcc
        {
            get
            {
                return StartDate;
            }
        }

        public Label label5Acc
        {
            get
            {
                return label5;
            }
        }

        public ComboBox cbUserListACC
        {
            get
            {
                return cbUserList;
            }
        }

        public GroupBox groupBox1Acc
        {
            get
            {
                return groupBox1;
            }
        }

        public CheckBox SelectByCriteriaAcc
        {
            get
            {
                return SelectByCriteria;
            }
        }

        /// <summary>
        /// The criteria controls form three numbered rows: a field combo, an operator combo and a
        /// value box. Rows 1 and 2 also expose None, Or and And radio buttons; row 3 exposes none.
        /// </summary>
        public ComboBox cbFields1Acc
        {
            get
            {
                return cbFields1;
            }
        }

        public ComboBox cbOperator1ACC
        {
            get
            {
                return cbOperator1;
            }
        }

        public RadioButton rdoNone1Acc
        {
            get
            {
                return rdoNone1;
            }
        }

        public RadioButton rdoOr1Acc
        {
            get
            {
                return rdoOr1;
            }
        }

        public RadioButton rdoAnd1Acc
        {
            get
            {
                return rdoAnd1;
            }
        }

        public ComboBox cbFields2Acc
        {
            get
            {
                return cbFields2;
            }
        }

        public ComboBox cbOperator2Acc
        {
            get
            {
                return cbOperator2;
            }
        }

        public TextBox valueTextbox2Acc
        {
            get
            {
                return valueTextbox2;
            }
        }

        public RadioButton rdoNone2ACC
        {
            get
            {
                return rdoNone2;
            }
        }

        public RadioButton rdOr2Acc
        {
            get
            {
                return rdOr2;
            }
        }

        public RadioButton rdAnd2Acc
        {
            get
            {
                return rdAnd2;
            }
        }

        public ComboBox cbFields3Acc
        {
            get
            {
                return cbFields3;
            }
        }

        public ComboBox cbOperator3Acc
        {
            get
            {
                return cbOperator3;
            }
        }

        public TextBox valueTextbox3Acc
        {
            get
            {
                return valueTextbox3;
            }
        }

        public TextBox valueTextbox1Acc
        {
            get
            {
                return valueTextbox1;
            }
        }

        public GroupBox groupBox2Acc
        {
            get
            {
                return groupBox2;
            }
        }

        public CheckBox PrimarySortVisibleACC
        {
            get
            {
                return PrimarySortVisible;
            }
        }

        public ComboBox psFieldAcc
        {
            get
            {
                return psField;
            }
        }

        public RadioButton rdPSAscAcc
        {
            get
            {
                return rdPSAsc;
            }
        }

        public RadioButton rdPSDescAcc
        {
            get
            {
                return rdPSDesc;
            }
        }

        public GroupBox groupBox4Acc
        {
            get
            {
                return groupBox4;
            }
        }

        public CheckBox SecondarySortVisibleAcc
        {
            get
            {
                return SecondarySortVisible;
            }
        }

        public ComboBox ssFieldAcc
        {
            get
            {
                return ssField;
            }
        }

        /// <summary>
        /// This property and rdSSAscAcc further down both return the same rdSSAsc button.
        /// </summary>
        public RadioButton rdSSAscACC
        {
            get
            {
                return rdSSAsc;
            }
        }

        public RadioButton rdSSDescAcc
        {
            get
            {
                return rdSSDesc;
            }
        }

        public RadioButton rdSSAscAcc
        {
            get
            {
                return rdSSAsc;
            }
        }

        public Button saveButttonAcc
        {
            get
            {
                return saveButtton;
            }
        }

        public Button srButtonAcc
        {
            get
            {
                return srButton;
            }
        }

        public Button delButtonAcc
        {
            get
            {
                return delButton;
            }
        }

        public Button CloseAcc
        {
            get
            {
                return Close;
            }
        }

        public Button button1Acc
        {
            get
            {
                return button1;
            }
        }

        public Button ImportExcelButtonAcc
        {
            get
            {
                return ImportExcelButton;
            }
        }

        public ScrollViewer scrollViewer1Acc
        {
            get
            {
                return scrollViewer1;
            }
        }

        public Grid grdEntryAcc
        {
            get
            {
                return grdEntry;
            }
        }

        public WrapPanel wpanelTextAcc
        {
            get
            {
                return wpanelText;
            }
        }

        public Report()
        {
            InitializeComponent();
            // The view model receives this control so it can use the Acc properties. It is created
            // before the activity table is drawn.
            this.DataContext = new MITANIA.FrontEnd.ViewModel.ReportViewModel(this);

            // The test reads a static field of ProjectViewModel, so the report type must be set
            // there before this control is built. For "Custom Report" this constructor adds
            // nothing to wpanelText.
            if (MITANIA.FrontEnd.ViewModel.ProjectViewModel.rept != "Custom Report")
            {
                // All four arguments are empty strings. The returned table replaces the empty
                // DataTable the field started with.
                dtActivities = MITANIA.FrontEnd.ViewModel.ReportViewModel.GetActivities("", "", "", "");
                // The header is added before the row loop so it becomes the first child of
                // wpanelText, above every data line.
                SetTableHeader();
                // Pre-increment makes the first row show 1: serialNo goes from 0 to 1 before
                // formatting, giving "  1 ".
                int serialNo = 0;
                foreach (DataRow drow in dtActivities.Rows)
                {
                    StackPanel spanel = new StackPanel();
                    // The row's serial number goes under the header's "Sl NO" cell.
                    TextBlock serialText = new TextBlock();
                    serialText.Width = 100;
                    serialText.Background = Brushes.Silver;
                    serialText.Text = "  " + (++serialNo).ToString() + " ";
                    spanel.Children.Add(serialText);

                    foreach (System.Data.DataColumn dcol in dtActivities.Columns)
                    {
                        // Orientation is set inside the column loop, so a table with no columns
                        // leaves the line vertical, holding only its serial cell.
                        spanel.Orientation = Orientation.Horizontal;

                        TextBlock eText = new TextBlock();
                        // Width 100 matches the header cells, keeping column k of each row under
                        // header cell k. With four data columns a line has five cells, 500 wide.
                        eText.Width = 100;
                        eText.Background = Brushes.Silver;
                        eText.TextWrapping = TextWrapping.Wrap;
                        // The value is looked up by column name; a DBNull cell becomes an empty
                        // string between the padding spaces.
                        eText.Text = "  " + drow[dcol.ColumnName].ToString() + " ";
                        spanel.Children.Add(eText);
                    }
                    wpanelTextAcc.Children.Add(spanel);
                }       
            }
        }

        /// <summary>
        /// The header starts with an "Sl NO" cell, over the serial number that starts each row.
        /// </summary>
        private void SetTableHeader()
        {
            // Any exception while building the header is swallowed. The header line is then not
            // added, but the constructor still draws the data rows.
            try
            {
                StackPanel spanel = new StackPanel();
                spanel.Orientation = Orientation.Horizontal;
                TextBlock eText = new TextBlock();
                eText.Width = 100;
                eText.Foreground = Brushes.White;
                eText.Background = Brushes.DarkBlue;
                eText.TextWrapping = TextWrapping.Wrap;
                eText.Text = "  Sl NO  ";
                spanel.Children.Add(eText);
                // One header cell per column, in the same Columns order the row loop walks, so
                // each label sits over its values.
                foreach (System.Data.DataColumn dcol in dtActivities.Columns)
                {
                    TextBlock eText1 = new TextBlock();
                    eText1.Width = 100;
                    eText1.Foreground = Brushes.White;
                    eText1.Background = Brushes.DarkBlue;
                    eText1.TextWrapping = TextWrapping.Wrap;
                    // Names are compared in lower case, so "UserName" and "username" both get "
                    // User Name  ". A column matching none of the four names gets a blank cell
                    // that still takes 100 width, keeping alignment.
                    if (dcol.ColumnName.ToLower() == "username")
                        eText1.Text = "  User Name  ";
                    else if (dcol.ColumnName.ToLower() == "cardname")
                        eText1.Text = "  Card Name  ";
                    else if (dcol.ColumnName.ToLower() == "action")
                        eText1.Text = "  Action  ";
                    else if (dcol.ColumnName.ToLower() == "dateandtime")
                        eText1.Text = "  Date And Time  ";
                    spanel.Children.Add(eText1);
                }
                wpanelTextAcc.Children.Add(spanel);
            }
            catch (Exception exp)
            {

            }

        }

        private void Reports_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces software rendering for the hosting window. The cast or a null source throws
            // when the control is not in an HwndSource window, and the empty catch ignores it.
            try
            {
                ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }
    }
}
