/*
 * Defines a report field that draws a barcode from literal text or a script expression. Property
 * setters store the value, raise a change notification and, for appearance settings, call
 * ResetStyle; changes inside the font holder and the options object reach OnPropertyChanged
 * through an event and INotify. One static props table, shared by every instance, pairs each
 * persisted name with a writer and a reader. At render time InternalBuildBrick adds a
 * RenderBarCode and its fragment to the subsection and builds the cached style only when none
 * exists, and InternalRefreshBrick pushes the current text, type and options into that object.
 * Import maps settings from older report XML that carries a CustomField child.
 */
using System;
using System.Drawing;
using TalleRen.Rendering;
using TalleRen.Serialization;
using C1.Util;
using C1.Document.Serialization;
using C1.Document;
using GrapeCity.Documents.Barcode;
using System.ComponentModel;
using C1.Interop;

namespace TalleRen
{
  #region BarCodeField
  /// <summary>
    /// Represents a barcode field in a report layout.
    /// </summary>
  public class BarCodeField : FieldBase, INotify
  {
    private C1.Document.BarCodeEnum _BarCode = C1.Document.BarCodeEnum.Qrcode;
    private C1.Document.BarcodeOptions _BarcodeOptions;
    private ScriptStringValue _Text;
    private PictureAlignEnum _Align;
    private FontHolder _Font;
    private Color _ForeColor = Color.Black;

    public BarCodeField() : base()
    {
      // The options object is owned for the field's lifetime; setting Notify to this routes its
      // edits through INotify.ChangeValue.
      _BarcodeOptions = new C1.Document.BarcodeOptions();
      _BarcodeOptions.Notify = this;
      _Text = new ScriptStringValue() { Owner = this };
      _ForeColor = _ForeColorDefault;
      // Created with no parent font; the ParentReport setter later links it to the report's font.
      _Font = new FontHolder(null);
      // Font edits reach _OnChildPropertyChanged, which notifies and resets the style.
      _Font.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_OnChildPropertyChanged);
    }

    //------------------------------------------------------------------------
    #region ** persistance
    // serialization

    private readonly static Color _ForeColorDefault = C1Colors.Black;

    /// <summary>
    /// ShouldSerializeX and ResetX private methods follow the System.ComponentModel naming
    /// convention that designers find by reflection.
    /// </summary>
    private bool ShouldSerializeFont()
    {
      return _Font.ShouldSerialize();
    }

    private bool ShouldSerializeBarcodeOptions()
    {
      return _BarcodeOptions.ShouldSerialize();
    }

    private void ResetBarcodeOptions()
    {
      _BarcodeOptions.Reset();
    }

    /// <summary>
    /// Returns the single static table, so all BarCodeField instances share one set of
    /// registrations.
    /// </summary>
    protected override IC1PropsTable GetPropsTable()
    {
      return _propsTable;
    }

    /// <summary>
    /// The string constants double as the persisted property names used by both the writer and
    /// reader lambdas.
    /// </summary>
    private class BarCodePropsTable : PropsTable<BarCodeField>
    {
      private const string _Text = "Text";
      private const string _BarCodeType = "BarCodeType";
      private const string _BarcodeOptions = "BarcodeOptions";
      private const string _Align = "Align";
      private const string _Font = "Font";
      private const string _ForeColor = "ForeColor";

      public BarCodePropsTable()
        : base()
      {
        // Text
        RegisterProp(_Text, (w, o) =>
        {
          // Text is written only when it reports something to save; the reader fills the existing
          // object instead of replacing it, so its Owner stays set.
          if (o._Text.ShouldSerialize(null)) w.WriteObject(_Text, o._Text);
        }, (r, o) =>
        {
          r.ReadObject(o._Text);
        });
        // BarCode
        RegisterProp(_BarCodeType, (w, o) =>
        {
          w.WriteEnum(_BarCodeType, o._BarCode, _BarCodeDefault);
        }, (r, o) =>
        {
          // Reads straight into the field, bypassing the setter, so loading raises no notification
          // and resets no style.
          o._BarCode = r.ReadEnum<C1.Document.BarCodeEnum>();
        });
        // BarcodeOptions
        RegisterProp(_BarcodeOptions, (w, o) =>
        {
          if (o._BarcodeOptions.ShouldSerialize())
          {
            w.WriteObject(_BarcodeOptions, o._BarcodeOptions);
          }
        }, (r, o) =>
        {
          // Reading into the existing instance keeps its Notify link to this field.
          r.ReadObject(o._BarcodeOptions);
        });
        // Align
        RegisterProp(_Align, (w, o) =>
        {
          w.WriteEnum(_Align, o._Align, PictureAlignEnum.LeftTop);
        }, (r, o) =>
        {
          o._Align = r.ReadEnum<PictureAlignEnum>();
        });
        // Font
        RegisterProp(_Font, (w, o) =>
        {
          if (o.ShouldSerializeFont()) w.WriteFont(_Font, o._Font);
        }, (r, o) =>
        {
          // ReadFont fills the existing holder, so the PropertyChanged subscription made in the
          // constructor survives loading.
          r.ReadFont(o._Font);
        });
        // ForeColor
        RegisterProp(_ForeColor, (w, o) =>
        {
          w.WriteColor(_ForeColor, o._ForeColor, _ForeColorDefault);
        }, (r, o) =>
        {
          o._ForeColor = r.ReadColor();
        });
      }

    }
    #endregion ** persistance

