// Stand-in for a TWAIN scanner driver: the sources of this machine (none) and a scan from one.
using System.Windows.Media.Imaging;

namespace Twain
{
    public static class TwainSource
    {
        /// <summary>The source the user picks, or null when no TWAIN source is installed.</summary>
        public static string SelectSource()
        {
            return null;
        }

        /// <summary>The picture scanned from the source, or null when there is none.</summary>
        public static BitmapSource Acquire(string source)
        {
            return null;
        }
    }
}
