/*
 * Keeps the FontData entries owned by a FlexReport and finds them by name and style. Each item's
 * PropertyChanged gets the collection's own PropertyChanged handlers when it is inserted or set,
 * and loses them when it is removed or cleared. FindFont prefers an exact name, bold and italic
 * match, and otherwise falls back to a same-name entry. Default adds a placeholder entry on first
 * use when the collection is empty.
 */
using System;
using System.ComponentModel;
using C1.Document.Serialization;

namespace TalleRen
{
	public class FontDataCollection : C1.Document.NotifyCollection<FontData>, IC1SerializableCollection
	{
		private FlexReport _report;

        internal FontDataCollection(FlexReport report)
        {
            _report = report;
        }

		/// <summary>
		/// Serialization writes this collection only when it holds at least one font.
		/// </summary>
		internal bool ShouldSerialize()
		{
			return Count > 0;
		}

		/// <summary>
		/// Clears each item's own data first; the following Clear then runs ClearItems, which also
		/// detaches and resets every item.
		/// </summary>
		internal void ReleaseFonts()
		{
			foreach (FontData data in this)
				data.Clear();
			Clear();
		}

		/// <summary>
		/// Rebuilds this collection from src, giving each copy a cloned font while sharing the
		/// embedding flag, data and original path with the source entry.
		/// </summary>
		internal virtual void CopyFrom(C1.Document.NotifyCollection<FontData> src)
		{
			Clear();
			foreach (FontData fd in src)
			{
				FontData newFd = new FontData(fd.Font.Clone(), FontEmbedType.None);   // clone .NET font
				newFd.Embed = fd.Embed;

                newFd.Data = fd.Data;
                newFd._originalPath = fd._originalPath;

				newFd.PropertyChanged += this.PropertyChanged;
				Add(newFd);
			}
		}

		/// <summary>
		/// Finds FontData item by font/bol/italic parameters from collection. 
		/// </summary>
		/// <param name="fontName"></param>
		/// <param name="bold"></param>
		/// <param name="italic"></param>
		/// <returns></returns>
		public FontData FindFont(string fontName, bool bold, bool italic)
		{
			// Null or empty names never match anything.
			if (string.IsNullOrEmpty(fontName))
			{
				return null;
			}

			// Holds the last entry whose name matched without matching the style. For example,
			// with [Arial regular, Arial bold] a search for Arial italic returns Arial bold.
			FontData firstRes = null;
			foreach (FontData fontData in this.Items)
			{
			    // string.Equals is ordinal and case-sensitive, so "arial" does not match "Arial".
			    if (fontData.Font.Name.Equals(fontName))
			    {
                    if (fontData.Font.Bold == bold && fontData.Font.Italic == italic)
                    {
                        return fontData;
                    }

				    firstRes = fontData;
                }
			}
			return firstRes;
		}


        /// <summary>
        /// Finds FontData item by font from collection.
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public FontData FindFont(C1.Util.Font font, bool strictly = false)
        {
            // A null font returns the first entry; on an empty collection the loop below has
            // nothing to check, so the result is null.
            if (font == null && this.Count > 0)
                return this[0];

            FontData firstRes = null;
            foreach (FontData fontData in Items)
            {
                // An entry whose Font compares equal with == wins immediately, before names are
                // compared.
                if (fontData.Font == font)
                {
                    return fontData;
                }

				if (fontData.Font.Name.Equals(font.Name))
                {
                    if (fontData.Font.Bold == font.Bold && fontData.Font.Italic == font.Italic)
                    {
                        return fontData;
                    }

                    // In strict mode only an exact style match counts, so a same-name entry with
                    // another style yields null.
                    if (!strictly)
                    {
                        {
                            firstRes = fontData;
                        }
                    }
                }
            }
            return firstRes;
        }


        /// <summary>
        /// Gets the report object that owns this collection.
        /// </summary>
        public FlexReport Report
        {
            get { return _report; }
        }

		/// <summary>
		/// Gets the default FontData in collection.
		/// </summary>
		public FontHolder Default
		{
			get 
			{
				// Reading Default is not side-effect free: on an empty collection it adds the
				// placeholder, so Count becomes 1.
				if (Count == 0)
				{
					// create default
					Add(new FontData(new FontHolder(null), FontEmbedType.None));
				}
				return this[0];
			}
		}

        /// <summary>
        /// Detaches the handlers and resets each item before the base class empties the list.
        /// </summary>
        protected override void ClearItems()
        {
            foreach(FontData childItem in this)
            {
                childItem.PropertyChanged -= this.PropertyChanged;
                childItem.Reset();
            }
            base.ClearItems();
        }

		protected override void InsertItem(int index, FontData item)
		{
			item.PropertyChanged += this.PropertyChanged;
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			// The handlers are detached only for an in-range index; any other index is passed on
			// unchanged to the base class.
			if (index >= 0 && index < this.Count)
			{
				this[index].PropertyChanged -= this.PropertyChanged;
			}
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, FontData item)
		{
			if (index >= 0 && index < this.Count)
			{
				this[index].PropertyChanged -= this.PropertyChanged;
			}
			item.PropertyChanged += this.PropertyChanged;
			base.SetItem(index, item);
		}




		#region IC1SerializableCollection
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The serializer adds through this method; an item the collection already contains is
        /// skipped, so loading it twice keeps one entry.
        /// </summary>
        void IC1SerializableCollection.Add(object item)
        {
            FontData fontData = item as FontData;
            if (!Contains(fontData))
            {
                this.Add(fontData);
            }
        }
		#endregion
	}
}