    //------------------------------------------------------------------------
    #region ** object model
    // Declaration of additional public and protected instance properties, events and methods.

    private const C1.Document.BarCodeEnum _BarCodeDefault = C1.Document.BarCodeEnum.Qrcode;
    private const PictureAlignEnum _PictureAlignDefault = PictureAlignEnum.LeftTop;
    /// <summary>
    /// DefaultValue attribute arguments must be constants and a Color cannot be one, so the
    /// attribute gets the color by name.
    /// </summary>
    private const string _ForeColorDefaultName = "Black";
    private static readonly BarCodePropsTable _propsTable = new BarCodePropsTable();

    public override FlexReport ParentReport
    {
      get
      {
        return base.ParentReport;
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      set
      {
        // When the report is null the font holder's parent also becomes null.
        base.ParentReport = value;
        _Font.Parent = value?.Font;
      }
    }

    private void ResetFont()
    {
      _Font.Reset();
    }

    /// <summary>
    /// Gets or sets the type of barcode.
    /// </summary>
    [DefaultValue(C1.Document.BarCodeEnum.Qrcode), C1Category("Data"), C1Description("BarCodeField.BarCode", "The type of barcode.")]
    public C1.Document.BarCodeEnum BarCode
    {
      get { return _BarCode; }

      set
      {
        // Returning on an equal value avoids a change notification that reports nothing new.
        if (_BarCode == value)
          return;

        _BarCode = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets a holder for additional barcode options.
    /// </summary>
    [C1Category("Behavior"), C1Description("BarCodeField.BarcodeOptions", "Additional barcode options.")]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public C1.Document.BarcodeOptions BarcodeOptions
    {
      // Read-only; callers edit the returned object, which notifies this field through INotify.
      get { return _BarcodeOptions; }
    }

    /// <summary>
    /// Gets or sets the text or expression that is encoded by the barcode.
    /// </summary>
    [C1Category("Data")]
    [C1Description("BarCodeField.Text", "Text or expression yielding the text encoded by the barcode.")]
    public ScriptStringValue Text
    {
      get
      {
        return _Text;
      }

      set
      {
        // Assigning the same instance does nothing; otherwise SetProp copies into the existing
        // _Text, and a notification follows only when SetProp reports a change.
        if (ReferenceEquals(_Text, value))
          return;

        if (_Text.SetProp(value))
          OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets the position of the barcode image within the field.
    /// </summary>
    [DefaultValue(PictureAlignEnum.LeftTop), C1Category("Appearance"), C1Description("BarCodeField.Align", "Determines how the barcode image is aligned within the field area.")]
    public PictureAlignEnum Align
    {
      get
      {
        return _Align;
      }

      set
      {
        if (_Align == value)
          return;

        _Align = value;
        // Alignment is part of BarCodeStyleKey, so the cached style has to be rebuilt.
        ResetStyle();
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets the text font.
    /// </summary>
    [C1Category("Appearance"), C1Description("BarCodeField.Font", "The text font.")]
    public FontHolder Font
    {
      get { return _Font; }

      set
      {
        // Copies into the existing holder; a false result means nothing changed, so no style reset
        // or notification follows.
        if (!_Font.AssignFrom(value))
          return;

        ResetStyle();
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets the foreground color.
    /// </summary>
    [DefaultValue(typeof(Color), _ForeColorDefaultName), C1Category("Appearance"), C1Description("BarCodeField.ForeColor", "The foreground color.")]
    public Color ForeColor
    {
      get { return _ForeColor; }
      set
      {
        if (this._ForeColor == value)
          return;

        _ForeColor = value;
        ResetStyle();
        OnPropertyChanged();
      }
    }
    #endregion ** object model

    //------------------------------------------------------------------------
    #region ** overrides

    public override void AssignFrom(ReportObject source, bool assignName)
    {
      // A source that is not a BarCodeField contributes only the base state.
      base.AssignFrom(source, assignName);

      var src = source as BarCodeField;
      if (src == null)
        return;

      // Fields are assigned directly, so this copy raises no per-property notifications; font,
      // options and text are copied into the existing instances, keeping their subscriptions and
      // owner.
      _BarCode = src._BarCode;
      _ForeColor = src._ForeColor;
      _Align = src._Align;
      _Font.AssignFrom(src._Font);
      _BarcodeOptions.AssignFrom(src._BarcodeOptions);
      _Text.SetProp(src._Text);
    }

    /// <summary>
    /// Serves as the style cache key: equal keys share one built style.
    /// </summary>
    internal class BarCodeStyleKey : FieldBase.StyleKey
    {
      public PictureAlignEnum Align;
      public byte[] FontData;
      public C1.Util.Font FontSpec;
      public Color ForeColor;

      public override void BuildStyle(C1.Document.Style style)
      {
        base.BuildStyle(style);

        ImageAlignHorzEnum alignHorz;
        ImageAlignVertEnum alignVert;
        Utils.PictureAlignToDocAlign(Align, out alignHorz, out alignVert);
        // No splitting or stretching is allowed, so the barcode image keeps its own size inside
        // the field.
        style.ImageAlign = new ImageAlign(alignHorz, alignVert, splitLeft: false, splitRight: false, splitTop: false, splitBottom: false, stretch: false);
        style.ForeColor = ForeColor;
        StyleKeyBase.ApplyFont(FontSpec, style, FontData);
      }

      public override bool Equals(object obj)
      {
        var styleKey = obj as BarCodeStyleKey;
        if (styleKey == null)
          return false;

        // This must stay consistent with GetHashCode. Both compare the base key, FontSpec, Align
        // and ForeColor, and colors are compared with AreColorsEqual.
        return base.Equals(obj) && Align == styleKey.Align
          && FontSpec.Equals(styleKey.FontSpec)
          && (C1Colors.AreColorsEqual(ForeColor, styleKey.ForeColor));
      }

      public override int GetHashCode()
      {
        // Combines the parts with XOR, using the color's ARGB value as an integer.
        return base.GetHashCode() ^ FontSpec.GetHashCode() ^ (int)Align ^ ForeColor.ToArgb();
      }
    }

    /// <summary>
    /// Any child change both notifies listeners and drops the cached style.
    /// </summary>
    private void _OnChildPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      OnPropertyChanged();
      ResetStyle();
    }

    private void EnsureStyleCacheKey()
    {
      // The key starts from the base field state, then adds alignment, font and color before the
      // cache builds the style.
      var key = new BarCodeStyleKey();
      BuildStyleKey(key);
      key.Align = this.Align;
      // Skipped when the field has no report; it runs before _fontData is read so that data set by
      // AssignFontData is picked up.
      ParentReport?.AssignFontData(Font, _Text?.ToString());
      // FontData may be null. Equals and GetHashCode ignore it and compare only FontSpec, Align
      // and ForeColor beyond the base key.
      key.FontData = Font._fontData?.Data;
      key.FontSpec = Font.Font;
      key.ForeColor = this.ForeColor;
      m_StyleCache.BuildStyle(key);
    }

    protected override FieldBrickBase InternalBuildBrick(SubSectionBrick subSectionBrick)
    {
      // The context holds the render object and its fragment together.
      var brick = new BarCodeRenderContext(this);
      brick.BarCode = new C1.Document.RenderBarCode();
      brick.BarCodeFragment = new C1.Document.RenderBarCodeFragment(brick.BarCode);

      // Both the object and its fragment go into the subsection's trees so they take part in its
      // layout.
      subSectionBrick.RenderObject.ChildObjects.Add(brick.BarCode);
      subSectionBrick.RenderFragment.ChildFragments.Add(brick.BarCodeFragment);

      // Splitting is disabled in both directions, so the barcode is never divided across a break.
      brick.SplitHorzBehavior = SplitBehavior.Never;
      brick.SplitVertBehavior = SplitBehavior.Never;

      var renderBarCode = brick.BarCode;
      renderBarCode.Text = _Text.Value;

      // The style is built only when the cache holds none; later bricks reuse it.
      if (m_StyleCache.Style == null)
      {
        EnsureStyleCacheKey();
      }

      // Parenting to the cached style lets the render object inherit alignment, color and font.
      renderBarCode.Style.Parents = m_StyleCache.Style;
      brick.Bounds = m_RenderBounds;
      return brick;
    }

    protected override void InternalRefreshBrick(FieldBrickBase brick)
    {
      if (m_StyleCache.Style == null)
      {
        EnsureStyleCacheKey();
        // The brick is re-parented only when a new style was just built.
        brick.RenderObject.Style.Parents = m_StyleCache.Style;
      }

      // The cast relies on InternalBuildBrick having created a RenderBarCode as the brick's render
      // object.
      var renderBarCode = (C1.Document.RenderBarCode)brick.RenderObject;
      renderBarCode.Text = _Text.Value;
      renderBarCode.BarCodeType = BarCode;
      // Options are copied on every refresh, so edits made since the brick was built are applied.
      renderBarCode.Options.AssignFrom(BarcodeOptions);
    }

    /// <summary>
    /// @see:TalleRen.FieldBase.BeforeRender()
    /// </summary>
    protected internal override void BeforeRender()
    {
      base.BeforeRender();
    }

    /// <summary>
    /// @see:TalleRen.FieldBase.AfterRender()
    /// </summary>
    protected internal override void AfterRender()
    {
      base.AfterRender();
      // Text is deinitialized after each render; ResetState separately clears its value.
      _Text.Deinit();
    }

    /// <summary>
    /// @see:TalleRen.FieldBase.ResetState()
    /// </summary>
    protected internal override void ResetState()
    {
      base.ResetState();
      _Text.ResetValue();
    }

    /// <summary>
    /// A null dimension means unconstrained; for example GetContentAutoHeight(200) measures with
    /// width 200 and height null and returns only the height.
    /// </summary>
    protected override double GetContentAutoHeight(double width)
    {
      GetAutoSize(width, null, out var autoWidth, out var autoHeight);
      return autoHeight;
    }

    protected override double GetContentAutoWidth(double height)
    {
      GetAutoSize(null, height, out var autoWidth, out var autoHeight);
      return autoWidth;
    }

    protected override void GetContentAutoSize(out double autoWidth, out double autoHeight)
    {
      GetAutoSize(width: null, height: null, out autoWidth, out autoHeight);
    }

    private void GetAutoSize(double? width, double? height, out double autoWidth, out double autoHeight )
    {
      // Measurement uses the current text value, barcode type, a text format derived from the
      // font, and the options.
      MeasureBarcode(this.Text.Value, this.BarCode, GetTextFormat(this.Font), this.BarcodeOptions, width, height, out autoWidth, out autoHeight);
    }

    /// <summary>
    /// Supports the INotify interface by providing a notification mechanism for changes.
    /// </summary>
    void INotify.ChangeValue(object state)
    {
      // Called by the options object through the Notify link set in the constructor.
      OnPropertyChanged();
    }
    #endregion ** overrides

    /// <summary>
    /// Provides richer support for importing old deserialized reports.
    /// </summary>
    /// <param name="node"></param>
    protected internal override void Import(XmlNodeWrapperBase node)
    {
      base.Import(node);

 
      var customField = node.SelectSingleNode("CustomField");
      // Nodes without CustomField keep only what the base import read.
      if (customField == null) return;
      // Any imported node that has a CustomField child becomes Qrcode, and the QR settings below
      // are copied into the options.
      _BarCode = C1.Document.BarCodeEnum.Qrcode;
      // With Calculated true the old Text becomes an expression; otherwise it is stored as a
      // literal value.
      if (Legacy.Utils.ReadBool(node, "Calculated", false))
        _Text.Expression = Legacy.Utils.ReadString(node, "Text", null);
      else
        _Text.Value = Legacy.Utils.ReadString(node, "Text", null);
      // A missing PictureAlign imports as CenterMiddle, not the LeftTop default used elsewhere.
      _Align = Legacy.Utils.ReadEnum(node, "PictureAlign", PictureAlignEnum.CenterMiddle);

      // The old C1.SymbolSize was supposed to define a size in points per pixel. However, it couldn't define a size under a point.
      // But C1.BarCodeModuleSize defines pixels per 1/100th of an inch. So that's why you need to divide the old size by 72.
      int symbolSize = Legacy.Utils.ReadInt(customField, "SymbolSize", 3);
      // With the default of 3, 3 points become 3/72, about 0.0417 inch.
      _BarcodeOptions.SizeOptions.ModuleSize = C1.Document.Unit.Convert(symbolSize, UnitTypeEnum.Point, UnitTypeEnum.Inch);

      int codeVersion = Legacy.Utils.ReadInt(customField, "CodeVersion", 0);
      // A CodeVersion of 0 becomes -1; any other value, such as 5, passes through unchanged.
      _BarcodeOptions.QRCode.Version = codeVersion == 0 ? -1 : codeVersion;

      // The stored integer is cast straight to the enum, with 0 when the attribute is absent.
      _BarcodeOptions.QRCode.ErrorLevel = (QRCodeErrorLevel)(Legacy.Utils.ReadInt(customField, "ErrorCorrectionLevel", 0));
    }
  }
  #endregion BarCodeField
}
