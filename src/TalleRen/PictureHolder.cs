/*
 * Holds a report picture in one of several forms (PictureHolderType): a ready image, a file path,
 * a URL, a script expression, or an unparsed string whose kind is settled later. The factory
 * methods and Deserialize load images through ResourceNameParser streams, and ImageFromStream and
 * ImageFromBytes decode them through the replaceable IImageFromStreamProc delegate. CalculateValue
 * resolves unparsed strings and expressions against a report. It also registers loaded images in a
 * document dictionary under the key kept in _name. Serialize writes a single property, either the
 * image itself or the string under a name for its kind, and Deserialize reads that one property
 * back.
 */
using System;
using System.Collections.Generic;
using C1.Document.Serialization;
using System.ComponentModel;
using System.IO;
using TalleRen.Serialization;
using C1.Document;
using GrapeCity.Documents.Drawing;

namespace TalleRen
{
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class PictureHolder : IC1Serializable
    {
        const string strImage = "Image";
        const string strUrl = "Url";
        const string strFile = "File";
        const string strFormula = "Expression";
        const string strSource = "Source";

        /// <summary>
        /// _str holds the expression, path, URL or raw string, depending on _type; _name is the
        /// dictionary key that CalculateValue assigns.
        /// </summary>
        private PictureHolderType _type;
        private string _str;
        private IImage _image;
		private string _name;

		#region ** internals

		internal PictureHolder()
		{
		}
        internal bool ShouldSerialize()
        {
            return _type != PictureHolderType.Empty;
        }

        /// <summary>
        /// Compares this holder with a raw value rather than with another holder. An Image holder
        /// matches by image, an Empty holder matches only null, and the string kinds match a string
        /// equal to _str.
        /// </summary>
        public bool IsSameAs(object value)
        {
            if (value as PictureHolder == this)
            {
                return true;
            }

            switch (_type)
            {
                case PictureHolderType.Image:
                    IImage otherPicture = value as IImage;
                    return _image == otherPicture;

                case PictureHolderType.Empty:
                    return value == null;

                case PictureHolderType.Expression:
                case PictureHolderType.File:
                case PictureHolderType.Url:
                case PictureHolderType.UnparsedString:
                    string thisStr = value as string;
                    if (thisStr == null)
                    {
                        return false;
                    }
                    return thisStr == _str;

                default:
                    return false;
            }
        }

		/// <summary>
		/// Clearing the key makes the next CalculateValue add the image to a dictionary again.
		/// </summary>
		internal void ClearDictionaryKey()
		{
			_name = null;
		}

		/// <summary>
		/// For these two kinds the image comes from resolution or evaluation, so dropping it forces
		/// CalculateValue to produce it again.
		/// </summary>
		internal void ResetParsedImage()
		{
			if (_type == PictureHolderType.UnparsedString || _type == PictureHolderType.Expression)
			{
				_image = null;
				_name = null;
			}
		}

        public delegate IImage IImageFromStream(MemoryStream s);
        /// <summary>
        /// This static delegate is shared by all instances and used by both ImageFromStream and
        /// ImageFromBytes, so replacing it changes how every picture is decoded.
        /// </summary>
        public static IImageFromStream IImageFromStreamProc = (MemoryStream s) => GrapeCity.Documents.Drawing.Image.FromStream(s, false, 0);

        /// <summary>
        /// Empty holders are skipped. An unparsed string is first resolved for good, into File or
        /// Url when it opens as a resource and into Expression otherwise.
        /// </summary>
        public void CalculateValue(FlexReport report, C1.Document.Dictionary dictionary)
		{
			if (_type == PictureHolderType.Empty)
            {
				return;
            }

			if (this._type == PictureHolderType.UnparsedString)
			{
				ResourceNameParser rp = ResourceNameParser.Open(this._str, FlexReport.GetActualBasePath(report));
                if (rp != null)
                {
					using (rp)
					{
						// This conversion is permanent, so later calls skip parsing and reuse the
						// loaded image.
						this._type = (rp is FileNameParser) ? PictureHolderType.File : PictureHolderType.Url;
						this._name = null;

						this._image = ImageFromStream(rp.Stream);
					}
				}
				else
                    this._type = PictureHolderType.Expression;
            }

            // A loaded, non-expression image is registered only once. The key is the dictionary
            // count before adding, so with 3 entries it becomes "3".
            if (this._type != PictureHolderType.Expression)
            {
                if (_image != null && string.IsNullOrEmpty(_name) && dictionary != null)
                {
                    _name = dictionary.Count.ToString();
                    dictionary.Add(new C1.Document.DictionaryImage(_name, this._image));
                }
            }
            else // type == picture holder type expression
            {
                // Expression results are recomputed on each call and are not registered in the
                // dictionary here.
                this._image = null;
                this._name = null;
                object value;
                // A failed evaluation leaves the image null.
                if (!report.ScriptContext.Evaluate(_str, null, out value))
                    return;

				string str = value as string;
				byte[] bytes = value as byte[];
                // A string result is tried as a file or URL first, then as base64 text.
                if (!string.IsNullOrEmpty(str))
                {
					ResourceNameParser rp = ResourceNameParser.Open(str, FlexReport.GetActualBasePath(report));
					if (rp != null)
					{
						using (rp)
						{
							this._image = ImageFromStream(rp.Stream);
						}
						return;
					}
					else
					{
						// Text that is not valid base64 leaves bytes null, because value was a
						// string and not a byte array, so no image is produced.
						try 
						{
							bytes = Convert.FromBase64String(str);
						}
						catch
						{
						}
					}
				}
                if (bytes != null)
				{
					this._image = ImageFromBytes(bytes);
				}
            }
        }

		/// <summary>
		/// Gets textual representation of the picture in current unspecified or ambient report context.
		/// </summary>
		public string StrValue
		{
			get { return _str; }
		}

		internal string ImageName
		{
			get { return _name; }
		}

		#endregion

		#region ** statics

		/// <summary>
		/// Handles every null combination by reference: a null src makes dst null, and a null dst
		/// gets a new holder. _name is not copied from src.
		/// </summary>
		public static void Assign(ref PictureHolder dst, PictureHolder src)
		{
			if (dst == null)
			{
				if (src != null)
				{
                    dst = new PictureHolder(){_image = src._image, _type = src._type, _str = src._str};
				}
			}
			else
			{
				if (src == null)
				{
					dst = null;
				}
				else
				{
					dst._image = src._image;
					dst._type = src._type;
					dst._str = src._str;
				}
			}
		}

        /// <summary>
        /// Two nulls count as the same; exactly one null never does.
        /// </summary>
        public static bool IsSameAs(PictureHolder pictureHolder, object v2)
        {
            if (pictureHolder == null && v2 == null) {
                return true;
            }
            return pictureHolder != null && v2 != null && pictureHolder.IsSameAs(v2);
        }

		internal static IImage ImageFromStream(Stream source)
		{
			// Avoid GrapeCity.Documents.Drawing.Image.FromStream because of wrong implementation of image size identification algorithm
			// which sometimes raises OutOfMemoryException (when buffered stream is expected but Stream.CanSeek property is false)
			var stream = new MemoryStream();
			// Copies the whole source, then rewinds, so the decoder reads a seekable buffer from
			// its start.
			source.CopyTo(stream);
			stream.Seek(0, SeekOrigin.Begin);
			// A decoding failure returns null instead of throwing.
			try
			{
				return IImageFromStreamProc(stream);
			}
			catch
			{
				stream.Dispose();
				return null;
			}
		}

        internal static IImage ImageFromBytes(byte[] bytes)
        {
            // Null or empty input gives no image.
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            int offset = 0;

			// Find BMP header - 21-28
			if (bytes[0] == 0x15 // Signature 1 - 21
				&& bytes[1] == 0x1C // Signature 2 - 28
				&& bytes.Length >= 80)
            {
                // From position 78 on, looks for the first 'B','M' pair and starts decoding there.
                // For example, in a 200-byte array with the pair at 90, the stream covers bytes 90
                // to 199.
                offset = 78;
                // The scan stops one byte before the end so that offset + 1 stays in range.
                for (; offset < bytes.Length - 1; offset++)
                {
                    if (bytes[offset] == 'B' && bytes[offset + 1] == 'M')
                    {
                        break;
                    }
                }

                // If the scan ran out without finding the pair, decoding starts at the fixed
                // offset 0x87 instead.
                if (bytes[offset] != 'B' || bytes[offset + 1] != 'M')
                {
                    offset = 0x87;
                }
            }

			var stream = new MemoryStream(bytes, offset, bytes.Length - offset);
			try
			{
				return IImageFromStreamProc(stream);
			}
			catch
			{
				stream.Dispose();
				return null;
			}
        }
		#endregion

        #region ** object model
        /// <summary>
        /// Returns textual representation of the picture in current unspecified or ambient report context.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Image holders show a placeholder text; every other kind shows _str, which is null
            // for Empty.
            if (this._type == PictureHolderType.Image)
                return this._image == null ? Strings.GetNoneInBrackets() : Strings.GetPictureInBrackets();
            else
                return this._str;
        }
        /// <summary>
        /// Gets the picture.
        /// </summary>
        public IImage Image
        {
            get { return _image; }
        }
		/// <summary>
		/// Gets the type of PictureHolder.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PictureHolderType Type
		{
			get { return _type; }
		}

