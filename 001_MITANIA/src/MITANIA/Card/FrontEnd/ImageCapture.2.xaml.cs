using System.Windows;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Windows.Threading;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for ImageCapture.2.xaml
    /// </summary>
    public partial class ImageCapture : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the ImageCapture class.
        /// </summary>
        public ImageCapture()
        {

        }
    }
}
