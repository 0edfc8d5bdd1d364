/*
 * Code-behind for a small naming dialog. It exposes its buttons, label and entry box to outside
 * code, puts keyboard focus in the entry box as soon as the control loads, and carries a two-value
 * visibility conversion.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for NewProject.xaml
    /// </summary>
    public partial class NewProject : UserControl
    {
        public Button okButtonAcc { get { return okButton; } }
        public Button cancelButtonAcc { get { return cancelButton; } }
        public Label lbl_nameAcc { get { return lbl_name; } }
        public TextBox txtUserEntry1Acc { get { return txtUserEntry1; } }
        public bool contentLoaded { get { return _contentLoaded; } }


        public NewProject()
        {
            InitializeComponent();
            // Focus is set in Loaded because the entry box can only take keyboard focus once it is
            // part of the displayed tree.
            this.Loaded += new RoutedEventHandler((a, b) =>
            {
                System.Windows.Input.Keyboard.Focus(txtUserEntry1);
            });



        }
        /// <summary>
        /// Both values must be bool for anything to be hidden: (true, false) gives Visible, (false,
        /// false) or (either, true) gives Collapsed, and any non-bool entry gives Visible; fewer
        /// than two entries throws.
        /// </summary>
        public object Convert(object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if ((values[0] is bool) && (values[1] is bool))
            {
                bool invertFirstValue = !((bool)values[0]);
                if ((bool)values[1] || invertFirstValue) return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        private void txtUserEntry1_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void txtUserEntry1_TextInput(object sender, TextCompositionEventArgs e)
        {


        }

        private void txtUserEntry1_TextChanged(object sender, TextChangedEventArgs e)
        {



        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {

        }




    }
}
