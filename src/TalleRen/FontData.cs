using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using C1.Document.Serialization;
using TalleRen.Serialization;

namespace TalleRen
{
	/// <summary>
	/// An entry of the report's Fonts list: a font used by the report, whether its data is saved
	/// with the report, the font file's data, and the characters the report shows in it.
	/// </summary>
	public class FontData : FontHolder
	{
		#region Fields

		private static readonly DataPropsTable s_DataProps = new DataPropsTable();

		/// <summary>
		/// Font files already read, by path; shared by all reports until released.
		/// </summary>
		private static readonly Dictionary<string, byte[]> s_FontFiles = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		private FontEmbedType _embed;
		private byte[] _data;
		private readonly HashSet<char> _usedChars = new HashSet<char>();

		/// <summary>
		/// The file the font data comes from, if any.
		/// </summary>
		internal string _originalPath;

		#endregion

		#region Ctors

		// used when the Fonts list is read
		private FontData()
		{
		}

		/// <summary>
		/// Creates an entry for the font a holder hands out.
		/// </summary>
		public FontData(FontHolder font, FontEmbedType embed)
			: base(font == null ? null : font.Font)
		{
			_embed = embed;
		}

		/// <summary>
		/// Creates an entry for the specified font.
		/// </summary>
		public FontData(C1.Util.Font font, FontEmbedType embed)
			: base(font)
		{
			_embed = embed;
		}

		#endregion

		#region Public

		/// <summary>
		/// Gets or sets whether the font data is saved with the report.
		/// </summary>
		[DefaultValue(FontEmbedType.None)]
		public FontEmbedType Embed
		{
			get { return _embed; }
			set
			{
				if (_embed == value)
					return;
				_embed = value;
				OnPropertyChanged("Embed");
			}
		}

		/// <summary>
		/// Gets or sets the font file's data; when none was set, the file at the original path is read.
		/// </summary>
		[Browsable(false)]
		public byte[] Data
		{
			get
			{
				if (_data == null && !string.IsNullOrEmpty(_originalPath))
					_data = ReadFontFile(_originalPath);
				return _data;
			}
			set { _data = value; }
		}

		#endregion

		#region Internal

		/// <summary>
		/// Records the characters of a text shown in this font.
		/// </summary>
		internal void Add(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			foreach (char c in text)
				_usedChars.Add(c);
		}

		/// <summary>
		/// Drops the font data and the recorded characters.
		/// </summary>
		internal void Clear()
		{
			_data = null;
			_usedChars.Clear();
		}

		/// <summary>
		/// Reads an entry of the older layout format (a Fonts/Font node).
		/// </summary>
		internal void Import(XmlNodeWrapperBase node)
		{
			string name = Legacy.Utils.ReadString(node, "Name", null);
			float size = Legacy.Utils.ReadFloat(node, "Size", -1f);
			if (!string.IsNullOrEmpty(name) && size > 0)
			{
				C1.Util.FontStyle style = C1.Util.FontStyle.Regular;
				if (Legacy.Utils.ReadBool(node, "Bold", false))
					style |= C1.Util.FontStyle.Bold;
				if (Legacy.Utils.ReadBool(node, "Italic", false))
					style |= C1.Util.FontStyle.Italic;
				if (Legacy.Utils.ReadBool(node, "Underline", false))
					style |= C1.Util.FontStyle.Underline;
				if (Legacy.Utils.ReadBool(node, "Strikethrough", false))
					style |= C1.Util.FontStyle.Strikethrough;
				Font = new C1.Util.Font(name, size, style);
			}
			string data = Legacy.Utils.ReadString(node, "Data", null);
			if (!string.IsNullOrEmpty(data))
			{
				_data = Convert.FromBase64String(data);
				_embed = FontEmbedType.Full;
			}
		}

		internal static void ReleaseFontFiles()
		{
			lock (s_FontFiles)
				s_FontFiles.Clear();
		}

		private static byte[] ReadFontFile(string path)
		{
			lock (s_FontFiles)
			{
				byte[] bytes;
				if (!s_FontFiles.TryGetValue(path, out bytes))
				{
					bytes = File.Exists(path) ? File.ReadAllBytes(path) : null;
					s_FontFiles[path] = bytes;
				}
				return bytes;
			}
		}

		#endregion

		#region Serialization

		protected override IC1PropsTable GetPropsTable()
		{
			return s_DataProps;
		}

		/// <summary>
		/// The font, the embedding, and the data when the entry or the save asks for embedding.
		/// </summary>
		private class DataPropsTable : PropsTable<FontData>
		{
			private const string c_Embed = "Embed";
			private const string c_Data = "Data";

			public DataPropsTable()
			{
				RegisterProp(c_Embed,
					(w, o) => w.WriteEnum(c_Embed, o._embed, FontEmbedType.None),
					(r, o) => o._embed = r.ReadEnum<FontEmbedType>());
				RegisterProp(c_Data,
					(w, o) =>
					{
						TalleRenSerializer s = w.Serializer as TalleRenSerializer;
						if (o._embed != FontEmbedType.None || (s != null && s.EmbedFonts != FontEmbedType.None))
							w.WriteBytesIfNotEmpty(c_Data, o.Data);
					},
					(r, o) => o._data = r.ReadBytes());
			}
		}

		#endregion
	}
}
