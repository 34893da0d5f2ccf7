// Stand-in for the outside document library's C1.Document.C1Document: body sections, units, root style, dictionary, document info and outline.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace C1.Document
{
    /// <summary>Options keeping the document compatible with other producers.</summary>
    public class CompatibilityOptions
    {
        public BordersModeEnum BordersMode { get; set; }

        internal void Reset()
        {
            BordersMode = BordersModeEnum.Default;
        }
    }

    /// <summary>The sections of the document body.</summary>
    public class RenderSectionCollection : Collection<RenderSection>
    {
    }

    /// <summary>The body of a document.</summary>
    public class DocumentBody
    {
        private readonly RenderSectionCollection _sections = new RenderSectionCollection();

        public RenderSectionCollection Sections { get { return _sections; } }
    }

    /// <summary>A document: sections of render objects, its styles, named resources, information and outline.</summary>
    public class C1Document
    {
        private readonly DocumentBody _body = new DocumentBody();
        private readonly CompatibilityOptions _compatibilityOptions = new CompatibilityOptions();
        private readonly Dictionary _dictionary = new Dictionary();
        private readonly OutlineNodeCollection _outlines = new OutlineNodeCollection();
        private readonly Style _style;
        private DocumentInfo _documentInfo = new DocumentInfo();

        public C1Document()
        {
            MeasurementUnits = UnitTypeEnum.Document;
            _style = new Style();
        }

        public DocumentBody Body { get { return _body; } }

        /// <summary>The units of all sizes and positions in the document.</summary>
        public UnitTypeEnum MeasurementUnits { get; set; }

        public CompatibilityOptions CompatibilityOptions { get { return _compatibilityOptions; } }

        /// <summary>The root style; its <see cref="Style.Children"/> hold the document's styles.</summary>
        public Style Style { get { return _style; } }

        /// <summary>Named resources (images).</summary>
        public Dictionary Dictionary { get { return _dictionary; } }

        public DocumentInfo DocumentInfo
        {
            get { return _documentInfo; }
            set { _documentInfo = value ?? new DocumentInfo(); }
        }

        /// <summary>The top-level outline entries.</summary>
        public OutlineNodeCollection Outlines { get { return _outlines; } }

        /// <summary>Removes all content: sections, styles, resources, information and outline; units go back to the default.</summary>
        public void Clear()
        {
            _body.Sections.Clear();
            _style.Clear();
            _style.Children.Clear();
            _dictionary.Clear();
            _outlines.Clear();
            _documentInfo = new DocumentInfo();
            _compatibilityOptions.Reset();
            MeasurementUnits = UnitTypeEnum.Document;
        }
    }

    /// <summary>Information about a document (author, title ...).</summary>
    public class DocumentInfo
    {
        private readonly List<string> _keywords = new List<string>();

        public string Author { get; set; }

        public string Title { get; set; }

        public string Subject { get; set; }

        public string Creator { get; set; }

        /// <summary>Sets the keywords from a text (separated by commas or semicolons).</summary>
        public void SetKeywordsAsText(string text)
        {
            _keywords.Clear();
            if (string.IsNullOrEmpty(text))
                return;
            foreach (string k in text.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string t = k.Trim();
                if (t.Length > 0)
                    _keywords.Add(t);
            }
        }
    }

    /// <summary>A named resource of a document.</summary>
    public abstract class DictionaryItem
    {
        protected DictionaryItem(string name)
        {
            Name = name;
        }

        public string Name { get; internal set; }

        /// <summary>The dictionary holding the item.</summary>
        public Dictionary Owner { get; internal set; }
    }

    /// <summary>A named image.</summary>
    public class DictionaryImage : DictionaryItem
    {
        public DictionaryImage(string name) : base(name)
        {
        }

        public DictionaryImage(string name, GrapeCity.Documents.Drawing.IImage image) : base(name)
        {
            Image = image;
        }

        public GrapeCity.Documents.Drawing.IImage Image { get; set; }
    }

    /// <summary>The named resources of a document; names are unique (case-insensitive).</summary>
    public class Dictionary : Collection<DictionaryItem>
    {
        private readonly Dictionary<string, DictionaryItem> _byName = new Dictionary<string, DictionaryItem>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The item of the name, or null.</summary>
        public DictionaryItem this[string name]
        {
            get
            {
                DictionaryItem item;
                if (name != null && _byName.TryGetValue(name, out item))
                    return item;
                return null;
            }
        }

        /// <summary>A name not used yet: <paramref name="baseName"/> itself, else with a number appended.</summary>
        public string GetUniqueName(string baseName)
        {
            if (string.IsNullOrEmpty(baseName))
                baseName = "Item";
            if (!_byName.ContainsKey(baseName))
                return baseName;
            for (int i = 1; ; i++)
            {
                string n = baseName + i.ToString(CultureInfo.InvariantCulture);
                if (!_byName.ContainsKey(n))
                    return n;
            }
        }

        protected override void InsertItem(int index, DictionaryItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (string.IsNullOrEmpty(item.Name))
                item.Name = GetUniqueName(null);
            if (_byName.ContainsKey(item.Name))
                throw new ArgumentException("The dictionary already holds an item named '" + item.Name + "'.");
            base.InsertItem(index, item);
            _byName.Add(item.Name, item);
            item.Owner = this;
        }

        protected override void SetItem(int index, DictionaryItem item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            DictionaryItem item = this[index];
            _byName.Remove(item.Name);
            item.Owner = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (DictionaryItem item in this)
                item.Owner = null;
            _byName.Clear();
            base.ClearItems();
        }
    }

    /// <summary>An outline entry: a caption, where it leads, and child entries.</summary>
    public class OutlineNode
    {
        private readonly OutlineNodeCollection _children;

        public OutlineNode()
        {
            _children = new OutlineNodeCollection();
        }

        public string Caption { get; set; }

        public C1LinkTargetBase LinkTarget { get; set; }

        public OutlineNodeCollection Children { get { return _children; } }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>Outline entries (top level of a document, or children of an entry).</summary>
    public class OutlineNodeCollection : Collection<OutlineNode>
    {
    }
}
