/*
 * Holds the settings of one report watermark or overlay, which is either a picture or a text, and
 * turns them into a render fragment for a page. Every property setter compares the old and new
 * value, clears the cached style when the value affects appearance, and tells the owning report
 * that its definition changed. Rendering depends on shared state: RebuildStyle must create
 * styleCache before RenderWatermark runs on a page that has a picture or text. The first page then
 * registers the image and builds the style, and later pages reuse both. Persistence goes through a
 * static table of named reader and writer pairs.
 */
using System.Linq;
using C1.Document;
using C1.Document.Serialization;

namespace TalleRen
{
  using System;
  using TalleRen.Rendering;
  using TalleRen.Serialization;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Drawing;

  /// <summary>
  /// Represents a watermark or overlay in a report definition.
  /// </summary>
  public class Watermark : IC1Serializable
  {
    /// <summary>
    /// Defaults shared by the field initializers, Reset, ShouldSerialize and the serialization
    /// table, where they are passed as the default argument of each writer call.
    /// </summary>
    const WatermarkVisibility _visibilityDef = WatermarkVisibility.AllPages;
    const PictureScaleEnum _pictureScaleDef = PictureScaleEnum.Clip;
    const PictureAlignEnum _pictureAlignDef = PictureAlignEnum.CenterMiddle;
    const FieldAlignEnum _alignDef = FieldAlignEnum.CenterMiddle;
    /// <summary>
    /// The DefaultValue attribute on ForeColor needs a constant, and a Color cannot be const, so
    /// the color is also named here by string.
    /// </summary>
    const string _foreColorDefName = "Black";
    static readonly Color _foreColorDef = C1.Interop.C1Colors.Black;
    const float _textAngleDef = 0;
    const bool _wordWrapDef = true;
    /// <summary>
    /// Line spacing in percent; 100 means normal spacing.
    /// </summary>
    const double _lineSpacingDef = 100.0;
    const WritingMode _writingModeDef = default(WritingMode);
    const TextFitMode _textFitModeDef = TextFitMode.None;
    const double _opacityDef = 1.0;

    /// <summary>
    /// Owning report; OnChanged, RebuildStyle, Picture and rendering all use it, and the
    /// constructor does not check it for null.
    /// </summary>
    FlexReport _owner;
    internal WatermarkVisibility visibility = _visibilityDef;
    internal PictureHolder picture;
    internal PictureAlignEnum pictureAlignment = _pictureAlignDef;
    internal PictureScaleEnum pictureScale = _pictureScaleDef;
    string _text;
    internal FieldAlignEnum alignment = _alignDef;
    internal Color foreColor = _foreColorDef;
    float _textAngle = _textAngleDef;
    FontHolder _font;
    double _lineSpacing = _lineSpacingDef;
    WritingMode _writingMode = _writingModeDef;
    TextFitMode _textFitMode = _textFitModeDef;
    bool _wordWrap = _wordWrapDef;
    double _opacity = _opacityDef;
    /// <summary>
    /// Dictionary image registered with the owner on the first rendered page and reused for later
    /// pages; it is set to null when the picture changes or the style is rebuilt or cleared, so the
    /// next render registers it again.
    /// </summary>
    internal DictionaryImage renderedImage;
    /// <summary>
    /// Stays null until RebuildStyle runs; RenderWatermark reads its Style without a null check.
    /// </summary>
    internal StyleCache styleCache;

    /// <summary>
    /// One table for all instances; it holds only delegates, and each delegate takes the watermark
    /// instance as an argument.
    /// </summary>
    static readonly WatermarkPropsTable _pt = new WatermarkPropsTable();

    internal Watermark(FlexReport owner)
    {
      _owner = owner;
      // The holder is kept for the lifetime of this object and later changed in place, so this one
      // subscription stays valid and nested font edits reach OnFontChanged.
      _font = new FontHolder(null);
      _font.PropertyChanged += OnFontChanged;
    }

