/*
 * Holds the appearance settings shared by every field that renders text: alignment, color,
 * rotation, word wrap, font, line spacing, writing mode and fit mode. Each public setter ignores
 * an unchanged value and otherwise stores it, calls ResetStyle, then raises OnPropertyChanged.
 * When a style key is built, BuildStyleKey copies the text settings into a TextStyleKey, which
 * compares by value and later writes them onto a Style. AssignFrom and the nested property table
 * copy, save and load the same backing fields directly, bypassing the setters. Derived classes
 * supply the actual text through GetText.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using C1.Document;
using System.Drawing.Design;
using C1.Document.Serialization;
using TalleRen.Serialization;

namespace TalleRen
{
  /// <summary>
  /// Serves as a base class for field types that render text.
  /// </summary>
  public abstract class TextFieldBase : FieldBase
  {
    /// <summary>
    /// Bit masks into the inherited _flags word; word wrap has no field of its own and lives only
    /// in this bit, which both the WordWrap property and the serializer address.
    /// </summary>
    private const int WORDWRAP_FLAG = 2;
    private const int DATADRIVEN_FLAG = 4;

    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="TextFieldBase"/> class.
    /// </summary>
    public TextFieldBase()
      : base()
    {
      // Sets the bit so a new field starts with word wrap on, matching DefaultWordWrap (true), the
      // value the serializer is given as default.
      SetFlag(WORDWRAP_FLAG, true);
      // foreColor has no initializer at its declaration, so the constructor gives it the black
      // default here.
      foreColor = DefaultForeColor;
      _font = new FontHolder();
      // The holder is created once and never replaced, so this subscription stays valid and any
      // change made inside the font reaches OnFontChanged.
      _font.PropertyChanged += OnFontChanged;
    }

    #endregion

    #region public

    /// <summary>
    /// This is where derived classes should plugin their code to provide text for rendering.
    /// </summary>
    /// <returns>The text to render.</returns>
    public abstract string GetText();

    #region hidden properties

    #region Font

    /// <summary>
    /// Consulted by WriteFont, so the font is saved only when its holder reports something worth
    /// saving.
    /// </summary>
    private bool ShouldSerializeFont() { return _font.ShouldSerialize(); }

    /// <summary>
    /// Resets the value of the <see cref="Font"/> property.
    /// </summary>
    public void ResetFont() { _font.Reset(); }

    #endregion Font

    #endregion hidden properties

    #endregion

    #region properties

    #region Align

    internal const FieldAlignEnum DefaultAlign = FieldAlignEnum.General;
    internal FieldAlignEnum align = DefaultAlign;

    /// <summary>
    /// Determines how text is aligned within the field.
    /// </summary>
    [DefaultValue(DefaultAlign)]
    [C1Category("Appearance")]
    [C1Description("TextFieldBase.Align", "Determines how text is aligned within the field.")]
    public FieldAlignEnum Align
    {
      get { return align; }
      set
      {
        // Every appearance setter uses this guard, so assigning the current value produces neither
        // a style reset nor a change notification.
        if (align != value)
        {
          align = value;
          ResetStyle();
          OnPropertyChanged();
        }
      }
    }

    #endregion

    #region ForeColor

    private const string DefaultForeColorName = "Black";
    /// <summary>
    /// Color cannot be a const, so the value is a static readonly field, while DefaultValue uses
    /// the constant name string because attribute arguments must be constants.
    /// </summary>
    internal readonly static Color DefaultForeColor = C1.Interop.C1Colors.Black;
    internal Color foreColor;

    /// <summary>
    /// The text color.
    /// </summary>
    [DefaultValue(typeof(Color), DefaultForeColorName)]
    [C1Category("Appearance")]
    [C1Description("TextFieldBase.ForeColor", "The text color.")]
    public Color ForeColor
    {
      get { return foreColor; }
      set
      {
        // The equality check lives here rather than in SetForeColor, so direct callers of
        // SetForeColor always trigger a reset and notification even for the same color.
        if (foreColor == value)
          return;

        SetForeColor(value);
      }
    }

    #endregion

    #region TextAngle

    private const float DefaultTextAngle = 0f;
    private float _textAngle = DefaultTextAngle;

    /// <summary>
    /// The text rotation angle.
    /// </summary>
    [DefaultValue(DefaultTextAngle)]
    [C1Category("Appearance")]
    [C1Description("TextFieldBase.TextAngle", "The text rotation angle.")]
    public float TextAngle
    {
      get { return _textAngle; }
      set
      {
        if (_textAngle == value)
          return;

        _textAngle = value;

        ResetStyle();
        OnPropertyChanged();
      }
    }

    #endregion

    #region WordWrap

    private const bool DefaultWordWrap = true;

    /// <summary>
    /// Indicates whether automatic word wrapping is on.
    /// </summary>
    [DefaultValue(DefaultWordWrap)]
    [C1Category("Appearance")]
    [C1Description("TextFieldBase.WordWrap", "Indicates whether automatic word wrapping is on.")]
    public bool WordWrap
    {
      // Reads the flag bit set in the constructor; there is no separate bool to keep in sync.
      get { return GetFlag(WORDWRAP_FLAG); }
      set
      {
        // Compares through the getter because the stored state is the flag bit, not a field.
        if (WordWrap == value)
          return;

        SetFlag(WORDWRAP_FLAG, value);

        ResetStyle();
        OnPropertyChanged();
      }
    }

    #endregion

    #region Font

    /// <summary>
    /// Internal so the property table can read and write it in place.
    /// </summary>
    internal FontHolder _font;
    /// <summary>
    /// The text font.
    /// </summary>
    [C1Category("Appearance")]
    [C1Description("TextFieldBase.Font", "The text font.")]
    public FontHolder Font
    {
      get { return _font; }
      set
      {
        // The holder copies the incoming settings into itself rather than being replaced; a false
        // result is treated as no change and ends the setter quietly.
        if (!_font.AssignFrom(value))
          return;

        // Calls the same handler the holder's event uses, passing "Font" as the property name, so
        // assigning a whole font and editing one font property lead to the same reset and
        // notification.
        OnFontChanged(_font, new PropertyChangedEventArgs("Font"));
      }
    }

    #endregion

    #region LineSpacing

    /// <summary>
    /// A percentage: 150.0 asks for one and a half times normal spacing and reaches the Style as
    /// 150f after the cast in BuildStyle.
    /// </summary>
    internal const double DefaultLineSpacing = 100.0;
    private double _lineSpacing = DefaultLineSpacing;
    /// <summary>
    /// The line spacing, in percent. The default (100) corresponds to normal line spacing.
    /// </summary>
    [DefaultValue(DefaultLineSpacing)]
    [C1Category("Appearance")]
    [C1Description("TextFieldBase.LineSpacing", "The line spacing, in percent. The default (100) corresponds to normal line spacing.")]
    public double LineSpacing
    {
      get { return _lineSpacing; }
      set
      {
        if (_lineSpacing == value)
          return;

        _lineSpacing = value;

        ResetStyle();
        OnPropertyChanged();
      }
    }

    #endregion

    #region WritingMode

    internal const WritingMode DefaultWritingMode = WritingMode.Default;
    internal WritingMode _writingMode = DefaultWritingMode;

    /// <summary>
    /// The text writing mode.
    /// </summary>
    [DefaultValue(DefaultWritingMode)]
    [C1Category("Layout")]
    [C1Description("TextFieldBase.WritingMode", "The text writing mode.")]
    public WritingMode WritingMode
    {
      get { return _writingMode; }
      set
      {
        if (_writingMode == value)
          return;

        _writingMode = value;

        ResetStyle();
        OnPropertyChanged();
      }
    }

    #endregion WritingMode

    #region TextFitMode

    internal const TextFitMode DefaultTextFitMode = TextFitMode.None;
    internal TextFitMode _textfitmode = DefaultTextFitMode;

    /// <summary>
    /// Specifies how text is adjusted to fit in the field's bounds.
    /// </summary>
    [DefaultValue(DefaultTextFitMode)]
    [C1Category("Layout")]
    [C1Description("TextFieldBase.TextFitMode", "Specifies how text is adjusted to fit in the field's bounds.")]
    public TextFitMode TextFitMode
    {
      get { return _textfitmode; }
      set
      {
        if (_textfitmode == value)
          return;

        _textfitmode = value;

        ResetStyle();
        OnPropertyChanged();
      }
    }

    #endregion TextFitMode

    #endregion

    #region object model

    /// <summary>
    /// Stores the color unconditionally, with no equality check; virtual so derived fields can
    /// extend what a color change does.
    /// </summary>
    internal virtual void SetForeColor(Color color)
    {
      foreColor = color;
      ResetStyle();
      OnPropertyChanged();
    }

    /// <summary>
    /// Serves both as the font holder's event handler and as the tail of the Font setter; sender
    /// and arguments are not inspected here.
    /// </summary>
    internal virtual void OnFontChanged(object sender, PropertyChangedEventArgs e)
    {
      ResetStyle();
      OnPropertyChanged();
    }

    #endregion

    #region protected

    protected internal override void AfterRender()
    {
      base.AfterRender();
    }

    protected internal override void ResetState()
    {
      base.ResetState();
    }

    /// <summary>
    /// Precondition: sk must be a TextStyleKey or subclass, or the cast below throws
    /// InvalidCastException. Base settings are filled first, then the five text settings copied
    /// below.
    /// </summary>
    protected override void BuildStyleKey(StyleKey sk)
    {
      base.BuildStyleKey(sk);

      TextStyleKey sk2 = (TextStyleKey)sk;
      sk2.TextAngle = TextAngle;
      sk2.LineSpacing = LineSpacing;
      sk2.WordWrap = WordWrap;
      sk2.WritingMode = WritingMode;
      sk2.TextFitMode = _textfitmode;
    }

    #endregion

    #region internal

    /// <summary>
    /// Value-style key: two keys holding the same settings compare equal and hash alike, whichever
    /// field they came from.
    /// </summary>
    internal class TextStyleKey : StyleKey
    {
      public AlignHorzEnum TextAlignHorz;
      public AlignVertEnum TextAlignVert;
      public float TextAngle;
      public double LineSpacing;
      public bool WordWrap;
      public WritingMode WritingMode;
      public TextFitMode TextFitMode;

      public override void BuildStyle(Style style)
      {
        // Base properties go on first, then the text settings; LineSpacing is narrowed from double
        // to float on the way.
        base.BuildStyle(style);

        style.TextAlignHorz = TextAlignHorz;
        style.TextAlignVert = TextAlignVert;
        style.WritingMode = WritingMode;
        style.WordWrap = WordWrap;
        style.LineSpacing = (float)LineSpacing;
        style.TextAngle = TextAngle;
        style.TextFitMode = TextFitMode;
      }

      public override bool Equals(object obj)
      {
        // Anything that is not a TextStyleKey, including null, is unequal; base.Equals then checks
        // the inherited part before the text fields are compared.
        TextStyleKey sk2 = obj as TextStyleKey;
        if (sk2 == null)
          return false;

        return base.Equals(obj) &&
          TextAlignHorz == sk2.TextAlignHorz &&
          TextAlignVert == sk2.TextAlignVert &&
          TextAngle == sk2.TextAngle &&
          LineSpacing == sk2.LineSpacing &&
          WordWrap == sk2.WordWrap &&
          WritingMode == sk2.WritingMode &&
          TextFitMode == sk2.TextFitMode;
      }

      public override int GetHashCode()
      {
        // Casts truncate, so angles 45.2 and 45.9 both contribute 45; such keys share a hash but
        // Equals still tells them apart.
        return base.GetHashCode() ^
          (int)TextAlignHorz ^
          (int)TextAlignVert ^
          (int)TextAngle ^
          (int)LineSpacing ^
          (WordWrap ? 1 : 0) ^
          (int)WritingMode ^
          (int)TextFitMode;
      }
    }

    #endregion

    #region AssignFrom

    /// <summary>
    /// Initializes the ReportObject by copying the property settings of the given source object.
    /// </summary>
    /// <param name="source">Object to assign from.</param>
    /// <param name="assignName">Specifies whether to assign the object's name.</param>
    public override void AssignFrom(ReportObject source, bool assignName)
    {
      // Inherited settings are copied first; then, only when the source is also a text field, its
      // backing fields are copied without going through the setters, so no per-field reset or
      // notification occurs.
      base.AssignFrom(source, assignName);

      TextFieldBase sourceProps = source as TextFieldBase;
      if (sourceProps != null)
      {
        align = sourceProps.align;
        foreColor = sourceProps.foreColor;
        _textAngle = sourceProps._textAngle;
        _lineSpacing = sourceProps._lineSpacing;
        _writingMode = sourceProps._writingMode;
        _textfitmode = sourceProps._textfitmode;
        // Copies into the existing holder so the event subscription made in the constructor is
        // kept.
        _font.AssignFrom(sourceProps._font);
      }
    }

    #endregion

    #region ReportObject

    /// <summary>
    /// Gets or sets the parent <see cref="FlexReport"/> object.
    /// </summary>
    public override FlexReport ParentReport
    {
      get { return base.ParentReport; }
      [EditorBrowsable(EditorBrowsableState.Never)]
      set
      {
        // Besides setting the report, links the font holder's Parent to the report's Font, or
        // clears it when the field is detached.
        base.ParentReport = value;
        _font.Parent = value == null ? null : value.Font;
      }
    }

    #endregion

    #region serialization

    /// <summary>
    /// Generic over the concrete field type so tables for derived fields inherit these eight
    /// registrations; each pairs a saved property name with its writer and reader.
    /// </summary>
    internal class TextFieldPropsTable<T> : FieldBase.PropsTable<T>
      where T : TextFieldBase
    {
      private const string PropAlign = "Align";
      private const string PropForeColor = "ForeColor";
      private const string PropTextAngle = "TextAngle";
      private const string PropWordWrap = "WordWrap";
      private const string PropFont = "Font";
      private const string PropLineSpacing = "LineSpacing";
      private const string PropWritingMode = "WritingMode";
      private const string PropTextFitMode = "TextFitMode";

      public TextFieldPropsTable()
        : base()
      {
        this.RegisterProp(
            PropAlign,
            WriteAlign,
            ReadAlign);

        this.RegisterProp(
            PropForeColor,
            WriteForeColor,
            ReadForeColor);

        this.RegisterProp(
            PropTextAngle,
            WriteTextAngle,
            ReadTextAngle);

        this.RegisterProp(
            PropWordWrap,
            WriteWordWrap,
            ReadWordWrap);

        this.RegisterProp(
            PropFont,
            WriteFont,
            ReadFont);

        this.RegisterProp(
            PropLineSpacing,
            WriteLineSpacing,
            ReadLineSpacing);

        this.RegisterProp(
            PropWritingMode,
            WriteWritingMode,
            ReadWritingMode);

        this.RegisterProp(
            PropTextFitMode,
            WriteTextFitMode,
            ReadTextFitMode);
      }

      private static void WriteAlign(C1WriterBase w, T o)
      {
        // Each writer hands the serializer the value together with its default.
        w.WriteEnum(PropAlign, o.align, TextFieldBase.DefaultAlign);
      }

      private static void ReadAlign(C1ReaderBase r, T o)
      {
        // Readers assign backing fields directly, so loading raises no ResetStyle or
        // OnPropertyChanged calls.
        o.align = r.ReadEnum<FieldAlignEnum>();
      }


      private static void WriteForeColor(C1WriterBase w, T o)
      {
        w.WriteColor(PropForeColor, o.foreColor, TextFieldBase.DefaultForeColor);
      }

      private static void ReadForeColor(C1ReaderBase r, T o)
      {
        o.foreColor = r.ReadColor();
      }


      private static void WriteTextAngle(C1WriterBase w, T o)
      {
        w.WriteFloat(PropTextAngle, o._textAngle, DefaultTextAngle);
      }

      private static void ReadTextAngle(C1ReaderBase r, T o)
      {
        o._textAngle = r.ReadFloat();
      }


      private static void WriteWordWrap(C1WriterBase w, T o)
      {
        // Passes the whole flag word plus the word-wrap bit and its default; the reader takes
        // _flags by reference so it can change just that bit.
        w.WriteFlag(PropWordWrap, o._flags, WORDWRAP_FLAG, DefaultWordWrap);
      }

      private static void ReadWordWrap(C1ReaderBase r, T o)
      {
        r.ReadFlag(ref o._flags, WORDWRAP_FLAG);
      }


      private static void WriteFont(C1.Document.Serialization.C1WriterBase w, TextFieldBase o)
      {
        // Skipped entirely when ShouldSerializeFont returns false.
        if (o.ShouldSerializeFont())
        {
          w.WriteFont(PropFont, o._font);
        }
      }

      private static void ReadFont(C1.Document.Serialization.C1ReaderBase r, T o)
      {
        // Loads into the existing holder rather than creating a new one, keeping its event
        // subscription and parent link.
        r.ReadFont(o._font);
      }


      private static void WriteLineSpacing(C1WriterBase w, T o)
      {
        w.WriteDouble(PropLineSpacing, o._lineSpacing, DefaultLineSpacing);
      }

      private static void ReadLineSpacing(C1ReaderBase r, T o)
      {
        o._lineSpacing = r.ReadDouble();
      }


      private static void WriteWritingMode(C1WriterBase w, T o)
      {
        w.WriteEnum(PropWritingMode, o._writingMode, TextFieldBase.DefaultWritingMode);
      }

      private static void ReadWritingMode(C1ReaderBase r, T o)
      {
        o._writingMode = r.ReadEnum<WritingMode>();
      }

      private static void WriteTextFitMode(C1WriterBase w, T o)
      {
        w.WriteEnum(PropTextFitMode, o._textfitmode, TextFieldBase.DefaultTextFitMode);
      }

      private static void ReadTextFitMode(C1ReaderBase r, T o)
      {
        o._textfitmode = r.ReadEnum<TextFitMode>();
      }
    }

    #endregion
  }
}
