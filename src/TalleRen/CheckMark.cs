/*
 * Holds the check-mark settings of one check box field: a style, three symbol characters, three
 * optional images and a symbol font. The parent field passed to the constructor owns these
 * settings. Public setters ignore assignments that change nothing. Otherwise they tell the parent
 * to drop the caches derived from the changed value, then call OnPropertyChanged, which forwards
 * to the parent. Serialization runs through one static props table shared by every instance: its
 * writers omit default or null values, and its readers assign straight into the fields, bypassing
 * the setters and their cache resets.
 */
namespace TalleRen {
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using System.ComponentModel;
  using C1.Util;
  using TalleRen.Serialization;
  using C1.Document.Serialization;
  using C1.Document;

  /// <summary>
  /// Represents the check mark settings of a <see cref="CheckBoxField"/>.
  /// </summary>
  public class CheckMark : IC1Serializable
  {
    #region Constants

    /// <summary>
    /// These defaults are shared by Reset, ShouldSerialize, the writer lambdas and the DefaultValue
    /// attributes, so changing one changes what counts as unset in all four places.
    /// </summary>
    private const CheckMarkStyle DefaultStyle = CheckMarkStyle.CheckBox;
    private const char DefaultCheckedSymbol = '\0';
    private const char DefaultUncheckedSymbol = '\0';
    private const char DefaultIndeterminateSymbol = '\0';

    #endregion

    #region Fields

    /// <summary>
    /// Every setter and OnPropertyChanged dereference the parent, so a CheckMark built with a null
    /// parent fails on its first notifying property change.
    /// </summary>
    private readonly CheckBoxField _parent;

    /// <summary>
    /// Starts equal to DefaultStyle, and the symbol fields start at the char default, which equals
    /// their Default constants, so a new instance differs from the defaults only through its font
    /// holder.
    /// </summary>
    private CheckMarkStyle _style = CheckMarkStyle.CheckBox;

    private char _checkedSymbol;
    private char _uncheckedSymbol;
    private char _indeterminateSymbol;

    /// <summary>
    /// A null holder means no image; ShouldSerialize, the writers, LoadImages and ReleaseImages all
    /// test for null before touching it.
    /// </summary>
    private PictureHolder _checkedImage;
    private PictureHolder _uncheckedImage;
    private PictureHolder _indeterminateImage;

    /// <summary>
    /// Never reassigned after construction: the Font setter and AssignFrom copy into this holder,
    /// so the SymbolFontHolder subtype created in the constructor is kept.
    /// </summary>
    private FontHolder _font;

    #endregion

    #region Ctor

