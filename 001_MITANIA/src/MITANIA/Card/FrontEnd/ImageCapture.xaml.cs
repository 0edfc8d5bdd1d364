/*
 * Code-behind that builds the image capture control's XAML and exposes its source, scan and save
 * buttons and its image as public properties. It sets no DataContext, so the control's behaviour
 * comes from whatever code holds it.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Baml2006;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

namespace MITANIA.Card.FrontEnd
{
    public partial class ImageCapture1 : UserControl
    {
        public Button selectSourceButtonACC { get { return selectSourceButton; } }
        public Button scanButtonAcc { get { return scanButton; } }
        public Button saveButtonAcc { get { return saveButton; } }
        public Image image1Acc { get { return image1; } }
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        public ImageCapture1()
        {
            InitializeComponent();
        }
    }

}
