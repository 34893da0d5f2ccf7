// Stand-in for the outside barcode library's GrapeCity.Documents.Barcode: the code types and the QR code error correction levels.
namespace GrapeCity.Documents.Barcode
{
    /// <summary>QR code error correction level (the legacy numbering: 0 = Low ... 3 = High).</summary>
    public enum QRCodeErrorLevel
    {
        Low = 0,
        Medium = 1,
        Quartile = 2,
        High = 3,
    }

    /// <summary>The symbologies a barcode can be drawn in.</summary>
    public enum CodeType
    {
        None = 0,
        Ansi39,
        Ansi39x,
        Code_2_of_5,
        Code25intlv,
        Code39,
        Code39x,
        Code_128_A,
        Code_128_B,
        Code_128_C,
        Code_128auto,
        Code_93,
        Code93x,
        MSI,
        PostNet,
        Codabar,
        EAN_8,
        EAN_13,
        UPC_A,
        UPC_E0,
        UPC_E1,
        Pdf417,
        QRCode,
        DataMatrix,
    }
}
