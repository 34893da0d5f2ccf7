using System;
using System.ComponentModel;

namespace TalleRen
{
	/// <summary>
	/// Provides localization for file/url names.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ResourceNameParser : IDisposable
	{
		/// <summary>
		/// When overriden in the derived class returns a stream instance of the resource.
		/// </summary>
		public abstract System.IO.Stream Stream { get; }

		/// <summary>
		/// Initializes a new instance of the ResourceNameParser class.
		/// </summary>
		protected ResourceNameParser()
		{
		}

		/// <summary>
		/// Releases unmanaged resources.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// Tries to parse resource location or port it.
		/// </summary>
		/// <param name="location">Path or a resource name.</param>
		/// <param name="basePath">Base path for calculating of relative paths.</param>
		/// <returns></returns>
		public static ResourceNameParser Open(string location, string basePath)
		{
			if (string.IsNullOrEmpty(location))
			{
				return null;	
			}

			// An existing file takes precedence, and URL resolution is tried only when no file is
			// found. A path that also parses as a URI is therefore read from disk.
			ResourceNameParser rp = FileNameParser.Open(location, basePath, true);
			if (rp != null)
			{
				return rp;
			}

			rp = UrlParser.Open(location, basePath);
			if (rp != null)
			{
				return rp;
			}

			return null;	// some other scheme condition
		}
	}