    /// <summary>
    /// Handles both font change events and direct calls from the Font setter: it drops the cached
    /// text style and then notifies the owner.
    /// </summary>
    internal virtual void OnFontChanged(object sender, PropertyChangedEventArgs e)
    {
      ResetStyleCache();
      OnChanged();
    }

    private void OnChanged()
    {
      _owner.OnReportDefinitionChanged();
    }

    //returns a copy of the specified color with adjusted by opacity alpha channel
    private Color OpacizeColor(Color src)
    {
      // At opacity 1.0 the color is returned unchanged; otherwise only alpha is scaled, e.g. A=255
      // with Opacity 0.5 gives Math.Round(127.5) = 128. Only the text branch of rendering calls
      // this, so pictures ignore opacity.
      return Opacity == 1.0
          ? src
          : C1.Interop.C1Colors.FromArgb((byte)Math.Round(src.A * Opacity), src.R, src.G, src.B);
    }

    internal virtual void RebuildStyle()
    {
      // A fresh cache is created over the render document's style children on every rebuild, and
      // the image reference is dropped so it is registered again for this document.
      styleCache = new StyleCache(_owner.RenderDocument.Style.Children);
      renderedImage = null;
    }

    internal virtual void ClearStyle()
    {
      styleCache = null;
      renderedImage = null;
    }

    internal virtual void ResetStyleCache()
    {
      // Setters can run before RebuildStyle or after ClearStyle, when there is no cache to reset.
      if (styleCache != null)
      {
        styleCache.ResetStyle();
      }
    }

    /// <summary>
    /// Returns null when the watermark is hidden for this page or has nothing to draw. A picture
    /// with an image takes priority over text, so text is used only when there is no picture or its
    /// Image is null.
    /// </summary>
    internal RenderFragment RenderWatermark(C1Page page, string imgKey)
    {
      // PageIndex is zero-based. AllPages passes all three checks, AllButFirstPage skips index 0,
      // and FirstPage keeps only index 0.
      if (visibility == WatermarkVisibility.Hidden)
        return null;
      if (visibility == WatermarkVisibility.AllButFirstPage && page.PageIndex == 0)
        return null;
      if (visibility == WatermarkVisibility.FirstPage && page.PageIndex > 0)
        return null;

      RenderObject ro = null;
      RenderFragment rf = null;
      if (picture != null && picture.Image != null)
      {
        // With Hide scaling, rf stays null and the method returns null; it does not fall back to
        // the text, even if text is set.
        if (pictureScale != PictureScaleEnum.Hide)
        {
          // imgKey is used only when the image is first registered; later calls reuse the existing
          // name regardless of the key passed.
          if (renderedImage == null)
          {
            renderedImage = _owner.AddDictionaryImage(imgKey);
            renderedImage.Image = picture.Image;
          }
          ro = new RenderImage();
          rf = new RenderImageFragment((RenderImage)ro);
          ((RenderImage)ro).ImageName = renderedImage.Name;
          // The style is built only when the cache holds none, so pages after the first share the
          // style built on the first page.
          if (styleCache.Style == null)
          {
            var key = new PictureStyleKey()
            {
              PictureAlignment = this.PictureAlign,
              PictureScaling = this.PictureScale
            };
            styleCache.BuildStyle(key);
          }
        }
      }
      else if (!string.IsNullOrEmpty(_text))
      {
        ro = new RenderValue();
        rf = new RenderValueFragment((RenderValue)ro);
        ((RenderValue)ro).Value = _text;
        if (styleCache.Style == null)
        {
          var key = new TextStyleKey();
          // One field alignment value is split into separate horizontal and vertical document
          // alignments.
          Utils.FieldAlignEnumToDocAlign(this.alignment, null, out key.HorzAlign, out key.VertAlign);
          // Opacity is applied by folding it into the alpha channel of the text color.
          key.ForeColor7 = OpacizeColor(this.ForeColor);
          // The owner is asked to prepare font data for this font and text before the key reads
          // _fontData.
          _owner?.AssignFontData(this.Font, this.Text);
          key.FontData = this.Font._fontData?.Data;
          key.FontInfo = this.Font.Font;
          key.TextAngle4 = this.TextAngle;
          key.LineSpacing4 = this.LineSpacing;
          key.WordWrap4 = this.WordWrap;
          key.WritingDirection = this.WritingMode;
          key.FitMode = this._textFitMode;
          styleCache.BuildStyle(key);
        }
      }
      // Both branches leave ro and rf set together, so ro is non-null here.
      if (rf != null)
      {
        // The object's own style only inherits from the cached style, so many fragments can share
        // it.
        ro.Style.Parents = styleCache.Style;
        // Bounds cover the page inside its margins, e.g. FullWidth 8.5 with left and right margins
        // of 1 gives X 1 and width 6.5.
        rf.Bounds = new C1.Interop.Rect(page.Margins.Left, page.Margins.Top,
            page.FullWidth - page.Margins.Left - page.Margins.Right,
            page.FullHeight - page.Margins.Top - page.Margins.Bottom);
      }
      return rf;
    }

