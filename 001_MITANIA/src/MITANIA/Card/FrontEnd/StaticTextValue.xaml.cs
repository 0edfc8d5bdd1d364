/*
 * Collects a static text value in a modal dialog. OK refuses an empty box, and Cancel returns
 * false. While the user types, the text is filtered to digits and '=' when the static fields name
 * an ISO Track2 or Track3 property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for StaticTextValue.xaml
    /// </summary>
    public partial class StaticTextValue : UserControl
    {
        /// <summary>
        /// Static, so one value is shared by every instance; it has to be set before the user types
        /// for the Track2/Track3 filter to apply.
        /// </summary>
        public static string ActualPropertyName = "";
        public static string PropertyType = "ISO";
        public StaticTextValue()
        {
            InitializeComponent();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (textBox1.Text.Equals(""))
            {
                MessageBox.Show("Enter the static text", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
                GlobalServices.ModalService.GoBackward(true);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            GlobalServices.ModalService.GoBackward(false);
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both comparisons are exact and case-sensitive, so "track2", or any PropertyType
            // other than "ISO", leaves the text unfiltered.
            if ((ActualPropertyName.Equals("Track2") || ActualPropertyName.Equals("Track3")) && PropertyType == "ISO")
            {
                string strDesText = "";
                string strSourText = textBox1.Text;
                for (int i = 0; i < strSourText.Length; i++)
                {
                    string ch = strSourText[i] + "";
                    switch (ch)
                    {
                        case "0":
                        case "1":
                        case "2":
                        case "3":
                        case "4":
                        case "5":
                        case "6":
                        case "7":
                        case "8":
                        case "9":
                        case "=":
                            strDesText += ch;
                            break;
                    }
                }
                // Example: typing "12a=3" leaves "12=3". Assigning Text re-enters this handler at
                // most once more, where the text is already filtered and stays the same, so the
                // recursion stops.
                textBox1.Text = strDesText;
            }
        }
    }
}
