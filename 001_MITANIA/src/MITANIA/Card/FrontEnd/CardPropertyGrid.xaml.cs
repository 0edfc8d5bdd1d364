/*
 * Validates text typed into the property grid's text boxes when they lose focus, choosing the rule
 * from each box's Tag. It also switches the hosting window to software rendering once the grid
 * loads. The Acc properties hand the named markup elements to outside code, and contentLoaded
 * reports whether InitializeComponent has already loaded the markup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Data.SQLite;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for CardPropertyGrid.xaml
    /// </summary>
    public partial class CardPropertyGrid : UserControl
    {
        FrameworkElement oldSource;
        FrameworkElement newSource;
        string oldValue;
        public CardPropertyGrid CPGridAcc { get { return CPGrid; } }
        public ListView lvPropertyACC { get { return lvProperty; } }
        public GridViewColumn gvColumn0Acc { get { return gvColumn0; } }
        public Grid colWidth0Acc { get { return colWidth0; } }
        public Grid colWidth1Acc { get { return colWidth1; } }
        public Grid colWidthCtrAcc { get { return colWidthCtr; } }
        public bool contentLoaded { get { return _contentLoaded; } }


        public CardPropertyGrid()
        {
            InitializeComponent();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The test uses OriginalSource and an exact type match, so subclasses of TextBox are
            // ignored along with every other element.
            if (e.OriginalSource.GetType() != typeof(TextBox))
                return;
            TextBox tBox = (TextBox)e.OriginalSource;

            if (tBox.Text.Length < 1)
                e.Handled = false;

            

            try
            {
                // Tag holds the rule name; a box with no Tag throws here, and the empty catch
                // below leaves its text untouched.
                string format = tBox.Tag.ToString();
                int checkCtr = 0;

                //Accepts only integer


                if (format == "int")
                {
                    string text = tBox.Text;
                    for (int i = 0; i < text.Length; i++)
                    {
                        Char ch = text[i];
                        if (!Char.IsDigit(ch) && ch != '.')
                        {
                            checkCtr++;
                            MessageBox.Show("digit only " );

                            break;
                        }
                    }

                }

                if (checkCtr > 0)
                    tBox.Text = "0";

                //Accepts only string or digit
                if (format == "string")
                {
                    string text = tBox.Text;
                    for (int i = 0; i < text.Length; i++)
                    {

                        Char ch = text[i];

                        if (!Char.IsDigit(ch) && !Char.IsLetter(ch))
                        {
                          MessageBox.Show("only accept string or digits " );
                        break;
                         }
                    }

                }



            }

            catch  {

              
             

            }
        }

       private void ColorPicker1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
        }

       private void CPGrid_Loaded(object sender, RoutedEventArgs e)
       {
           try
           {
               (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).CompositionTarget.RenderMode
               = System.Windows.Interop.RenderMode.SoftwareOnly;
           }
           catch { }
       }

       private void ForeColorPicker_IsStylusCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
       {

       }

    }

}
