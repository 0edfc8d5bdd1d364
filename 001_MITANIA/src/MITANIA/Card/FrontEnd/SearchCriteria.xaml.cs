/*
 * Drives a search form with an optional date range, up to three field/operator/value conditions,
 * and primary and secondary sort choices. Its data context is a ReportViewModel built around the
 * named form element, and outside code reaches the controls through the Acc properties. Condition
 * 2 is enabled only while condition 1's Or or And is checked, and condition 3 only while condition
 * 2's Or or And is checked. The Checked and Unchecked handlers for those four radio buttons each
 * re-read both buttons of their pair instead of trusting the sender, so whichever event arrives
 * last sets the final state.
 */
using System.Windows.Controls;
using System.Windows;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for SearchCriteria.xaml
    /// </summary>
    public partial class SearchCriteria : UserControl
    {

        /// <summary>
        /// searchForm is a SearchCriteria element named in the markup; the same element is handed
        /// to the view model in the constructor.
        /// </summary>
        public SearchCriteria searchFormACC { get { return searchForm; } }

        public Button SearchButtonAcc { get { return SearchButton; } }
        public GroupBox gbSelDateAcc { get { return gbSelDate; } }
        public CheckBox SelectByDateVisibleAcc { get { return SelectByDateVisible; } }
        public Microsoft.Windows.Controls.DatePicker EndDateACC { get { return EndDate; } }
        public Microsoft.Windows.Controls.DatePicker StartDateAcc { get { return StartDate; } }
        public Label label5Acc { get { return label5; } }
        public ComboBox cbUserListAcc { get { return cbUserList; } }
        public GroupBox groupBox1ACC { get { return groupBox1; } }
        public CheckBox SelectByCriteriaAcc { get { return SelectByCriteria; } }
        public ComboBox cbFields1Acc { get { return cbFields1;} }
        public ComboBox cbOperator1Acc { get { return cbOperator1;} }
        public TextBox valueTextbox1ACC { get { return valueTextbox1; } }
        public RadioButton rdoNone1Acc { get { return rdoNone1; } }
        public RadioButton rdoOr1Acc { get { return rdoOr1; } }
        public RadioButton rdoAnd1Acc { get { return rdoAnd1; } }
        public ComboBox cbFields2Acc { get { return cbFields2; } }
        public ComboBox cbOperator2Acc { get { return cbOperator2; } }
        public TextBox valueTextbox2Acc { get { return valueTextbox2; } }
        public RadioButton rdoNone2ACC { get { return rdoNone2; } }
        public RadioButton rdOr2Acc { get { return rdOr2; } }
        public RadioButton rdAnd2Acc { get { return rdAnd2; } }
        public ComboBox cbFields3Acc { get { return cbFields3; } }
        public ComboBox cbOperator3Acc { get { return cbOperator3; } }
        public TextBox valueTextbox3Acc { get { return valueTextbox3; } }
        public GroupBox groupBox2Acc { get { return groupBox2; } }
        public CheckBox PrimarySortVisibleACC { get { return PrimarySortVisible; } }
        public ComboBox psFieldAcc { get { return psField; } }
        public RadioButton rdPSAscAcc { get { return rdPSAsc; } }
        public RadioButton rdPSDescAcc { get { return rdPSDesc; } }
        public GroupBox groupBox4Acc { get { return groupBox4; } }
        public CheckBox SecondarySortVisibleAcc { get { return SecondarySortVisible; } }
        public ComboBox ssFieldAcc { get { return ssField; } }
        public RadioButton rdSSAscACC { get { return rdSSAsc; } }
        public RadioButton rdSSDescAcc { get { return rdSSDesc; } }

        public Button delButtonAcc { get { return delButton; } }
        public Button CloseAcc { get { return Close; } }
        public bool contentLoaded { get { return _contentLoaded; } }



        public SearchCriteria()
        {
            InitializeComponent();
            // The view model receives the named form element, so it must be created after
            // InitializeComponent has assigned that field; in the reverse order it would receive
            // null.
            this.DataContext = new ReportViewModel(searchForm);
        }

        /// <summary>
        /// Date selection is locked whenever DataEntryViewModel.LiveLinkRow is set, and unlocked
        /// again on every load when it is null.
        /// </summary>
        private void searchForm_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataEntryViewModel.LiveLinkRow != null )
                SelectByDateVisible.IsEnabled = false;
            else
                SelectByDateVisible.IsEnabled = true;

            // Uses the same software-rendering switch as the property grid; when the control is
            // not in a window, the null HwndSource throws and the exception is ignored.
            try
            {
                (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).CompositionTarget.RenderMode
                = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }

        /// <summary>
        /// Casting IsChecked from bool? to bool assumes neither radio button is in the
        /// indeterminate state, because a null there throws InvalidOperationException. Checking Or
        /// enables the field, operator and value controls of condition 2.
        /// </summary>
        private void rdoOr1_Checked(object sender, RoutedEventArgs e)
        {
            if ((bool)rdoOr1.IsChecked || (bool)rdoAnd1.IsChecked)
            {
                this.cbFields2.IsEnabled = true;
                this.cbOperator2.IsEnabled = true;
                this.valueTextbox2.IsEnabled = true;
            
            }
            else 
            {
                this.cbFields2.IsEnabled = false;
                this.cbOperator2.IsEnabled = false;
                this.valueTextbox2.IsEnabled = false;
  
            
            }
        }

        /// <summary>
        /// Fires when Or loses its check: if And now holds it, condition 2 stays enabled; if
        /// neither is checked, the three controls are disabled and their contents are left as they
        /// were.
        /// </summary>
        private void rdoOr1_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((bool)rdoOr1.IsChecked || (bool)rdoAnd1.IsChecked)
            {
                this.cbFields2.IsEnabled = true;
                this.cbOperator2.IsEnabled = true;
                this.valueTextbox2.IsEnabled = true;

            }
            else
            {
                this.cbFields2.IsEnabled = false;
                this.cbOperator2.IsEnabled = false;
                this.valueTextbox2.IsEnabled = false;
            }
        }

        /// <summary>
        /// Applies the same test as the Or handlers, so checking And enables condition 2 whether
        /// Or's Unchecked event ran before or after it.
        /// </summary>
        private void rdoAnd1_Checked(object sender, RoutedEventArgs e)
        {
            if ((bool)rdoOr1.IsChecked || (bool)rdoAnd1.IsChecked)
            {
                this.cbFields2.IsEnabled = true;
                this.cbOperator2.IsEnabled = true;
                this.valueTextbox2.IsEnabled = true;

            }
            else
            {
                this.cbFields2.IsEnabled = false;
                this.cbOperator2.IsEnabled = false;
                this.valueTextbox2.IsEnabled = false;


            }
        }

        /// <summary>
        /// Unchecking And disables condition 2 only when Or is not checked either.
        /// </summary>
        private void rdoAnd1_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((bool)rdoOr1.IsChecked || (bool)rdoAnd1.IsChecked)
            {
                this.cbFields2.IsEnabled = true;
                this.cbOperator2.IsEnabled = true;
                this.valueTextbox2.IsEnabled = true;

            }
            else
            {
                this.cbFields2.IsEnabled = false;
                this.cbOperator2.IsEnabled = false;
                this.valueTextbox2.IsEnabled = false;


            }
        }

        /// <summary>
        /// The second pair governs condition 3 the way the first pair governs condition 2. These
        /// handlers read only rdOr2 and rdAnd2, so condition 3's state does not depend on condition
        /// 1's radio buttons.
        /// </summary>
        private void rdOr2_Checked(object sender, RoutedEventArgs e)
        {
            if ((bool)rdOr2.IsChecked || (bool)rdAnd2.IsChecked)
            {
                this.cbFields3.IsEnabled = true;
                this.cbOperator3.IsEnabled = true;
                this.valueTextbox3.IsEnabled = true;

            }
            else
            {
                this.cbFields3.IsEnabled = false;
                this.cbOperator3.IsEnabled = false;
                this.valueTextbox3.IsEnabled = false;


            }
        }

        /// <summary>
        /// Checking And on the second pair enables condition 3's field, operator and value
        /// controls.
        /// </summary>
        private void rdAnd2_Checked(object sender, RoutedEventArgs e)
        {
            if ((bool)rdOr2.IsChecked || (bool)rdAnd2.IsChecked)
            {
                this.cbFields3.IsEnabled = true;
                this.cbOperator3.IsEnabled = true;
                this.valueTextbox3.IsEnabled = true;

            }
            else
            {
                this.cbFields3.IsEnabled = false;
                this.cbOperator3.IsEnabled = false;
                this.valueTextbox3.IsEnabled = false;


            }

        }

        /// <summary>
        /// Unchecking And disables condition 3 only when Or on the second pair is also unchecked.
        /// </summary>
        private void rdAnd2_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((bool)rdOr2.IsChecked || (bool)rdAnd2.IsChecked)
            {
                this.cbFields3.IsEnabled = true;
                this.cbOperator3.IsEnabled = true;
                this.valueTextbox3.IsEnabled = true;

            }
            else
            {
                this.cbFields3.IsEnabled = false;
                this.cbOperator3.IsEnabled = false;
                this.valueTextbox3.IsEnabled = false;
            }
        }

        /// <summary>
        /// Follows the same rule as the other second-pair handlers: with neither Or nor And
        /// checked, condition 3's three controls are disabled.
        /// </summary>
        private void rdOr2_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((bool)rdOr2.IsChecked || (bool)rdAnd2.IsChecked)
            {
                this.cbFields3.IsEnabled = true;
                this.cbOperator3.IsEnabled = true;
                this.valueTextbox3.IsEnabled = true;

            }
            else
            {
                this.cbFields3.IsEnabled = false;
                this.cbOperator3.IsEnabled = false;
                this.valueTextbox3.IsEnabled = false;


            }
        }




    }

}
