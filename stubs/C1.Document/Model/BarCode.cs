// Stand-in for the outside document library's C1.Document barcode settings: BarCodeEnum, BarcodeOptions (size and QR code options) and INotify.
using C1.Document.Serialization;
using GrapeCity.Documents.Barcode;

namespace C1.Document
{
    /// <summary>Receives change notifications from an options object it owns.</summary>
    public interface INotify
    {
        void ChangeValue(object state);
    }

    /// <summary>Kinds of barcodes.</summary>
    public enum BarCodeEnum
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
        Qrcode,
        DataMatrix,
        Code128_Alpha,
    }

    /// <summary>Barcode options: the module size and the QR code options.</summary>
    public class BarcodeOptions : IC1Serializable
    {
        public const double DefaultModuleSize = 0;

        private readonly SizeOptionsClass _sizeOptions;
        private readonly QRCodeOptions _qrCode;

        public BarcodeOptions()
        {
            _sizeOptions = new SizeOptionsClass(this);
            _qrCode = new QRCodeOptions(this);
        }

        /// <summary>Told of each change.</summary>
        public INotify Notify { get; set; }

        public SizeOptionsClass SizeOptions { get { return _sizeOptions; } }

        public QRCodeOptions QRCode { get { return _qrCode; } }

        internal void Changed(string name)
        {
            if (Notify != null)
                Notify.ChangeValue(name);
        }

        public bool ShouldSerialize()
        {
            return _sizeOptions.ShouldSerialize() || _qrCode.ShouldSerialize();
        }

        public void Reset()
        {
            _sizeOptions.ModuleSize = DefaultModuleSize;
            _qrCode.Version = -1;
            _qrCode.ErrorLevel = default(QRCodeErrorLevel);
        }

        public void AssignFrom(BarcodeOptions source)
        {
            _sizeOptions.ModuleSize = source._sizeOptions.ModuleSize;
            _qrCode.Version = source._qrCode.Version;
            _qrCode.ErrorLevel = source._qrCode.ErrorLevel;
        }

        /// <summary>Size options.</summary>
        public class SizeOptionsClass
        {
            private readonly BarcodeOptions _owner;
            private double _moduleSize = DefaultModuleSize;

            internal SizeOptionsClass(BarcodeOptions owner)
            {
                _owner = owner;
            }

            /// <summary>Width of the narrowest bar (module) in inches; 0 means automatic.</summary>
            public double ModuleSize
            {
                get { return _moduleSize; }
                set { if (_moduleSize != value) { _moduleSize = value; _owner.Changed("ModuleSize"); } }
            }

            internal bool ShouldSerialize() { return _moduleSize != DefaultModuleSize; }
        }

        /// <summary>QR code options.</summary>
        public class QRCodeOptions
        {
            private readonly BarcodeOptions _owner;
            private int _version = -1;
            private QRCodeErrorLevel _errorLevel;

            internal QRCodeOptions(BarcodeOptions owner)
            {
                _owner = owner;
            }

            /// <summary>QR code version (1..40), -1 for automatic.</summary>
            public int Version
            {
                get { return _version; }
                set { if (_version != value) { _version = value; _owner.Changed("Version"); } }
            }

            public QRCodeErrorLevel ErrorLevel
            {
                get { return _errorLevel; }
                set { if (!_errorLevel.Equals(value)) { _errorLevel = value; _owner.Changed("ErrorLevel"); } }
            }

            internal bool ShouldSerialize() { return _version != -1 || !_errorLevel.Equals(default(QRCodeErrorLevel)); }
        }

        #region serialization

        private class BarcodeOptionsPropsTable : C1PropsTable<BarcodeOptions>
        {
            public BarcodeOptionsPropsTable()
            {
                RegisterProp("ModuleSize",
                    (w, o) => { if (o._sizeOptions.ModuleSize != DefaultModuleSize) w.WriteObject("ModuleSize", o._sizeOptions.ModuleSize); },
                    (r, o) => o._sizeOptions.ModuleSize = r.ReadDouble());
                RegisterProp("QRCodeVersion",
                    (w, o) => { if (o._qrCode.Version != -1) w.WriteObject("QRCodeVersion", o._qrCode.Version); },
                    (r, o) => o._qrCode.Version = r.ReadInt());
                RegisterProp("QRCodeErrorLevel",
                    (w, o) => { if (!o._qrCode.ErrorLevel.Equals(default(QRCodeErrorLevel))) w.WriteObject("QRCodeErrorLevel", o._qrCode.ErrorLevel); },
                    (r, o) => o._qrCode.ErrorLevel = r.ReadEnum<QRCodeErrorLevel>());
            }
        }

        private static readonly BarcodeOptionsPropsTable s_props = new BarcodeOptionsPropsTable();

        void IC1Serializable.Serialize(C1WriterBase w) { s_props.Serialize(w, this); }

        void IC1Serializable.Deserialize(C1ReaderBase r) { s_props.Deserialize(r, this); }

        void IC1Serializable.ReadProp(C1ReaderBase r) { }

        #endregion
    }
}
