// Stand-in for the ConnectCode .NET barcode library: the option enums its callers set.
namespace Net.ConnectCode.Barcode.Barcodes
{
    public enum BarcodeEnum
    {
        Code128Auto, Code128A, Code128B, Code128C, Code39, Code39Ascii, Code93, Codabar, EAN13, EAN8, EXT2, EXT5,
        I2of5, Industrial2of5, ITF14, ModifiedPlessey, POSTNET, UCCEAN128, UPCA, UPCE, GS1Databar14,
        GS1DatabarTruncated, GS1DatabarLimited, GS1DatabarExpanded, INTERLEAVED25, STANDARD25, EANJAN13, EANJAN8
    }

    public enum YesNoEnum { Yes, No }

    public enum EANStandardsEnum { None, ISBN, ISBN13, ISSN, AIM, AIMCoded, UCCEAN, UCCEANCoded }

    public enum TextAlignmentEnum { Near, Center, Far }

    public enum TextLocationEnum { Top, Bottom }
}
