/*
 * Converts report-level settings into the document and imaging types used for rendering: twips to
 * device units, an image's pixel size to twips, the picture, field and barcode enums into their
 * document counterparts, and color strings into colors. The methods are stateless and independent,
 * except that PicturePropsToImageAlign calls PictureAlignToDocAlign for its alignment half. The
 * alignment mappers throw InvalidOperationException on enum values they do not list.
 * TryColorFromString tries several text formats in a fixed order and returns false when none of
 * them match.
 */
namespace TalleRen
{
	/// <summary>
	/// Hidden from editor member lists while still public.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class Utils
	{
		public static GrapeCity.Documents.Drawing.IImage GetImageEmbeddedResource(string imageName)
		{
			// The caller passes only the short resource name; it is prefixed with
			// "TalleRen.Resources." and looked up in the assembly that defines FlexReport.
			return C1.Document.Utils.GetImageEmbeddedResource(typeof(FlexReport).Assembly, "TalleRen.Resources." + imageName);
		}
		/// <summary>
		/// A twip is 1/1440 inch, so 720 twips at 96 dpi gives 720 / 1440 * 96 = 48 device units.
		/// </summary>
		public static double FromTwips(double valueTw, double dpi)
		{
			return valueTw / 1440d * dpi;
		}
		/// <summary>
		/// Inverse of FromTwips applied to each axis: pixels divided by that axis's resolution
		/// gives inches, times 1440 gives twips; a 96 px wide image at 96 dpi is 1440 twips wide.
		/// </summary>
		public static C1.Interop.Size GetImageSize(GrapeCity.Documents.Drawing.IImage image)
		{
			C1.Interop.Size sizeTw = new C1.Interop.Size();
			sizeTw.Width = image.Width / image.HorizontalResolution * 1440d;
			sizeTw.Height = image.Height / image.VerticalResolution * 1440d;
			return sizeTw;
		}
		/// <summary>
		/// Splits each of the nine combined positions into a horizontal and a vertical part; any
		/// other value throws.
		/// </summary>
		public static void PictureAlignToDocAlign(PictureAlignEnum pa,
			out C1.Document.ImageAlignHorzEnum h, out C1.Document.ImageAlignVertEnum v)
		{
			switch (pa)
			{
				case PictureAlignEnum.LeftTop:
					h = C1.Document.ImageAlignHorzEnum.Left;
					v = C1.Document.ImageAlignVertEnum.Top;
					break;
				case PictureAlignEnum.CenterTop:
					h = C1.Document.ImageAlignHorzEnum.Center;
					v = C1.Document.ImageAlignVertEnum.Top;
					break;
				case PictureAlignEnum.RightTop:
					h = C1.Document.ImageAlignHorzEnum.Right;
					v = C1.Document.ImageAlignVertEnum.Top;
					break;
				case PictureAlignEnum.LeftMiddle:
					h = C1.Document.ImageAlignHorzEnum.Left;
					v = C1.Document.ImageAlignVertEnum.Center;
					break;
				case PictureAlignEnum.CenterMiddle:
					h = C1.Document.ImageAlignHorzEnum.Center;
					v = C1.Document.ImageAlignVertEnum.Center;
					break;
				case PictureAlignEnum.RightMiddle:
					h = C1.Document.ImageAlignHorzEnum.Right;
					v = C1.Document.ImageAlignVertEnum.Center;
					break;
				case PictureAlignEnum.LeftBottom:
					h = C1.Document.ImageAlignHorzEnum.Left;
					v = C1.Document.ImageAlignVertEnum.Bottom;
					break;
				case PictureAlignEnum.CenterBottom:
					h = C1.Document.ImageAlignHorzEnum.Center;
					v = C1.Document.ImageAlignVertEnum.Bottom;
					break;
				case PictureAlignEnum.RightBottom:
					h = C1.Document.ImageAlignHorzEnum.Right;
					v = C1.Document.ImageAlignVertEnum.Bottom;
					break;
				default:
					throw new System.InvalidOperationException();
			}
		}
		/// <summary>
		/// Same split for field alignment, with one content-dependent case (General) and three
		/// Justify cases that justify horizontally.
		/// </summary>
		public static void FieldAlignEnumToDocAlign(FieldAlignEnum align, object value,
			out C1.Document.AlignHorzEnum horz, out C1.Document.AlignVertEnum vert)
		{
			switch (align)
			{
				case FieldAlignEnum.General:
					// General picks its horizontal side from the value: numbers go right and
					// anything else goes left, always anchored at the top.
					horz = C1.Document.Utils.IsNumber(value) ? C1.Document.AlignHorzEnum.Right : C1.Document.AlignHorzEnum.Left;
					vert = C1.Document.AlignVertEnum.Top;
					break;
				case FieldAlignEnum.CenterBottom:
					horz = C1.Document.AlignHorzEnum.Center;
					vert = C1.Document.AlignVertEnum.Bottom;
					break;
				case FieldAlignEnum.CenterMiddle:
					horz = C1.Document.AlignHorzEnum.Center;
					vert = C1.Document.AlignVertEnum.Center;
					break;
				case FieldAlignEnum.CenterTop:
					horz = C1.Document.AlignHorzEnum.Center;
					vert = C1.Document.AlignVertEnum.Top;
					break;
				case FieldAlignEnum.JustBottom:
					horz = C1.Document.AlignHorzEnum.Justify;
					vert = C1.Document.AlignVertEnum.Bottom;
					break;
				case FieldAlignEnum.JustMiddle:
					horz = C1.Document.AlignHorzEnum.Justify;
					vert = C1.Document.AlignVertEnum.Center;
					break;
				case FieldAlignEnum.JustTop:
					horz = C1.Document.AlignHorzEnum.Justify;
					vert = C1.Document.AlignVertEnum.Top;
					break;
				case FieldAlignEnum.LeftBottom:
					horz = C1.Document.AlignHorzEnum.Left;
					vert = C1.Document.AlignVertEnum.Bottom;
					break;
				case FieldAlignEnum.LeftMiddle:
					horz = C1.Document.AlignHorzEnum.Left;
					vert = C1.Document.AlignVertEnum.Center;
					break;
				case FieldAlignEnum.LeftTop:
					horz = C1.Document.AlignHorzEnum.Left;
					vert = C1.Document.AlignVertEnum.Top;
					break;
				case FieldAlignEnum.RightBottom:
					horz = C1.Document.AlignHorzEnum.Right;
					vert = C1.Document.AlignVertEnum.Bottom;
					break;
				case FieldAlignEnum.RightMiddle:
					horz = C1.Document.AlignHorzEnum.Right;
					vert = C1.Document.AlignVertEnum.Center;
					break;
				case FieldAlignEnum.RightTop:
					horz = C1.Document.AlignHorzEnum.Right;
					vert = C1.Document.AlignVertEnum.Top;
					break;
				default:
					throw new System.InvalidOperationException();
			}
		}
		/// <summary>
		/// Builds a complete ImageAlign in two steps: the scale mode sets the stretch, aspect and
		/// tile flags, then the alignment sets the anchor.
		/// </summary>
		public static C1.Document.ImageAlign PicturePropsToImageAlign(PictureScaleEnum ps, PictureAlignEnum pa)
		{
			var align = new C1.Document.ImageAlign();

			switch (ps)
			{
				// Clip draws the image at its own size, with no stretching or tiling.
				case PictureScaleEnum.Clip:
					align.StretchHorz = false;
					align.StretchVert = false;
					align.KeepAspectRatio = true;
					align.TileHorz = false;
					align.TileVert = false;
					break;
				case PictureScaleEnum.Stretch:
				case PictureScaleEnum.Scale:
					align.StretchHorz = true;
					align.StretchVert = true;
					// Stretch and Scale both fill the box; only Scale keeps the aspect ratio, so a
					// 2:1 image in a square box is letterboxed under Scale but distorted under
					// Stretch.
					align.KeepAspectRatio = ps == PictureScaleEnum.Scale;
					align.TileHorz = false;
					align.TileVert = false;
					break;
				// Tile repeats the image at its own size in both directions.
				case PictureScaleEnum.Tile:
					align.StretchHorz = false;
					align.StretchVert = false;
					align.KeepAspectRatio = true;
					align.TileHorz = true;
					align.TileVert = true;
					break;
			}

			C1.Document.ImageAlignHorzEnum h;
			C1.Document.ImageAlignVertEnum v;
			// An unknown alignment throws here, after the scale flags are already set on the new
			// object.
			PictureAlignToDocAlign(pa, out h, out v);
			align.AlignHorz = h;
			align.AlignVert = v;

			return align;
		}
		public static GrapeCity.Documents.Barcode.CodeType BarCodeEnumToCodeType(C1.Document.BarCodeEnum codeType)
		{
			// Code128_Alpha (what legacy barcode fields load as) is measured as automatic Code 128; every
			// other kind has the code type of the same name (Qrcode is QRCode).
			if (codeType == C1.Document.BarCodeEnum.Code128_Alpha)
				return GrapeCity.Documents.Barcode.CodeType.Code_128auto;
			GrapeCity.Documents.Barcode.CodeType result;
			// The ignoreCase flag matches names that differ only in letter case.
			if (System.Enum.TryParse(codeType.ToString(), true, out result))
				return result;
			// Kinds whose name has no matching code type yield None.
			return GrapeCity.Documents.Barcode.CodeType.None;
		}
		/// <summary>
		/// Returns true for empty or null input, with Transparent as the result. Otherwise it
		/// tries, in order: a color name, list-separated integers, a quoted name, then a hex form.
		/// </summary>
		public static bool TryColorFromString(string s, System.Globalization.CultureInfo culture, out System.Drawing.Color v)
		{
			if (string.IsNullOrEmpty(s))
			{
				v = C1.Interop.C1Colors.Transparent;
				return true;
			}

			v = default(System.Drawing.Color);
			if (C1.Interop.C1Colors.TryGetColorByName(s, ref v))
				return true;

			// The separator comes from the culture, so for example "255;0;0" parses under a
			// culture whose list separator is ";".
			string separator = culture.TextInfo.ListSeparator;
			// A separator at index 0 is not treated as a list, so such input falls through to the
			// later formats.
			if (s.IndexOf(separator) > 0)
			{
				string[] parts = s.Split(new string[] { separator }, int.MaxValue, System.StringSplitOptions.None);
				if (parts.Length < 2 || parts.Length > 4)
					return false;

				int[] values = new int[parts.Length];
				for (int i = 0; i < values.Length; i++)
				{
					if (!int.TryParse(parts[i], out values[i]))
						return false;
				}

				switch (values.Length)
				{
					case 3:
						// Values are cast to byte, so out-of-range numbers wrap: 300 becomes 44.
						v = C1.Interop.C1Colors.FromRgb((byte)values[0], (byte)values[1], (byte)values[2]);
						return true;
					case 4:
						v = C1.Interop.C1Colors.FromArgb((byte)values[0], (byte)values[1], (byte)values[2], (byte)values[3]);
						return true;
					default:
						v = C1.Interop.C1Colors.FromRgb(values[0]);
						return true;
				}
			}

			// Drops the first and last characters and looks up what is left as a name, so 'Red' is
			// read as Red.
			if (s.Length > 2 && (s[0] == '\'' || s[0] == '"'))
				return C1.Interop.C1Colors.TryGetColorByName(s.Substring(1, s.Length - 2), ref v);

			int pos;
			// Accepted hex shapes are #RRGGBB and #AARRGGBB, or the same digits after 0x or &h
			// (prefix matched in any case). Any other length fails.
			if ((s.Length == 7 || s.Length == 9) && s[0] == '#')
				pos = 1;
			else if ((s.Length == 8 || s.Length == 10) &&
				(s.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase) || s.StartsWith("&h", System.StringComparison.OrdinalIgnoreCase)))
				pos = 2;
			else
				return false;

			byte a, r, g, b;
			// Six digits mean no alpha part, so the color is fully opaque; with eight digits,
			// alpha is read from the first pair.
			if (s.Length - pos == 6)
			{
				a = 255;
			}
			else
			{
				if (!byte.TryParse(s.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber, culture, out a))
					return false;
				pos += 2;
			}
			if (!byte.TryParse(s.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber, culture, out r))
				return false;
			pos += 2;
			if (!byte.TryParse(s.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber, culture, out g))
				return false;
			pos += 2;
			if (!byte.TryParse(s.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber, culture, out b))
				return false;

			// For example, "#80FF0000" gives a=128, r=255, g=0, b=0.
			v = C1.Interop.C1Colors.FromArgb(a, r, g, b);
			return true;
		}
	}
}
