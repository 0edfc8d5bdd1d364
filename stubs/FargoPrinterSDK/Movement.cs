// Stand-in for the HID Fargo printer SDK: data entry moves the card to the reader or encoder
// station before encoding a smart card, and back to the feeder when encoding fails. No printer
// is attached here, so a move does nothing.
namespace Fargo.PrinterSDK
{
    public enum Station
    {
        Feeder,
        Reader,
        Encoder
    }

    public class Movement
    {
        public Movement(string printerName)
        {
        }

        public void MoveTo(Station station, int timeout)
        {
        }
    }
}