        /// <summary>
        /// Converts a loosely typed value into a new holder. A value that matches no branch, such
        /// as a whitespace-only string or undecodable bytes, ends in ArgumentException.
        /// </summary>
        public static PictureHolder FromObject(object value, string basePath)
        {
            if (value == null)
                return new PictureHolder();

            IImage img = value as IImage;
            if (img != null)
                return new PictureHolder() { _image = img, _type = PictureHolderType.Image };

            string s = value as string;
            if (!string.IsNullOrWhiteSpace(s))
            {
                string str = s.Trim();
                // A leading '=' marks an expression, so "=Fields.Photo" stores "Fields.Photo".
                if (str[0] == '=')
                    return new PictureHolder() { _str = str.Substring(1), _type = PictureHolderType.Expression };
                // Text starting with '[' or containing no '.' is also treated as an expression, so
                // "Logo" becomes an Expression holder.
                if (str.StartsWith("[") || str.IndexOf(".") < 0)
                    return new PictureHolder() { _str = str, _type = PictureHolderType.Expression };

                // The untrimmed text is what gets opened, while the File or Url holder stores the
                // trimmed text.
                ResourceNameParser rp = ResourceNameParser.Open(s, basePath);
                if (rp != null)
                {
					using (rp)
					{
						return new PictureHolder() { _image = ImageFromStream(rp.Stream), _type = (rp is FileNameParser) ? PictureHolderType.File : PictureHolderType.Url, _str = str };
                    }
                }
                // Text that cannot be opened now is kept as-is, and CalculateValue decides its
                // kind later.
                return new PictureHolder() { _str = s, _type = PictureHolderType.UnparsedString }; // talleren load only
            }

            byte[] bytes = value as byte[];
            if (bytes != null)
            {
                img = ImageFromBytes(bytes);
                if (img != null)
                    return new PictureHolder { _image = img, _type = PictureHolderType.Image };
            }

            PictureHolder ph = value as PictureHolder;
            if (ph != null)
                return new PictureHolder() { _image = ph._image, _str = ph._str, _type = ph._type };

            throw new ArgumentException(Strings.InvalidPictureHolderParameter);
        }