    /// <summary>
    /// ShouldSerializePicture and ResetPicture, like the font pair below, follow the component
    /// model naming pattern that property descriptors find by reflection for properties without a
    /// DefaultValue attribute.
    /// </summary>
    bool ShouldSerializePicture()
    {
      return picture != null && picture.ShouldSerialize();
    }

    void ResetPicture()
    {
      picture = null;
    }

    bool ShouldSerializeFont()
    {
      return _font.ShouldSerialize();
    }

    void ResetFont()
    {
      _font.Reset();
    }

    /// <summary>
    /// A picture that reports itself serializable always makes this true. Otherwise the result is
    /// false only when every setting checked in the condition below equals its default.
    /// </summary>
    internal bool ShouldSerialize()
    {
      if (picture == null || !picture.ShouldSerialize())
      {
        if (visibility == _visibilityDef && pictureScale == _pictureScaleDef &&
          pictureAlignment == _pictureAlignDef && string.IsNullOrEmpty(_text) &&
          alignment == _alignDef && foreColor == _foreColorDef && _textAngle == _textAngleDef
          && !ShouldSerializeFont() && _lineSpacing == _lineSpacingDef && _writingMode == _writingModeDef
          && _textFitMode == _textFitModeDef && _opacity == _opacityDef)
          return false;
      }
      return true;
    }

    void IC1Serializable.Serialize(C1WriterBase writer)
    {
      // Reading and writing are delegated to the shared property table, which accesses the fields
      // directly and so raises no change notification.
      _pt.Serialize(writer, this);
    }

    void IC1Serializable.Deserialize(C1ReaderBase reader)
    {
      _pt.Deserialize(reader, this);
    }

    /// <summary>
    /// Does nothing; all properties are read through Deserialize and the table.
    /// </summary>
    void IC1Serializable.ReadProp(C1ReaderBase reader)
    {
      //NOP
    }

    /// <summary>
    /// Returns a string that represents the current watermark or overlay.
    /// </summary>
    public override string ToString()
    {
      // The same priority as rendering: a serializable picture first, then non-empty text, then
      // the "none" placeholder.
      if (picture != null && picture.ShouldSerialize())
        return picture.ToString();
      if (!string.IsNullOrEmpty(_text))
        return _text;
      return Strings.GetNoneInBrackets();
    }