    internal CheckMark(CheckBoxField parent)
    {
      _parent = parent;
      _font = new SymbolFontHolder();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Lets the owner skip writing the whole check mark when nothing differs from default. An image
    /// counts only when present and its holder itself reports state to write. Example: style
    /// CheckBox, all three symbols at default, no images and an unchanged font give false.
    /// </summary>
    internal bool ShouldSerialize()
    {
      return _style != DefaultStyle
             || _checkedSymbol != DefaultCheckedSymbol
             || _uncheckedSymbol != DefaultUncheckedSymbol
             || _indeterminateSymbol != DefaultIndeterminateSymbol
             || ShouldSerializeCheckedImage()
             || ShouldSerializeUncheckedImage()
             || ShouldSerializeIndeterminateImage()
             || _font.ShouldSerialize();
    }

    /// <summary>
    /// Restores the same eight values ShouldSerialize checks; unlike the setters it neither clears
    /// the parent's caches nor raises OnPropertyChanged.
    /// </summary>
    internal void Reset()
    {
      _style = DefaultStyle;
      _checkedSymbol = DefaultCheckedSymbol;
      _uncheckedSymbol = DefaultUncheckedSymbol;
      _indeterminateSymbol = DefaultIndeterminateSymbol;
      ResetCheckedImage();
      ResetUncheckedImage();
      ResetIndeterminateImage();
      _font.Reset();
    }

    private bool ShouldSerializeCheckedImage()
    {
      return _checkedImage != null && _checkedImage.ShouldSerialize();
    }

    /// <summary>
    /// Dropping the holder, instead of clearing it, makes the CheckedImage getter return null
    /// afterwards.
    /// </summary>
    private void ResetCheckedImage()
    {
      _checkedImage = null;
    }

    private bool ShouldSerializeUncheckedImage()
    {
      return _uncheckedImage != null && _uncheckedImage.ShouldSerialize();
    }

    private void ResetUncheckedImage()
    {
      _uncheckedImage = null;
    }

    private bool ShouldSerializeIndeterminateImage()
    {
      return _indeterminateImage != null && _indeterminateImage.ShouldSerialize();
    }

    private void ResetIndeterminateImage()
    {
      _indeterminateImage = null;
    }

    private bool ShouldSerializeFont()
    {
      return _font.ShouldSerialize();
    }

    private void ResetFont()
    {
      _font.Reset();
    }
    #endregion

    #region Static

    /// <summary>
    /// Built once and shared by all instances, so the table must not hold per-instance state.
    /// </summary>
    private static readonly CheckMarkPropsTable checkMarkProps = new CheckMarkPropsTable();

    internal class CheckMarkPropsTable : C1.Document.Serialization.C1PropsTable<CheckMark>
    {
      #region Constants

      private const string styleProp = "Style";
      private const string checkedSymbolProp = "CheckedSymbol";
      private const string uncheckedSymbolProp = "UncheckedSymbol";
      private const string indeterminateSymbolProp = "IndeterminateSymbol";
      private const string checkedImageProp = "CheckedImage";
      private const string uncheckedImageProp = "UncheckedImage";
      private const string indeterminateImageProp = "IndeterminateImage";
      private const string fontProp = "Font";

      #endregion

      public CheckMarkPropsTable()
      {
        // Each write call receives the matching default constant as its last argument, the same
        // value ShouldSerialize compares against.
        RegisterProp(styleProp,
                     (w, o) => w.WriteEnum(styleProp, o._style, DefaultStyle),
                     (r, o) => o._style = r.ReadEnum<CheckMarkStyle>());

        RegisterProp(checkedSymbolProp,
                     (w, o) => w.WriteChar(checkedSymbolProp, o._checkedSymbol, DefaultCheckedSymbol),
                     (r, o) => o._checkedSymbol = r.ReadChar());

        RegisterProp(uncheckedSymbolProp,
                     (w, o) => w.WriteChar(uncheckedSymbolProp, o._uncheckedSymbol, DefaultUncheckedSymbol),
                     (r, o) => o._uncheckedSymbol = r.ReadChar());

        RegisterProp(indeterminateSymbolProp,
                     (w, o) => w.WriteChar(indeterminateSymbolProp, o._indeterminateSymbol, DefaultIndeterminateSymbol),
                     (r, o) => o._indeterminateSymbol = r.ReadChar());

        // The writer emits a holder only when one exists. The reader always creates a fresh
        // PictureHolder and fills it, so a stored entry replaces any existing image instead of
        // merging into it.
        RegisterProp(checkedImageProp,
                     (w, o) => { if (o._checkedImage != null)
                      w.WriteObject(checkedImageProp, o._checkedImage, false, false); },
                     (r, o) =>
                     {
                       o._checkedImage = new PictureHolder();
                       r.ReadObject(o._checkedImage, null);
                     });

        RegisterProp(uncheckedImageProp,
                     (w, o) => { if (o._uncheckedImage != null)
                      w.WriteObject(uncheckedImageProp, o._uncheckedImage, false, false); },
                     (r, o) =>
                     {
                       o._uncheckedImage = new PictureHolder();
                       r.ReadObject(o._uncheckedImage, null);
                     });

        RegisterProp(indeterminateImageProp,
                     (w, o) => { if (o._indeterminateImage != null)
                      w.WriteObject(indeterminateImageProp, o._indeterminateImage, false, false); },
                     (r, o) =>
                     {
                       o._indeterminateImage = new PictureHolder();
                       r.ReadObject(o._indeterminateImage, null);
                     });

        // The font is written only when its holder differs from default. It is read into the
        // existing holder in place, so the symbol font subtype survives deserialization.
        RegisterProp(fontProp,
                     (w, o) => { if (o.ShouldSerializeFont())
                      w.WriteFont(fontProp, o._font); },
                     (r, o) => r.ReadFont(o._font));
      }
    }

    #endregion

    #region C1Props
    internal IC1PropsTable GetPropsTable()
    {
      return checkMarkProps;
    }

    /// <summary>
    /// Serialize and Deserialize both delegate to the shared props table, which walks the
    /// registered properties in registration order.
    /// </summary>
    void IC1Serializable.Serialize(C1WriterBase writer)
    {
      GetPropsTable().Serialize(writer, this);
    }

    void IC1Serializable.Deserialize(C1ReaderBase reader)
    {
      GetPropsTable().Deserialize(reader, this);
    }

    /// <summary>
    /// Left empty because Deserialize reads every property through the props table.
    /// </summary>
    void IC1Serializable.ReadProp(C1ReaderBase reader) { }
    #endregion

    #region public

    /// <summary>
    /// Style of the check mark.
    /// </summary>
    [DefaultValue(DefaultStyle), C1Category("Appearance"),
    C1Description("CheckMark.Style", "Determines the style of the check mark.")]
    public CheckMarkStyle Style
    {
      get { return _style; }
      set
      {
        // Returning early on an equal value avoids clearing every cache and notifying the parent
        // for no change.
        if (_style == value)
          return;
        _style = value;
        // A new style can change how each of the three states is drawn, so all three image caches
        // are cleared along with the style cache.
        _parent.ResetCheckedImageCache();
        _parent.ResetUncheckedImageCache();
        _parent.ResetIndeterminateImageCache();
        _parent.ResetCheckMarkStyleCache();
        OnPropertyChanged("Style");
      }
    }

    /// <summary>
    /// Symbol for the checked state - used if Style is CustomSymbol.
    /// </summary>
    [DefaultValue(DefaultCheckedSymbol), C1Category("Symbols"),
    C1Description("CheckMark.CheckedSymbol", "The checked symbol (used if Style is CustomSymbol).")]
    public char CheckedSymbol
    {
      get { return _checkedSymbol; }
      set
      {
        // Symbol changes clear no parent cache; they only notify.
        if (_checkedSymbol == value)
          return;
        _checkedSymbol = value;
        OnPropertyChanged("CheckedSymbol");
      }
    }

    /// <summary>
    /// Symbol for the unchecked state - used if Style is CustomSymbol.
    /// </summary>
    [DefaultValue(DefaultUncheckedSymbol), C1Category("Symbols"),
    C1Description("CheckMark.UncheckedSymbol", "The unchecked symbol (used if Style is CustomSymbol).")]
    public char UncheckedSymbol
    {
      get { return _uncheckedSymbol; }
      set
      {
        if (_uncheckedSymbol == value)
          return;
        _uncheckedSymbol = value;
        OnPropertyChanged("UncheckedSymbol");
      }
    }

    /// <summary>
    /// Symbol for the indeterminate state - used if Style is CustomSymbol.
    /// </summary>
    [DefaultValue(DefaultIndeterminateSymbol), C1Category("Symbols"),
    C1Description("CheckMark.IndeterminateSymbol", "The indeterminate symbol (used if Style is CustomSymbol).")]
    public char IndeterminateSymbol
    {
      get { return _indeterminateSymbol; }
      set
      {
        if (_indeterminateSymbol == value)
          return;
        _indeterminateSymbol = value;
        OnPropertyChanged("IndeterminateSymbol");
      }
    }

    /// <summary>
    /// Image to draw for the checked state - used if Style is CustomImage.
    /// </summary>
    [C1Category("Image"),
    C1Description("CheckMark.CheckedImage", "The checked image (used if Style is CustomImage).")]
    public Object CheckedImage
    {
      get { return _checkedImage; }
      set
      {
        // IsSameAs decides whether the new value matches the current holder. Otherwise FromObject
        // wraps the value using the base path taken from the parent report, and only the
        // checked-image cache is cleared.
        if (PictureHolder.IsSameAs(_checkedImage, value))
          return;
        _checkedImage = PictureHolder.FromObject(value, FlexReport.GetActualBasePath(_parent.ParentReport));
        _parent.ResetCheckedImageCache();
        OnPropertyChanged("CheckedImage");
      }
    }

    /// <summary>
    /// Image to draw for the unchecked state - used if Style is CustomImage.
    /// </summary>
    [C1Category("Image"),
    C1Description("CheckMark.UncheckedImage", "The unchecked image (used if Style is CustomImage).")]
    public Object UncheckedImage
    {
      get { return _uncheckedImage; }
      set
      {
        if (PictureHolder.IsSameAs(_uncheckedImage, value))
          return;
        _uncheckedImage = PictureHolder.FromObject(value, FlexReport.GetActualBasePath(_parent.ParentReport));
        _parent.ResetUncheckedImageCache();
        OnPropertyChanged("UncheckedImage");
      }
    }

    /// <summary>
    /// Image to draw for the indeterminate state - used if Style is CustomImage.
    /// </summary>
    [C1Category("Image"),
    C1Description("CheckMark.IndeterminateImage", "The indeterminate image (used if Style is CustomImage).")]
    public Object IndeterminateImage
    {
      get { return _indeterminateImage; }
      set
      {
        if (PictureHolder.IsSameAs(_indeterminateImage, value))
          return;
        _indeterminateImage = PictureHolder.FromObject(value, FlexReport.GetActualBasePath(_parent.ParentReport));
        _parent.ResetIndeterminateImageCache();
        OnPropertyChanged("IndeterminateImage");
      }
    }

    /// <summary>
    /// Font to use to draw the CheckMark.CheckedSymbol, CheckMark.UncheckedSymbol and CheckMark.IndeterminateSymbol.
    /// </summary>
    [C1Category("Symbols"),
    C1Description("CheckMark.Font", "The font used to draw the check mark symbol.")]
    public FontHolder Font
    {
      get { return _font; }
      set
      {
        // The value is copied into the existing holder, which is never replaced; a false result
        // from AssignFrom skips the cache reset and the notification.
        if (!_font.AssignFrom(value))
          return;
        _parent.ResetCheckMarkStyleCache();
        OnPropertyChanged("Font");
      }
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this <see cref="TalleRen.CheckMark"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="TalleRen.CheckMark"/>.</returns>
    public override string ToString()
    {
      // Shows only the type name, for example "(CheckMark)", never the settings.
      return "(" + GetType().Name + ")";
    }

    /// <summary>
    /// Assigns all properties from another CheckMark.
    /// </summary>
    /// <param name="source">Another CheckMark.</param>
    public void AssignFrom(CheckMark source)
    {
      // Copies fields directly, so unlike the setters it clears no parent cache and raises no
      // notification. The caller must refresh the parent if that matters.
      _style = source._style;
      _checkedSymbol = source._checkedSymbol;
      _uncheckedSymbol = source._uncheckedSymbol;
      _indeterminateSymbol = source._indeterminateSymbol;
      // Passing the field by ref lets Assign replace this instance's holder from the source's.
      PictureHolder.Assign(ref _checkedImage, source._checkedImage);
      PictureHolder.Assign(ref _uncheckedImage, source._uncheckedImage);
      PictureHolder.Assign(ref _indeterminateImage, source._indeterminateImage);
      // Copies into this instance's own font holder instead of sharing the source's holder object.
      _font.AssignFrom(source._font);
    }

    internal void LoadImages()
    {
      // Clears the dictionary key of each image that is present; absent images are skipped.
      if (_checkedImage != null) _checkedImage.ClearDictionaryKey();
      if (_uncheckedImage != null) _uncheckedImage.ClearDictionaryKey();
      if (_indeterminateImage != null) _indeterminateImage.ClearDictionaryKey();
    }

    internal void ReleaseImages()
    {
      // Resets the parsed image of each present holder; the holders themselves and their
      // serialized state stay in place.
      if (_checkedImage != null) _checkedImage.ResetParsedImage();
      if (_uncheckedImage != null) _uncheckedImage.ResetParsedImage();
      if (_indeterminateImage != null) _indeterminateImage.ResetParsedImage();
    }

    #endregion

    #region Protected

    /// <summary>
    /// Called when a property is modified.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      // The property name is not passed on; the parent receives a parameterless notification for
      // every change.
      _parent.OnPropertyChanged();
    }

    #endregion

    /// <summary>
    /// Font holder whose GetFont returns a single static font shared by all instances, built once
    /// from the name and size below. The base is constructed with null.
    /// </summary>
    private class SymbolFontHolder : FontHolder
    {
      #region Static

      private const string wingdingsName = "WingDings";
      private const float wingdingsSize = 9;

      private static readonly Font wingdingsFont = new Font(wingdingsName, wingdingsSize);

      internal override Font GetFont()
      {
        return wingdingsFont;
      }
      #endregion

      #region Ctor
      public SymbolFontHolder() : base(null)
      {
      }
      #endregion
    }
  }
}
