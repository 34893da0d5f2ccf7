using System.Collections.Generic;
using C1.Document;
using C1.Util;

namespace TalleRen.Rendering
{
	/// <summary>
	/// Reduces memory footprint by caching repetitive styles.
	/// </summary>
	public class StyleCache
	{
		Dictionary<StyleKeyBase, Style> _dict = new Dictionary<StyleKeyBase, Style>();
		Style _style;
		StyleCollection _styleCollection;
		/// <summary>
		/// Initializes a new instance of the <see cref="StyleCache"/> class.
		/// </summary>
		/// <param name="styleCollection">StyleCollection to hold cached styles.</param>
		public StyleCache(StyleCollection styleCollection)
		{
			_styleCollection = styleCollection;
		}
		/// <summary>
		/// Resets previously built style.
		/// </summary>
		public void ResetStyle()
		{
			_style = null;
		}
		/// <summary>
		/// Gets recently built style.
		/// </summary>
		public Style Style
		{
			get { return _style; }
		}
		/// <summary>
		/// Build style using specified key.
		/// </summary>
		/// <param name="key">The key used to uniquely identify the style.</param>
		public void BuildStyle(StyleKeyBase key)
		{
			// On a cache hit, the stored Style is reused as it is. Equal keys therefore share a
			// single Style instance.
			if (!_dict.TryGetValue(key, out _style))
			{
				// The new style is owned by the shared collection, so every cached style lives in
				// that collection.
				_style = new Style()
				{
					Owner = _styleCollection
				};
				// BuildStyle replaces the key's Border and Background with clones before the key
				// is stored. Later changes made by the caller to the original objects then cannot
				// alter a key that is already in the dictionary.
				key.BuildStyle(_style);
				_dict.Add(key, _style);
			}
		}

	}

	/// <summary>
	/// This is the base class for defining a unique key to identify the style.
	/// </summary>
	public abstract class StyleKeyBase
	{
		/// <summary>
		/// Builds style from the given key.
		/// </summary>
		/// <param name="style"></param>
		public abstract void BuildStyle(Style style);
		/// <summary>
		/// Applies properties from the given font to the given style.
		/// </summary>
		/// <param name="font">Source font.</param>
		/// <param name="style">Target style.</param>
		/// <param name="fontData"></param>
		protected static void ApplyFont(Font font, Style style, byte[] fontData)
		{
			style.FontData = fontData;
			style.FontName = font.Name;
			style.FontStyle = font.Italic ? C1FontStyle.Italic : C1FontStyle.Normal;
			style.FontWeight = font.Bold ? C1FontWeight.Bold : C1FontWeight.Normal;

			// Starts with no decoration, then adds strikeout and underline with OR, so both can be
			// set at once.
			C1TextDecoration decoration = 0;
			if (font.Strikeout)
				decoration |= C1TextDecoration.Strikeout;
			if (font.Underline)
				decoration |= C1TextDecoration.Underline;
			style.TextDecoration = decoration;

			style.FontSize = font.Size;
		}
	}

	/// <summary>
	/// This class can be used to uniquely identify style, that has no text.
	/// </summary>
	public class StyleKey : StyleKeyBase
	{
		/// <summary>
		/// Brick borders.
		/// </summary>
		public Border Border;
		/// <summary>
		/// Brick background.
		/// </summary>
		public C1Brush Background;

		/// <summary>
		/// Uses the hash codes of both Border and Background, so neither field may be null. The
		/// hash must stay consistent with Equals, which compares the same two values.
		/// </summary>
		public override int GetHashCode()
		{
			return Border.GetHashCodeInt() & Background.GetHashCodeInt();
		}

		public override bool Equals(object obj)
		{
			StyleKey sk = obj as StyleKey;
			if (sk == null)
				return false;
			return VisualPrimitive.Compare(Border, sk.Border)
				&& VisualPrimitive.Compare(Background, sk.Background);
		}

		public override void BuildStyle(Style style)
		{
			// Runs before the key is added to the dictionary. Replacing the fields here does not
			// change the hash as long as the clones compare equal to the originals.
			Border = (Border)Border.Clone();
			Background = (C1Brush)Background.Clone();
			style.Borders = Border;
			// A solid brush is stored as a plain BackColor. Any other brush type is stored as the
			// Brush object.
			C1SolidBrush sb = Background as C1SolidBrush;
			if (sb != null)
				style.BackColor = sb.Color;
			else
				style.Brush = Background;
		}
	}
}
