// Stand-in for the outside document library's C1.Document.Style and StyleCollection: style values inherited through Parents.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using C1.Interop;

namespace C1.Document
{
    /// <summary>
    /// A set of visual properties. A value not set on the style itself is taken from <see cref="Parents"/>
    /// (and so on up the chain), else the property's default.
    /// </summary>
    public class Style
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private Style _parents;
        private StyleCollection _owner;
        private StyleCollection _children;

        public Style()
        {
        }

        /// <summary>The style values are inherited from.</summary>
        public Style Parents
        {
            get { return _parents; }
            set { _parents = value; }
        }

        /// <summary>The collection holding this style; setting it adds the style to the collection.</summary>
        public StyleCollection Owner
        {
            get { return _owner; }
            set
            {
                if (_owner == value)
                    return;
                if (_owner != null)
                    _owner.Remove(this);
                if (value != null)
                    value.Add(this);
                else
                    _owner = null;
            }
        }

        internal void SetOwner(StyleCollection owner)
        {
            _owner = owner;
        }

        /// <summary>Styles owned by this style.</summary>
        public StyleCollection Children
        {
            get
            {
                if (_children == null)
                    _children = new StyleCollection();
                return _children;
            }
        }

        #region value storage

        private T Get<T>(string name, T def)
        {
            for (Style s = this; s != null; s = s._parents)
            {
                object v;
                if (s._values.TryGetValue(name, out v))
                    return (T)v;
            }
            return def;
        }

        private void Set(string name, object value)
        {
            _values[name] = value;
        }

        /// <summary>Removes all values set on this style.</summary>
        public void Clear()
        {
            _values.Clear();
        }

        #endregion

        #region font and text

        public string FontName
        {
            get { return Get("FontName", "Arial"); }
            set { Set("FontName", value); }
        }

        /// <summary>Font size in points.</summary>
        public float FontSize
        {
            get { return Get("FontSize", 10f); }
            set { Set("FontSize", value); }
        }

        public C1FontStyle FontStyle
        {
            get { return Get("FontStyle", C1FontStyle.Normal); }
            set { Set("FontStyle", value); }
        }

        public C1FontWeight FontWeight
        {
            get { return Get("FontWeight", C1FontWeight.Normal); }
            set { Set("FontWeight", value); }
        }

        public C1TextDecoration TextDecoration
        {
            get { return Get("TextDecoration", C1TextDecoration.None); }
            set { Set("TextDecoration", value); }
        }

        /// <summary>Embedded font file data, if any.</summary>
        public byte[] FontData
        {
            get { return Get<byte[]>("FontData", null); }
            set { Set("FontData", value); }
        }

        public CultureInfo Culture
        {
            get { return Get<CultureInfo>("Culture", null); }
            set { Set("Culture", value); }
        }

        public bool RightToLeft
        {
            get { return Get("RightToLeft", false); }
            set { Set("RightToLeft", value); }
        }

        public Color ForeColor
        {
            get { return Get("ForeColor", Color.Black); }
            set { Set("ForeColor", value); }
        }

        public AlignHorzEnum TextAlignHorz
        {
            get { return Get("TextAlignHorz", AlignHorzEnum.Left); }
            set { Set("TextAlignHorz", value); }
        }

        public AlignVertEnum TextAlignVert
        {
            get { return Get("TextAlignVert", AlignVertEnum.Top); }
            set { Set("TextAlignVert", value); }
        }

        public WritingMode WritingMode
        {
            get { return Get("WritingMode", WritingMode.Horizontal); }
            set { Set("WritingMode", value); }
        }

        public TextFitMode TextFitMode
        {
            get { return Get("TextFitMode", TextFitMode.None); }
            set { Set("TextFitMode", value); }
        }

        /// <summary>Text rotation in degrees.</summary>
        public float TextAngle
        {
            get { return Get("TextAngle", 0f); }
            set { Set("TextAngle", value); }
        }

        /// <summary>Line spacing in percent (100 is normal).</summary>
        public float LineSpacing
        {
            get { return Get("LineSpacing", 100f); }
            set { Set("LineSpacing", value); }
        }

        public bool WordWrap
        {
            get { return Get("WordWrap", true); }
            set { Set("WordWrap", value); }
        }

        #endregion

        #region box

        public Color BackColor
        {
            get { return Get("BackColor", Color.Transparent); }
            set { Set("BackColor", value); }
        }

        /// <summary>Background brush (set instead of <see cref="BackColor"/> for non-solid fills).</summary>
        public C1Brush Brush
        {
            get { return Get<C1Brush>("Brush", null); }
            set { Set("Brush", value); }
        }

        /// <summary>The border lines.</summary>
        public Border Borders
        {
            get { return Get<Border>("Borders", null); }
            set { Set("Borders", value); }
        }

        /// <summary>The effective border (an empty border when none is set).</summary>
        public Border GetBorder()
        {
            return Borders ?? new Border();
        }

        /// <summary>Space between the border and the content, in document units.</summary>
        public Thickness Padding
        {
            get { return Get("Padding", new Thickness(0, 0, 0, 0)); }
            set { Set("Padding", value); }
        }

        public ImageAlign ImageAlign
        {
            get { return Get("ImageAlign", new ImageAlign(ImageAlignHorzEnum.Center, ImageAlignVertEnum.Center, false, false, false, false, false)); }
            set { Set("ImageAlign", value); }
        }

        #endregion

        #region shapes

        public Line ShapeLine
        {
            get { return Get<Line>("ShapeLine", null); }
            set { Set("ShapeLine", value); }
        }

        public Color ShapeFillColor
        {
            get { return Get("ShapeFillColor", Color.Transparent); }
            set { Set("ShapeFillColor", value); }
        }

        public C1Brush ShapeFillBrush
        {
            get { return Get<C1Brush>("ShapeFillBrush", null); }
            set { Set("ShapeFillBrush", value); }
        }

        #endregion
    }

    /// <summary>A collection of styles; adding a style makes the collection its owner.</summary>
    public class StyleCollection : Collection<Style>
    {
        public StyleCollection()
        {
        }

        protected override void InsertItem(int index, Style item)
        {
            base.InsertItem(index, item);
            item.SetOwner(this);
        }

        protected override void SetItem(int index, Style item)
        {
            this[index].SetOwner(null);
            base.SetItem(index, item);
            item.SetOwner(this);
        }

        protected override void RemoveItem(int index)
        {
            this[index].SetOwner(null);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Style s in this)
                s.SetOwner(null);
            base.ClearItems();
        }
    }
}
