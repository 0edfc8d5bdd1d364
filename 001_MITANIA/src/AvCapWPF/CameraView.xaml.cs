/*
 * Lists the capture devices in a drop-down that feeds the selected one to the player, and on each
 * capture click stores the player's current frame, mirrored left to right, in CapturedImage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;



namespace AvCapWPF
{
    /// <summary>
    /// CameraView.xaml の相互運用ロジック
    /// </summary>
    public partial class CameraView : UserControl
    {
        public CameraView()
        {
            InitializeComponent();


            DeviceBox.ItemsSource = WpfCap.CapDevice.Devices;
            DeviceBox.DisplayMemberPath = "Name";
            DeviceBox.SelectionChanged += (o, e) => Player.Device = (WpfCap.CapDevice)DeviceBox.SelectedItem;
            // Set after the handler is attached, so this selection change hands the first device
            // to the player.
            DeviceBox.SelectedIndex = 0;
            CaptureButton.Click += CaptureButton_Click;
        }

        void CaptureButton_Click(object sender, RoutedEventArgs e)
        {

            BitmapSource bs = Player.CurrentBitmap;
            if (bs == null)
                return;
            // A scale of -1 on x and 1 on y flips only horizontally, so a frame 640 wide keeps its
            // size, but column 0 ends up at column 639.
            Transform Ta = new ScaleTransform(-1, 1);
            var tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = bs;
            tb.Transform = Ta;
            tb.EndInit();
             CapturedImage = tb;
        }
        public BitmapSource CapturedImage { get; set; }
    }
}