        /// <summary>
        /// Assigns formula to the picture.
        /// </summary>
        /// <param name="expression">Expression</param>
        /// <returns></returns>
        public static PictureHolder FromExpression(string expression)
        {
            return new PictureHolder() { _str = expression, _type = PictureHolderType.Expression };
        }

        /// <summary>
        /// Assigns file name to the picture.
        /// </summary>
        /// <param name="fileName">Name of the picture file.</param>
        /// <param name="basePath">
        /// Base path in the current unspecified or ambient report context.
        /// PictureHolder uses basePath to locate picture resources.
        /// </param>
        /// <returns></returns>
        public static PictureHolder FromFile(string fileName, string basePath)
        {
			// A missing or unreadable file still gives a File holder that keeps the name, with a
			// null image.
			using (var fnp = FileNameParser.Open(fileName, basePath))
			{
				if (fnp == null)
				{
					return new PictureHolder() { _image = null, _str = fileName, _type = PictureHolderType.File };
				}

				return new PictureHolder() { _image = ImageFromStream(fnp.Stream), _str = fileName, _type = PictureHolderType.File };
			}
        }

        /// <summary>
        /// Assigns URL to the picture.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="basePath">
        /// Base path in the current unspecified or ambient report context.
        /// PictureHolder uses basePath to locate picture resources.
        /// </param>
        /// <returns></returns>
        public static PictureHolder FromUrl(string url, string basePath)
        {
			// A URL that cannot be fetched still gives a Url holder that keeps the URL, with a
			// null image.
			using (var up = UrlParser.Open(url, basePath))
			{
				if (up == null)
				{
					return new PictureHolder() { _image = null, _str = url, _type = PictureHolderType.Url };
				}

				return new PictureHolder() { _image = ImageFromStream(up.Stream), _str = url, _type = PictureHolderType.Url };
            }
        }
        #endregion

