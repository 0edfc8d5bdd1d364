// Stand-in for the Polaroid magnetic-stripe encoder library: card printing hands it the printer
// device context and the three track strings. No encoder is attached here, so it sends nothing.
namespace Magnetic
{
    public static class MagneticReader
    {
        public static void PolaroidEncoding(int hdc, string track1, string track2, string track3)
        {
        }
    }
}
