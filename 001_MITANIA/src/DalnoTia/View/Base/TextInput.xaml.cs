/*
 * Code-behind for the TextInput user control; the constructor only loads its markup through
 * InitializeComponent and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
namespace DalnoTia.View.Base
{
    /// <summary>
    /// Interaction logic for TextInput.xaml
    /// </summary>
    public partial class TextInput : UserControl
    {
       
        #region Constructors
        public TextInput()
        {
            InitializeComponent();
           
        }

        #endregion
    }
}
