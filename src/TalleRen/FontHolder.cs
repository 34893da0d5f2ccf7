using System.ComponentModel;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Holds the font of a report part. A holder with no font of its own hands out the font of its
	/// <see cref="Parent"/> (for example the report's font), or the default font when it has no parent.
	/// </summary>
	public class FontHolder : IC1Serializable
	{
		#region Fields

		private const string c_DefaultFontName = "Arial";
		private const float c_DefaultFontSize = 10;
		private static readonly C1.Util.Font s_DefaultFont = new C1.Util.Font(c_DefaultFontName, c_DefaultFontSize);
		private static readonly FontPropsTable s_Props = new FontPropsTable();

		private C1.Util.Font _font;
		private FontHolder _parent;

		/// <summary>
		/// The report's entry in its Fonts list for this font, attached by FlexReport.AssignFontData.
		/// </summary>
		internal FontData _fontData;

		#endregion

		#region Ctors

		/// <summary>
		/// Creates a holder with no font of its own.
		/// </summary>
		public FontHolder()
		{
		}

		/// <summary>
		/// Creates a holder with the specified font; null means no font of its own.
		/// </summary>
		public FontHolder(C1.Util.Font font)
		{
			_font = font;
		}

		#endregion

		#region Internal

		/// <summary>
		/// The font handed out when the holder has no font of its own.
		/// </summary>
		internal virtual C1.Util.Font GetFont()
		{
			return _parent != null ? _parent.Font : s_DefaultFont;
		}

		/// <summary>
		/// True when the holder has a font of its own.
		/// </summary>
		internal bool ShouldSerialize()
		{
			return _font != null;
		}

		/// <summary>
		/// Drops the holder's own font, so it inherits again.
		/// </summary>
		internal void Reset()
		{
			SetOwnFont(null);
		}

		/// <summary>
		/// Copies the own font of another holder (null: none). Returns false when nothing changed.
		/// </summary>
		internal bool AssignFrom(FontHolder source)
		{
			return SetOwnFont(source == null ? null : source._font);
		}

		/// <summary>
		/// Changes the specified parts of the font; a null argument keeps that part of the current
		/// font. With absSize the size is in pixels (96 per inch), otherwise in points. The GDI
		/// character set is not part of a font here and is ignored.
		/// </summary>
		internal void SetFont(string name, float? size, bool absSize,
			bool? bold, bool? italic, bool? underline, bool? strikeout, byte? gdiCharSet)
		{
			C1.Util.Font cur = Font;
			float newSize = size.HasValue ? (absSize ? size.Value * 72f / 96f : size.Value) : cur.Size;
			C1.Util.FontStyle style = cur.Style;
			style = SetStyle(style, C1.Util.FontStyle.Bold, bold);
			style = SetStyle(style, C1.Util.FontStyle.Italic, italic);
			style = SetStyle(style, C1.Util.FontStyle.Underline, underline);
			style = SetStyle(style, C1.Util.FontStyle.Strikethrough, strikeout);
			SetOwnFont(new C1.Util.Font(string.IsNullOrEmpty(name) ? cur.Name : name, newSize, style));
		}

		/// <summary>
		/// Releases the font files read for embedded fonts (see <see cref="FontData"/>); called when a
		/// report is disposed, before its cached font files are deleted.
		/// </summary>
		internal static void ReleaseFontFiles()
		{
			FontData.ReleaseFontFiles();
		}

		private static C1.Util.FontStyle SetStyle(C1.Util.FontStyle style, C1.Util.FontStyle flag, bool? on)
		{
			if (!on.HasValue)
				return style;
			return on.Value ? style | flag : style & ~flag;
		}

		private bool SetOwnFont(C1.Util.Font font)
		{
			if (_font == font)
				return false;
			_font = font;
			// The attached Fonts entry was for the old font.
			_fontData = null;
			OnPropertyChanged("Font");
			return true;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region Public

		/// <summary>
		/// Occurs when the holder's own font changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets or sets the font: the holder's own font if it has one, else the inherited one.
		/// </summary>
		public C1.Util.Font Font
		{
			get { return _font ?? GetFont(); }
			set { SetOwnFont(value); }
		}

		/// <summary>
		/// Gets the font size in points.
		/// </summary>
		public float Size
		{
			get { return Font.Size; }
		}

		/// <summary>
		/// Gets or sets the holder this one inherits its font from.
		/// </summary>
		[Browsable(false)]
		public FontHolder Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		public override string ToString()
		{
			C1.Util.Font font = Font;
			return font.Name + ", " + font.Size.ToString(System.Globalization.CultureInfo.CurrentCulture);
		}

		#endregion

		#region Serialization

		protected virtual IC1PropsTable GetPropsTable()
		{
			return s_Props;
		}

		void IC1Serializable.Serialize(C1WriterBase w)
		{
			GetPropsTable().Serialize(w, this);
		}

		void IC1Serializable.Deserialize(C1ReaderBase r)
		{
			GetPropsTable().Deserialize(r, this);
		}

		void IC1Serializable.ReadProp(C1ReaderBase r)
		{
		}

		/// <summary>
		/// Writes the holder's own font (nothing when it inherits); reading builds the font from the parts
		/// present, the rest taken from the default font.
		/// </summary>
		internal class PropsTable<T> : C1PropsTable<T> where T : FontHolder
		{
			private const string c_Name = "Name";
			private const string c_Size = "Size";
			private const string c_Bold = "Bold";
			private const string c_Italic = "Italic";
			private const string c_Underline = "Underline";
			private const string c_Strikeout = "Strikeout";

			public PropsTable()
			{
				RegisterProp(c_Name,
					(w, o) => { if (o._font != null) w.WriteString(c_Name, o._font.Name); },
					(r, o) => o._font = new C1.Util.Font(r.ReadString(), o.OwnOrDefault.Size, o.OwnOrDefault.Style));
				RegisterProp(c_Size,
					(w, o) => { if (o._font != null) w.WriteFloat(c_Size, o._font.Size); },
					(r, o) => o._font = new C1.Util.Font(o.OwnOrDefault.Name, r.ReadFloat(), o.OwnOrDefault.Style));
				RegisterProp(c_Bold,
					(w, o) => { if (o._font != null) w.WriteBool(c_Bold, o._font.Bold, false); },
					(r, o) => o.ReadStyle(C1.Util.FontStyle.Bold, r.ReadBool()));
				RegisterProp(c_Italic,
					(w, o) => { if (o._font != null) w.WriteBool(c_Italic, o._font.Italic, false); },
					(r, o) => o.ReadStyle(C1.Util.FontStyle.Italic, r.ReadBool()));
				RegisterProp(c_Underline,
					(w, o) => { if (o._font != null) w.WriteBool(c_Underline, o._font.Underline, false); },
					(r, o) => o.ReadStyle(C1.Util.FontStyle.Underline, r.ReadBool()));
				RegisterProp(c_Strikeout,
					(w, o) => { if (o._font != null) w.WriteBool(c_Strikeout, o._font.Strikeout, false); },
					(r, o) => o.ReadStyle(C1.Util.FontStyle.Strikethrough, r.ReadBool()));
			}
		}

		private class FontPropsTable : PropsTable<FontHolder>
		{
		}

		private C1.Util.Font OwnOrDefault
		{
			get { return _font ?? s_DefaultFont; }
		}

		private void ReadStyle(C1.Util.FontStyle flag, bool on)
		{
			C1.Util.Font f = OwnOrDefault;
			_font = new C1.Util.Font(f.Name, f.Size, SetStyle(f.Style, flag, on));
		}

		#endregion
	}
}
