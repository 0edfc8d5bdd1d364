// Stand-in for the WpfCap webcam library: the capture devices of this machine (none) and the
// player that shows the chosen device's frames.
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WpfCap
{
    public class CapDevice
    {
        /// <summary>The webcams found on this machine: none with this stand-in.</summary>
        public static CapDevice[] Devices
        {
            get { return new CapDevice[0]; }
        }

        public string Name { get; set; }
    }

    public class CapPlayer : Image
    {
        public CapDevice Device { get; set; }

        /// <summary>The frame shown now, or null while no device delivers one.</summary>
        public BitmapSource CurrentBitmap
        {
            get { return Source as BitmapSource; }
        }
    }
}