        #region ** IC1Serializable interface
        void IC1Serializable.Serialize(C1WriterBase writer)
        {
			// The cast requires the writer's serializer to be a TalleRenSerializer, or it throws
			// InvalidCastException.
			var s = (TalleRenSerializer)writer.Serializer;
            // Image data is written for Image holders, and for file, URL and unparsed holders only
            // when EmbedImages is set and an image is loaded. An Image holder whose image is null
            // writes nothing and so reads back as Empty.
            if (_image != null && 
                (_type == PictureHolderType.Image || 
                    ((_type == PictureHolderType.File || _type == PictureHolderType.Url || _type == PictureHolderType.UnparsedString) && s.EmbedImages)))
            {
                writer.WriteImage(strImage, _image);
            }
            else if (_type == PictureHolderType.UnparsedString)
            {
                writer.WriteString(strSource, _str);
            }
            else if (_type == PictureHolderType.Expression)
            {
                writer.WriteString(strFormula, _str);
            }
            else if (_type == PictureHolderType.File)
            {
                writer.WriteString(strFile, _str);
            }
            else if (_type == PictureHolderType.Url)
            {
                writer.WriteString(strUrl, _str);
            }
        }
        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            // No property means the holder was Empty when written.
            if (!reader.ReadProp())
            {
                _type = PictureHolderType.Empty;
                _str = null;
                _image = null;
                return;
            }
            string prop = reader.PropName;

            if (prop == strFormula)
            {
                _type = PictureHolderType.Expression;
                _str = reader.ReadString();
                _image = null;
            }
            else if (prop == strSource)
            {
                _type = PictureHolderType.UnparsedString;
                _str = reader.ReadString();
                _image = null;
            }
            else if (prop == strFile)
            {
                _type = PictureHolderType.File;
                _str = reader.ReadString();

				// The path is resolved against the serializer's BasePath; a file that is not found
				// keeps the type and path with a null image.
				using (var fnp = FileNameParser.Open(_str, reader.Serializer.BasePath))
				{
					if (fnp == null)
					{
						_image = null;
						return;
					}

					_image = ImageFromStream(fnp.Stream);
				}
            }
            else if (prop == strUrl)
            {
                _type = PictureHolderType.Url;
                _str = reader.ReadString();

				// A URL that cannot be fetched keeps the type and URL with a null image.
				using (var up = UrlParser.Open(_str, reader.Serializer.BasePath))
				{
					if (up == null)
					{
						_image = null;
						return;
					}

                    _image = ImageFromStream(up.Stream);
				}
            }
            else if (prop == strImage)
            {
                this._type = PictureHolderType.Image;
                // _str is not reset here, so an existing value is kept; an unrecognized property
                // name leaves all fields unchanged.
                this._image = reader.ReadImage();
            }
        }

        /// <summary>
        /// Left empty, because Deserialize reads the single property itself.
        /// </summary>
        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }
        #endregion
    }
}