	/// <summary>
	/// Provides localization for file names.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FileNameParser : ResourceNameParser
    {
        /// <summary>
        /// Tags have the form "?(specialfolder.Name)". The name ends at the first ')' after the
        /// start tag.
        /// </summary>
        private const string s_specialFolderStartTag = "?(specialfolder.";
		private const string BasePath = "BasePath";
		private const string SystemDefault = "SystemDefault";

		private string _location;
		private string fileName;
		private System.IO.Stream stream;

		/// <summary>
		/// Ininitializes a new instance of the FileNameParser class.
		/// </summary>
		private FileNameParser()
		{
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing,
		/// releasing, or resetting unmanaged resources.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			// The stream is nulled after disposal, so a second Dispose does nothing.
			if (this.stream != null)
			{
				this.stream.Dispose();
				this.stream = null;
			}
		}

		/// <summary>
		/// Gets opened file stream.
		/// </summary>
		public override System.IO.Stream Stream
		{
			get
			{
				return this.stream;
			}
		}

		/// <summary>
		/// Gets the location of the file as it was written in the document.
		/// </summary>
		public string FileName
		{
            get { return this._location; }
		}

		/// <summary>
		/// Gets the absolute location of the file.
		/// </summary>
		public string FullFileName
		{
			get
			{
				return this.fileName;
			}
		}

		/// <summary>
		/// Identifies special folder tags in file name and replaces them with the folder specified.
		/// </summary>
		/// <param name="input">File name</param>
		/// <returns>Identified file name</returns>
		private static string SpecialFolderFromTag(string input, string basePath)
		{
			// "BasePath" and "SystemDefault" match in any case. Other names must match an
			// Environment.SpecialFolder member, case-sensitively. An unknown name gives an empty
			// string.
			if (string.IsNullOrEmpty(input))
			{
				return string.Empty;
			}

			if(string.Compare(input, BasePath, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return basePath;
			}

			if (string.Compare(input, SystemDefault, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}

			Environment.SpecialFolder folder;
			if (Enum.TryParse(input, out folder))
			{
				return Environment.GetFolderPath(folder);
			}
			else
			{
				return string.Empty;
			}
		}

        /// <summary>
        /// Identifies special folder tags in file name and replaces them with the folder specified.
        /// </summary>
        /// <param name="input">File name</param>
        /// <returns>Identified file name</returns>
        public static string ReplaceSpecialFolderTags(string input, string basePath)
        {
            if (string.IsNullOrEmpty(input))
            {
                return (input);
            }

            string _input = input;
            try
            {
                // Each pass replaces the leftmost tag. The loop stops once no start tag remains,
                // or no ')' follows it.
                while (true)
                {
                    int iStart = input.IndexOf(s_specialFolderStartTag, StringComparison.OrdinalIgnoreCase);
                    if (iStart < 0) // can't find start tag
                    {
                        break;
                    }

                    int iEnd = input.IndexOf(')', iStart + s_specialFolderStartTag.Length);
                    if (iEnd < 0) // can't find end tag
                    {
                        break;
                    }

                    int iFolderStart = iStart + s_specialFolderStartTag.Length;
                    int iFolderLen = iEnd - iFolderStart;
                    string insertStr = SpecialFolderFromTag(input.Substring(iFolderStart, iFolderLen), basePath);

                    string leftStr = input.Substring(0, iStart);
                    string rightStr = input.Substring(iEnd + 1);
                    // Folder and remainder are joined with exactly one separator. On Windows,
                    // "?(specialfolder.BasePath)\img.png" with base "C:\r" becomes "C:\r\img.png".
                    if (!string.IsNullOrEmpty(rightStr) && !string.IsNullOrEmpty(insertStr))
                    {
                        if (insertStr[insertStr.Length - 1] != System.IO.Path.DirectorySeparatorChar && insertStr[insertStr.Length - 1] != System.IO.Path.AltDirectorySeparatorChar)
                        {
							insertStr = insertStr + System.IO.Path.DirectorySeparatorChar;
						}
                        if (rightStr[0] == System.IO.Path.DirectorySeparatorChar || rightStr[0] == System.IO.Path.AltDirectorySeparatorChar)
                        {
                            rightStr = rightStr.Substring(1);
                        }

						input = leftStr + insertStr + rightStr;
                    }
                    else
                    {
						input = leftStr + insertStr;
					}
                }

                return input;
            }
            catch
            {
                // Any failure returns the input unchanged.
                return _input;
            }
        }

		/// <summary>
		/// Opens specified file to read it.
		/// </summary>
		/// <param name="location">Path to file to read.</param>
		/// <param name="basePath">Base path for calculating of relative paths.</param>
		/// <returns></returns>
		public static FileNameParser Open(string location, string basePath, bool openStream=true)
		{
			if (string.IsNullOrEmpty(location))
			{
				return null;
			}

            string fullPath;
            // A tagged path skips the invalid-character and rooting checks, and the replaced text
            // is used as is.
            if (location.IndexOf(s_specialFolderStartTag, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                fullPath = ReplaceSpecialFolderTags(location, basePath);
            }
            else
            {
                if (location.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                {
                    return null;
                }

                if (System.IO.Path.IsPathRooted(location))
                {
                    fullPath = location;
                }
                else
                {
                    // A relative path is resolved against basePath first, then
                    // FlexReport.DefaultBasePath, then the current directory.
                    if (!string.IsNullOrEmpty(basePath))
                    {
                        fullPath = System.IO.Path.Combine(basePath, location);
                    }
                    else if (!string.IsNullOrEmpty(FlexReport.DefaultBasePath))
                    {
                        fullPath = System.IO.Path.Combine(FlexReport.DefaultBasePath, location);
                    }
                    else
                    {
                        fullPath = System.IO.Path.Combine(Environment.CurrentDirectory, location);
                    }
                }
            }

            // A missing file gives null, which lets ResourceNameParser.Open fall through to URL
            // resolution.
            if (!System.IO.File.Exists(fullPath))
            {
				return null;
			}

			try
			{
                System.IO.Stream stream;
                // With openStream false the parser carries only path information, and Stream is
                // null.
                if (openStream)
                {
                    // FileShare.Read lets others read the file at the same time but not write to
                    // it.
                    stream = new System.IO.FileStream(fullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read,
					    System.IO.FileShare.Read);
                }
                else
                {
                    stream = null;
                }
				// The caller owns the parser, and Dispose closes the stream.
				return new FileNameParser()
				{
					_location = location,
					fileName = fullPath,
					stream = stream
				};
			}
			catch
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Provides localization for url names.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class UrlParser : ResourceNameParser
	{
		private string location;
		private System.Uri uri;
		private System.Net.WebResponse webResponse;
		private System.IO.Stream stream;

		/// <summary>
		/// Initializes a new instance of the UrlParser class.
		/// </summary>
		private UrlParser()
		{
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing,
		/// releasing, or resetting unmanaged resources.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			if (this.webResponse != null)
			{
				this.webResponse.Dispose();
				this.webResponse = null;
			}
			if (this.stream != null)
			{
				this.stream.Dispose();
				this.stream = null;
			}
		}

		/// <summary>
		/// Gets stream for the url.
		/// </summary>
		public override System.IO.Stream Stream
		{
			get
			{
				return this.stream;
			}
		}

		/// <summary>
		/// Gets the location of the resource as it was written in the document.
		/// </summary>
		public string Location
		{
			get
			{
				return this.location;
			}
		}

		/// <summary>
		/// Gets the uniform resource identifier (URI) for the resource.
		/// </summary>
		public System.Uri Uri
		{
			get
			{
				return this.uri;
			}
		}

		/// <summary>
		/// Opens the specified resource to read it.
		/// </summary>
		/// <param name="location">Path or a resource name.</param>
		/// <param name="basePath">Base path for calculating of relative paths.</param>
		/// <returns></returns>
		public static UrlParser Open(string location, string basePath)
		{
			Uri uri;
			// RelativeOrAbsolute accepts most strings, so nearly every location reaches the steps
			// below.
			if (!Uri.TryCreate(location, UriKind.RelativeOrAbsolute, out uri))
			{
				return null;	// can't create Uri
			}

			try
			{
				// A relative URI is resolved against the same base order as files. If no absolute
				// parent can be made, the URI stays relative and the request fails into the catch
				// below.
				if (!uri.IsAbsoluteUri)
				{
                    Uri parentUri;
                    bool parentCreated;

                    if (!string.IsNullOrEmpty(basePath))
                    {
                        parentCreated = Uri.TryCreate(basePath, UriKind.Absolute, out parentUri);
                    }
                    else if (!string.IsNullOrEmpty(FlexReport.DefaultBasePath))
                    {
                        parentCreated = Uri.TryCreate(FlexReport.DefaultBasePath, UriKind.Absolute, out parentUri);
                    }
                    else
                    {
                        parentCreated = Uri.TryCreate(Environment.CurrentDirectory, UriKind.Absolute, out parentUri);
                    }
                    Uri absoluteUri;
                    if (parentCreated && Uri.TryCreate(parentUri, uri, out absoluteUri))
					{
						// With a file parent, locations containing invalid path characters are
						// rejected.
						if (parentUri.IsFile)
						{
							if (string.IsNullOrEmpty(location) || location.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
							{
								return null;
							}
						}

						uri = absoluteUri;
					}
				}

                using (var client = new System.Net.Http.HttpClient())
                {
                    // Blocks until the response arrives. Any exception here, including one from
                    // the failed task, is caught below and returns null.
                    var result = client.GetAsync(uri).Result;

                    // A non-success status gives null, just as a missing file does.
                    if (result.IsSuccessStatusCode)
                    {
                        var rs = result.Content.ReadAsStreamAsync().Result;
                        var up = new UrlParser()
                        {
                            location = location,
							uri = uri,
							stream = rs
						};
                        return up;
                    }
                    return null;
                }
			}
			catch
			{
				return null;
			}
		}
	}
}
