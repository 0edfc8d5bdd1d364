/*
 * Code-behind that only loads the control's XAML; the use-button click handler has an empty body.
 */
using System.Windows;
using System.Windows.Controls;

namespace AvCapWPF
{
    /// <summary>
    /// PhotoView.xaml の相互運用ロジック
    /// </summary>
    public partial class PhotoView : UserControl
    {
        public PhotoView()
        {
            InitializeComponent();
        }

        private void UseButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