    /// <summary>
    /// Copies properties of the given watermark or overlay to this one.
    /// </summary>
    /// <param name="source">The watermark or overlay to copy properties from.</param>
    public void AssignFrom(Watermark source)
    {
      // Copies settings only. The owner, renderedImage and styleCache are left as they are, and
      // the style cache is not reset; no change notification is raised.
      visibility = source.visibility;
      // Passed by ref so Assign can replace or clear this object's holder based on the source's
      // holder.
      PictureHolder.Assign(ref picture, source.picture);
      pictureAlignment = source.pictureAlignment;
      pictureScale = source.pictureScale;
      _text = source._text;
      alignment = source.alignment;
      foreColor = source.foreColor;
      _textAngle = source._textAngle;
      // The font is copied into the existing holder, so the constructor's PropertyChanged
      // subscription stays attached.
      _font.AssignFrom(source._font);
      _lineSpacing = source._lineSpacing;
      _writingMode = source._writingMode;
      _textFitMode = source._textFitMode;
      _wordWrap = source._wordWrap;
      _opacity = source._opacity;
    }

    /// <summary>
    /// Resets this watermark or overlay to its default state.
    /// </summary>
    public void Reset()
    {
      // Like AssignFrom, this writes fields directly and raises no change notification.
      visibility = _visibilityDef;
      picture = null;
      pictureAlignment = _pictureAlignDef;
      pictureScale = _pictureScaleDef;
      _text = null;
      alignment = _alignDef;
      foreColor = _foreColorDef;
      _textAngle = _textAngleDef;
      // Reset in place rather than replaced, keeping the event subscription.
      _font.Reset();
      _lineSpacing = _lineSpacingDef;
      _writingMode = _writingModeDef;
      _textFitMode = _textFitModeDef;
      _wordWrap = _wordWrapDef;
      _opacity = _opacityDef;
    }

    #region properties

