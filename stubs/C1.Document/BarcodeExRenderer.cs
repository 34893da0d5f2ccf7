// Stand-in for the outside document library's C1.Document.BarcodeExRenderer: GetSize hands the encoding to ZXing.Net, so the size comes from the real symbol's module count.
using System;
using System.Collections.Generic;
using GrapeCity.Documents.Barcode;
using ZXing;
using ZXing.Common;

namespace C1.Document
{
    /// <summary>
    /// Measures barcodes. GetSize encodes the text with ZXing.Net and multiplies the symbol's module count by the
    /// module size (BarcodeOptions.SizeOptions.ModuleSize, in inches; 0 means automatic: 2 pixels). Sizes are pixels
    /// at 96 dpi. Linear codes get a bar height of half an inch plus one line of caption text in the text format's font.
    /// </summary>
    public class BarcodeExRenderer
    {
        private const double Dpi = 96;
        private const double AutoModulePixels = 2;
        private const double LinearBarHeightInches = 0.5;

        private readonly object _measureEngine;
        private readonly BarcodeOptions _options;
        private readonly C1TextFormat _textFormat;
        private readonly UnitTypeEnum _units;
        private readonly bool _reserved;
        private readonly bool _rightToLeft;

        /// <param name="measureEngine">The caller's text measuring engine (kept; the caption height comes from the font size).</param>
        /// <param name="options">Module size and QR code options.</param>
        /// <param name="textFormat">The caption's font.</param>
        /// <param name="units">The caller's units (kept; GetSize answers in pixels).</param>
        /// <param name="reserved">Not used by the stand-in.</param>
        /// <param name="rightToLeft">Text direction (does not change the size).</param>
        public BarcodeExRenderer(object measureEngine, BarcodeOptions options, C1TextFormat textFormat, UnitTypeEnum units, bool reserved, bool rightToLeft)
        {
            _measureEngine = measureEngine;
            _options = options;
            _textFormat = textFormat;
            _units = units;
            _reserved = reserved;
            _rightToLeft = rightToLeft;
        }

        /// <summary>
        /// The size in pixels of the barcode of the given text. Throws when the text cannot be encoded in the code
        /// type or the code type has no encoder here.
        /// </summary>
        public void GetSize(string text, CodeType codeType, out double width, out double height)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentException("No text to encode.");
            double module = _options != null && _options.SizeOptions.ModuleSize > 0
                ? _options.SizeOptions.ModuleSize * Dpi
                : AutoModulePixels;

            var hints = new Dictionary<EncodeHintType, object>();
            hints[EncodeHintType.MARGIN] = 0;
            BarcodeFormat format;
            bool linear = true;
            switch (codeType)
            {
                case CodeType.QRCode:
                    format = BarcodeFormat.QR_CODE;
                    linear = false;
                    hints[EncodeHintType.CHARACTER_SET] = "UTF-8";
                    if (_options != null)
                    {
                        hints[EncodeHintType.ERROR_CORRECTION] = ToZXing(_options.QRCode.ErrorLevel);
                        if (_options.QRCode.Version > 0)
                            hints[EncodeHintType.QR_VERSION] = _options.QRCode.Version;
                    }
                    break;
                case CodeType.DataMatrix:
                    format = BarcodeFormat.DATA_MATRIX;
                    linear = false;
                    break;
                case CodeType.Pdf417:
                    format = BarcodeFormat.PDF_417;
                    linear = false;
                    break;
                case CodeType.Code_128_A:
                case CodeType.Code_128_B:
                case CodeType.Code_128_C:
                    format = BarcodeFormat.CODE_128;
                    hints[EncodeHintType.FORCE_CODE_SET] = codeType == CodeType.Code_128_A ? "A" : codeType == CodeType.Code_128_B ? "B" : "C";
                    break;
                case CodeType.Code_128auto:
                    format = BarcodeFormat.CODE_128;
                    break;
                case CodeType.Ansi39:
                case CodeType.Code39:
                case CodeType.Ansi39x:
                case CodeType.Code39x:
                    format = BarcodeFormat.CODE_39;
                    break;
                case CodeType.Code_93:
                case CodeType.Code93x:
                    format = BarcodeFormat.CODE_93;
                    break;
                case CodeType.Code25intlv:
                    format = BarcodeFormat.ITF;
                    break;
                case CodeType.MSI:
                    format = BarcodeFormat.MSI;
                    break;
                case CodeType.Codabar:
                    format = BarcodeFormat.CODABAR;
                    break;
                case CodeType.EAN_8:
                    format = BarcodeFormat.EAN_8;
                    break;
                case CodeType.EAN_13:
                    format = BarcodeFormat.EAN_13;
                    break;
                case CodeType.UPC_A:
                    format = BarcodeFormat.UPC_A;
                    break;
                case CodeType.UPC_E0:
                case CodeType.UPC_E1:
                    format = BarcodeFormat.UPC_E;
                    break;
                default:
                    throw new NotSupportedException("No encoder for barcode type " + codeType + ".");
            }

            BitMatrix matrix = new MultiFormatWriter().encode(text, format, 0, 0, hints);
            width = matrix.Width * module;
            if (linear)
                height = LinearBarHeightInches * Dpi + CaptionHeight();
            else
                height = matrix.Height * module;
        }

        // One line of caption text: the font size (points) with the usual 1.2 line spacing, in pixels.
        private double CaptionHeight()
        {
            double size = _textFormat.FontSize > 0 ? _textFormat.FontSize : 0;
            return size * 1.2 * Dpi / 72;
        }

        private static ZXing.QrCode.Internal.ErrorCorrectionLevel ToZXing(QRCodeErrorLevel level)
        {
            switch (level)
            {
                case QRCodeErrorLevel.Medium: return ZXing.QrCode.Internal.ErrorCorrectionLevel.M;
                case QRCodeErrorLevel.Quartile: return ZXing.QrCode.Internal.ErrorCorrectionLevel.Q;
                case QRCodeErrorLevel.High: return ZXing.QrCode.Internal.ErrorCorrectionLevel.H;
                default: return ZXing.QrCode.Internal.ErrorCorrectionLevel.L;
            }
        }
    }
}