    /// <summary>
    /// Gets or sets the visibility of the watermark or overlay. Indicates on which pages this watermark or overlay is visible.
    /// </summary>
    [DefaultValue(_visibilityDef)]
    [C1Category("Behavior")]
    [C1Description("Watermark.Visibility", "Specifies on which pages this watermark or overlay is visible.")]
    public WatermarkVisibility Visibility
    {
      get
      {
        return visibility;
      }
      set
      {
        // Visibility only decides whether a page gets a fragment, so unlike the appearance setters
        // it does not reset the style cache.
        if (visibility == value)
          return;
        visibility = value;
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the picture to display.
    /// </summary>
    [C1Category("Image")]
    [C1Description("Watermark.Picture", "The picture shown by this watermark or overlay. If not empty, Text is ignored.")]
    public object Picture
    {
      get
      {
        return picture;
      }
      set
      {
        // Equal values are ignored. Otherwise the value is wrapped by FromObject with the owner's
        // base path, and the image is dropped so the next render registers the new one.
        if (PictureHolder.IsSameAs(picture, value))
          return;
        picture = PictureHolder.FromObject(value, FlexReport.GetActualBasePath(_owner));
        renderedImage = null;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the alignment of the picture within a page.
    /// </summary>
    [DefaultValue(_pictureAlignDef)]
    [C1Category("Image")]
    [C1Description("Watermark.PictureAlign", "The alignment of Picture within a page.")]
    public PictureAlignEnum PictureAlign
    {
      get
      {
        return pictureAlignment;
      }
      set
      {
        if (pictureAlignment == value)
          return;
        pictureAlignment = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets how the picture is scaled when displayed.
    /// </summary>
    [DefaultValue(_pictureScaleDef)]
    [C1Category("Image")]
    [C1Description("Watermark.PictureScale", "Specifies how Picture is scaled within a page.")]
    public PictureScaleEnum PictureScale
    {
      get
      {
        return pictureScale;
      }
      set
      {
        if (pictureScale == value)
          return;
        pictureScale = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the text to draw.
    /// </summary>
    [DefaultValue(null)]
    [C1Category("Text")]
    [C1Description("Watermark.Text", "The text shown by this watermark or overlay. Ignored if Picture is specified.")]
    public string Text
    {
      get
      {
        return _text;
      }
      set
      {
        if (_text == value)
          return;
        _text = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the writing mode.
    /// </summary>
    [DefaultValue(_writingModeDef)]
    [C1Category("Text")]
    [C1Description("Watermark.WritingMode", "Specifies the text writing mode.")]
    public WritingMode WritingMode
    {
      get
      {
        return _writingMode;
      }
      set
      {
        if (_writingMode == value)
        {
          return;
        }
        _writingMode = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the text alignment within a page.
    /// </summary>
    [DefaultValue(_alignDef)]
    [C1Category("Text")]
    [C1Description("Watermark.Align", "The alignment of Text within a page.")]
    public FieldAlignEnum Align
    {
      get
      {
        return alignment;
      }
      set
      {
        if (alignment == value)
          return;
        alignment = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the text color.
    /// </summary>
    [DefaultValue(typeof(Color), _foreColorDefName)]
    [C1Category("Text")]
    [C1Description("Watermark.ForeColor", "The text color.")]
    public Color ForeColor
    {
      get
      {
        return foreColor;
      }
      set
      {
        if (foreColor == value)
          return;
        foreColor = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the text rotation angle.
    /// </summary>
    [DefaultValue(_textAngleDef)]
    [C1Category("Text")]
    [C1Description("Watermark.TextAngle", "The text rotation angle, in degrees counterclockwise.")]
    public float TextAngle
    {
      get
      {
        return _textAngle;
      }
      set
      {
        if (_textAngle == value)
          return;
        _textAngle = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the text flow within a page bounds.
    /// </summary>
    [DefaultValue(_wordWrapDef)]
    [C1Category("Text")]
    [C1Description("Watermark.WordWrap", "Indicates whether automatic word wrapping is on.")]
    public bool WordWrap
    {
      get
      {
        return _wordWrap;
      }
      set
      {
        if (_wordWrap == value)
          return;
        _wordWrap = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the text font.
    /// </summary>
    [C1Category("Text")]
    [C1Description("Watermark.Font", "The text font.")]
    public FontHolder Font
    {
      get
      {
        return _font;
      }
      set
      {
        // The value is copied into the existing holder; a false result from AssignFrom ends the
        // setter without notification.
        if (!_font.AssignFrom(value))
          return;
        OnFontChanged(_font, new PropertyChangedEventArgs(nameof(Font)));
      }
    }

    /// <summary>
    /// Gets or sets the line spacing.
    /// </summary>
    [DefaultValue(_lineSpacingDef)]
    [C1Category("Text")]
    [C1Description("Watermark.LineSpacing", "The text line spacing, in percent. The default (100) corresponds to normal line spacing.")]
    public double LineSpacing
    {
      get
      {
        return _lineSpacing;
      }
      set
      {
        if (_lineSpacing == value)
          return;
        _lineSpacing = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets the text fit mode.
    /// </summary>
    [DefaultValue(_textFitModeDef)]
    [C1Category("Text")]
    [C1Description("Watermark.TextFitMode", "Specifies how text fits in page bounds. If this is not None, WordWrap is ignored.")]
    public TextFitMode TextFitMode
    {
      get
      {
        return this._textFitMode;
      }

      set
      {
        if (this._textFitMode == value)
          return;

        _textFitMode = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    /// <summary>
    /// Gets or sets watermark opacity.
    /// </summary>
    [DefaultValue(_opacityDef)]
    [C1Category("Behavior")]
    [C1Description("Watermark.Opacity", "Specifies the opacity of this watermark or overlay, from 0 (transparent) to 1 (opaque). This property works only for text watermaks or overlays.")]
    public double Opacity
    {
      get
      {
        return _opacity;
      }
      set
      {
        if (_opacity == value)
          return;
        // The equality check runs first, and then the range 0 to 1 inclusive is enforced; an
        // out-of-range value throws and leaves the old opacity in place.
        if (value < 0.0 || value > 1.0)
          throw new ArgumentException();
        _opacity = value;
        ResetStyleCache();
        OnChanged();
      }
    }

    #endregion

    #region serialization table

    /// <summary>
    /// Each registered property pairs a writer delegate and a reader delegate under the name used
    /// in the serialized form.
    /// </summary>
    private class WatermarkPropsTable : C1PropsTable<Watermark>
    {
      public const string Visibility2 = "Visibility";
      public const string Picture2 = "Picture";
      public const string PictureScale2 = "PictureScale";
      public const string PictureAlign2 = "PictureAlign";
      public const string Text5 = "Text";
      public const string Align4 = "Align";
      public const string ForeColor6 = "ForeColor";
      public const string TextAngle3 = "TextAngle";
      public const string Font4 = "Font";
      public const string LineSpacing3 = "LineSpacing";
      public const string WritingMode3 = "WritingMode";
      public const string TextFitMode3 = "TextFitMode";
      public const string WordWrap3 = "WordWrap";
      public const string Opacity2 = "Opacity";

      public WatermarkPropsTable()
      {
        RegisterProp(
          Visibility2,
          (w, o) => w.WriteEnum(Visibility2, o.visibility, _visibilityDef),
          (r, o) => o.visibility = r.ReadEnum<WatermarkVisibility>());
        // The picture is written only when a holder exists. Reading always creates a fresh holder
        // and fills it from the reader.
        RegisterProp(
          Picture2,
          (w, o) => { if (o.picture != null) w.WriteObject(Picture2, o.picture); },
          (r, o) => { o.picture = new PictureHolder(); r.ReadObject(o.picture); });
        RegisterProp(
          PictureAlign2,
          (w, o) => w.WriteEnum(PictureAlign2, o.pictureAlignment, _pictureAlignDef),
          (r, o) => o.pictureAlignment = r.ReadEnum<PictureAlignEnum>());
        RegisterProp(
          PictureScale2,
          (w, o) => w.WriteEnum(PictureScale2, o.pictureScale, _pictureScaleDef),
          (r, o) => o.pictureScale = r.ReadEnum<PictureScaleEnum>());
        // Null and empty text are both skipped when writing, so after reading, either one comes
        // back as the field's current value.
        RegisterProp(
          Text5,
          (w, o) => w.WriteIfNotNullOrEmpty(Text5, o._text),
          (r, o) => o._text = r.ReadString());
        RegisterProp(
          Align4,
          (w, o) => w.WriteEnum(Align4, o.alignment, _alignDef),
          (r, o) => o.alignment = r.ReadEnum<FieldAlignEnum>());
        RegisterProp(
          ForeColor6,
          (w, o) => w.WriteColor(ForeColor6, o.foreColor, _foreColorDef),
          (r, o) => o.foreColor = r.ReadColor());
        RegisterProp(
          TextAngle3,
          (w, o) => w.WriteFloat(TextAngle3, o._textAngle, _textAngleDef),
          (r, o) => o._textAngle = r.ReadFloat());
        RegisterProp(
          WordWrap3,
          (w, o) => w.WriteBool(WordWrap3, o._wordWrap, _wordWrapDef),
          (r, o) => o._wordWrap = r.ReadBool());
        // The font is read into the existing holder rather than a new one, keeping its change
        // subscription.
        RegisterProp(
          Font4,
          (w, o) => w.WriteFont(Font4, o._font),
          (r, o) => r.ReadFont(o._font));
        RegisterProp(
          LineSpacing3,
          (w, o) => w.WriteDouble(LineSpacing3, o._lineSpacing, _lineSpacingDef),
          (r, o) => o._lineSpacing = r.ReadDouble());
        RegisterProp(
         WritingMode3,
         (w, o) => w.WriteEnum(WritingMode3, o._writingMode, _writingModeDef),
         (r, o) => o._writingMode = r.ReadEnum<WritingMode>());
        RegisterProp(
         TextFitMode3,
         (w, o) => w.WriteEnum(TextFitMode3, o._textFitMode, _textFitModeDef),
         (r, o) => o._textFitMode = r.ReadEnum<TextFitMode>());
        RegisterProp(
          Opacity2,
          (w, o) => w.WriteDouble(Opacity2, o._opacity, _opacityDef),
          (r, o) => o._opacity = r.ReadDouble());
      }
    }

    #endregion

    /// <summary>
    /// Cache key for picture styles; Equals and GetHashCode decide when StyleCache can reuse a
    /// built style.
    /// </summary>
    private class PictureStyleKey : StyleKeyBase
    {
      public PictureAlignEnum PictureAlignment;
      public PictureScaleEnum PictureScaling;

      public override void BuildStyle(Style st)
      {
        // Scaling and alignment together map to a single image alignment value on the style.
        var pa = Utils.PicturePropsToImageAlign(this.PictureScaling, this.PictureAlignment);
        st.ImageAlign = pa;
      }

      public override bool Equals(object obj)
      {
        var other = obj as PictureStyleKey;
        if (other == null)
          return false;
        return
          PictureAlignment == other.PictureAlignment &&
          PictureScaling == other.PictureScaling;
      }

      public override int GetHashCode()
      {
        // XOR lets different pairs share a hash; this only affects hashing, because Equals still
        // compares both fields.
        return (int)PictureAlignment ^ (int)PictureScaling;
      }
    }

    /// <summary>
    /// Cache key holding every text setting that affects the built style, as captured by
    /// RenderWatermark.
    /// </summary>
    private class TextStyleKey : StyleKeyBase
    {
      public AlignHorzEnum HorzAlign;
      public AlignVertEnum VertAlign;
      public float TextAngle4;
      public double LineSpacing4;
      public bool WordWrap4;
      public C1.Document.WritingMode WritingDirection;
      public C1.Document.TextFitMode FitMode;
      public Color ForeColor7;
      public byte[] FontData;
      public C1.Util.Font FontInfo;

      public override void BuildStyle(Style st)
      {
        st.TextAlignHorz = HorzAlign;
        st.TextAlignVert = VertAlign;
        st.WritingMode = WritingDirection;
        st.WordWrap = WordWrap4;
        // The style stores line spacing as float, so the double value is narrowed here.
        st.LineSpacing = (float)LineSpacing4;
        st.TextAngle = TextAngle4;
        st.TextFitMode = this.FitMode;
        st.ForeColor = ForeColor7;
        // The font description and its raw data are both handed to the base class helper.
        ApplyFont(FontInfo, st, FontData);
      }

      /// <summary>
      /// Equality combines the base class comparison with every field below; the FontData array is
      /// not compared in this method.
      /// </summary>
      public override bool Equals(object obj)
      {
        var other = obj as TextStyleKey;
        if (other == null)
          return false;
        return
          base.Equals(obj) &&
          HorzAlign == other.HorzAlign &&
          VertAlign == other.VertAlign &&
          TextAngle4 == other.TextAngle4 &&
          LineSpacing4 == other.LineSpacing4 &&
          WordWrap4 == other.WordWrap4 &&
          WritingDirection == other.WritingDirection &&
          FitMode == other.FitMode &&
          C1.Interop.C1Colors.AreColorsEqual(ForeColor7, other.ForeColor7) &&
          FontInfo.Equals(other.FontInfo);
      }

      public override int GetHashCode()
      {
        // TextAngle4 and LineSpacing4 are truncated to int, so e.g. angles 45.2 and 45.7 both
        // contribute 45; Equals still tells them apart.
        return base.GetHashCode() ^
          (int)HorzAlign ^
          (int)VertAlign ^
          (int)TextAngle4 ^
          (int)LineSpacing4 ^
          (WordWrap4 ? 1 : 0) ^
          (int)WritingDirection ^
          (int)FitMode ^
          ForeColor7.ToArgb() ^
          FontInfo.GetHashCode();
      }
    }
  }
}
