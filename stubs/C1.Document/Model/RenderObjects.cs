// Stand-in for the outside document library's C1.Document render objects: RenderObject and its kinds (area, section, text, value, paragraph, image, barcode, shapes, chart).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace C1.Document
{
    /// <summary>Base of the objects of a document that have a style and may have a hyperlink.</summary>
    public abstract class DocumentObject
    {
        private Style _style;

        /// <summary>The object's own style; its values not set are taken from <see cref="Style.Parents"/>.</summary>
        public Style Style
        {
            get
            {
                if (_style == null)
                    _style = new Style();
                return _style;
            }
        }

        public C1Hyperlink Hyperlink { get; set; }
    }

    /// <summary>
    /// An object of the document's object tree. What it shows on a page is told by its fragments
    /// (<see cref="RenderFragment"/>), each with its own bounds.
    /// </summary>
    public abstract class RenderObject : DocumentObject
    {
        private RenderObjectCollection _childObjects;

        protected RenderObject()
        {
            BordersSplitHorzMode = BordersSplitMode.Default;
            BordersSplitVertMode = BordersSplitMode.Default;
        }

        /// <summary>The object whose <see cref="ChildObjects"/> holds this one, or null.</summary>
        public RenderObject Owner { get; internal set; }

        /// <summary>Child objects; adding one makes this object its owner.</summary>
        public RenderObjectCollection ChildObjects
        {
            get
            {
                if (_childObjects == null)
                    _childObjects = new RenderObjectCollection(this);
                return _childObjects;
            }
        }

        /// <summary>Name a link can point at.</summary>
        public string Bookmark { get; set; }

        public int ZOrder { get; set; }

        public object Tag { get; set; }

        public BordersSplitMode BordersSplitVertMode { get; set; }

        public BordersSplitMode BordersSplitHorzMode { get; set; }

        /// <summary>Forced page breaks before and after the object.</summary>
        public ForcePageBreakEnum LayoutBreak { get; set; }

        /// <summary>A short name of the object's kind ("Text", "Image", ...), as exporters write it.</summary>
        public virtual string KindName
        {
            get
            {
                string n = GetType().Name;
                return n.StartsWith("Render", StringComparison.Ordinal) ? n.Substring(6) : n;
            }
        }

        /// <summary>The text the object shows, or null when it shows none.</summary>
        public virtual string GetText()
        {
            return null;
        }

        public override string ToString()
        {
            string t = GetText();
            return t == null ? KindName : KindName + " \"" + t + "\"";
        }
    }

    /// <summary>The child objects of a render object.</summary>
    public class RenderObjectCollection : Collection<RenderObject>
    {
        private readonly RenderObject _owner;

        public RenderObjectCollection(RenderObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, RenderObject item)
        {
            base.InsertItem(index, item);
            if (item != null)
                item.Owner = _owner;
        }

        protected override void SetItem(int index, RenderObject item)
        {
            if (this[index] != null && this[index].Owner == _owner)
                this[index].Owner = null;
            base.SetItem(index, item);
            if (item != null)
                item.Owner = _owner;
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] != null && this[index].Owner == _owner)
                this[index].Owner = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (RenderObject ro in this)
                if (ro != null && ro.Owner == _owner)
                    ro.Owner = null;
            base.ClearItems();
        }
    }

    /// <summary>A container of other objects.</summary>
    public class RenderArea : RenderObject
    {
    }

    /// <summary>Page header, footer and watermark objects of a section.</summary>
    public class PageLayout
    {
        public RenderObject PageHeader { get; set; }

        public RenderObject PageFooter { get; set; }

        public RenderObject Watermark { get; set; }
    }

    /// <summary>The page layouts of a section.</summary>
    public class PageLayouts
    {
        private readonly PageLayout _default = new PageLayout();

        public PageLayout Default { get { return _default; } }
    }

    /// <summary>A section of the document body: its objects and page layouts.</summary>
    public class RenderSection : RenderObject
    {
        private readonly PageLayouts _pageLayouts = new PageLayouts();

        public PageLayouts PageLayouts { get { return _pageLayouts; } }
    }

    /// <summary>Base of the objects that show text.</summary>
    public abstract class RenderTextBase : RenderObject
    {
        /// <summary>The text shown.</summary>
        public abstract string Text { get; set; }

        public override string GetText()
        {
            return Text;
        }

        /// <summary>Sets the text shown (a value object keeps the value and its format too).</summary>
        public virtual void SetValue(object value, string text, string format)
        {
            Text = text;
        }

        /// <summary>Adds the object's text (from <paramref name="start"/>, <paramref name="length"/> characters or -1 for all) to a layout.</summary>
        internal virtual void AddTextTo(C1.Document.Util.C1TextLayout layout, int start, int length)
        {
            string t = Text ?? string.Empty;
            layout.AddText(Slice(t, start, length), C1TextFormat.FromStyle(Style));
        }

        internal static string Slice(string t, int start, int length)
        {
            if (t == null)
                return string.Empty;
            if (start < 0)
                start = 0;
            if (start > t.Length)
                start = t.Length;
            if (length < 0 || start + length > t.Length)
                length = t.Length - start;
            return t.Substring(start, length);
        }
    }

    /// <summary>Plain text.</summary>
    public class RenderText : RenderTextBase
    {
        public override string Text { get; set; }
    }

    /// <summary>Information for values a renderer completes itself (page numbers).</summary>
    public class PageNumberingInfo
    {
        public string FormatString;
    }

    /// <summary>A value with its format and the text it shows.</summary>
    public class RenderValue : RenderTextBase
    {
        private object _value;
        private string _text;

        /// <summary>The value; setting it shows its plain text.</summary>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                _text = value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        /// <summary>Format string the text was made with.</summary>
        public string Format { get; set; }

        public override string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>Extra information for the renderer, e.g. <see cref="PageNumberingInfo"/>.</summary>
        public object SpecialInfo { get; set; }

        /// <summary>Sets the value, the text shown for it and its format.</summary>
        public override void SetValue(object value, string text, string format)
        {
            _value = value;
            _text = text;
            Format = format;
        }
    }

    /// <summary>Base of the runs of a paragraph.</summary>
    public abstract class RenderParagraphObject : DocumentObject
    {
        /// <summary>The paragraph holding the run.</summary>
        public RenderParagraph Owner { get; internal set; }

        /// <summary>The text of the run.</summary>
        public abstract string GetText();
    }

    /// <summary>A run of plain text.</summary>
    public class RenderParagraphText : RenderParagraphObject
    {
        public RenderParagraphText()
        {
        }

        public RenderParagraphText(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public override string GetText()
        {
            return Text;
        }
    }

    /// <summary>A run showing a value.</summary>
    public class RenderParagraphValue : RenderParagraphObject
    {
        private string _text;

        public string Format { get; set; }

        public object SpecialInfo { get; set; }

        /// <summary>Sets the value shown; the run shows <paramref name="text"/>, the value as formatted by the caller.</summary>
        public void SetValue(object value, string text, string format)
        {
            _text = text;
            Format = format;
        }

        public override string GetText()
        {
            return _text;
        }
    }

    /// <summary>The runs of a paragraph.</summary>
    public class RenderParagraphContent : Collection<RenderParagraphObject>
    {
        private readonly RenderParagraph _owner;

        public RenderParagraphContent(RenderParagraph owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, RenderParagraphObject item)
        {
            base.InsertItem(index, item);
            item.Owner = _owner;
        }

        protected override void SetItem(int index, RenderParagraphObject item)
        {
            base.SetItem(index, item);
            item.Owner = _owner;
        }
    }

    /// <summary>Text made of runs, each with its own style.</summary>
    public class RenderParagraph : RenderTextBase
    {
        private readonly RenderParagraphContent _content;

        public RenderParagraph()
        {
            _content = new RenderParagraphContent(this);
        }

        public RenderParagraphContent Content { get { return _content; } }

        /// <summary>The text of all runs; setting it replaces the runs with one plain run.</summary>
        public override string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (RenderParagraphObject o in _content)
                    sb.Append(o.GetText());
                return sb.ToString();
            }
            set
            {
                _content.Clear();
                _content.Add(new RenderParagraphText(value));
            }
        }

        internal override void AddTextTo(C1.Document.Util.C1TextLayout layout, int start, int length)
        {
            int end = length < 0 ? int.MaxValue : start + length;
            int pos = 0;
            foreach (RenderParagraphObject o in _content)
            {
                string t = o.GetText() ?? string.Empty;
                int a = Math.Max(start, pos), b = (int)Math.Min((long)end, (long)pos + t.Length);
                if (b > a)
                {
                    // a run without a style of its own is shown in the paragraph's style
                    layout.AddText(t.Substring(a - pos, b - a), C1TextFormat.FromStyle(o.Style.Parents != null ? o.Style : Style));
                }
                pos += t.Length;
            }
        }
    }

    /// <summary>An image, given directly or by the name of an image in the document's dictionary.</summary>
    public class RenderImage : RenderObject
    {
        public GrapeCity.Documents.Drawing.IImage Image { get; set; }

        /// <summary>Name of a <see cref="DictionaryImage"/> of the document.</summary>
        public string ImageName { get; set; }

        public override string GetText()
        {
            return null;
        }
    }

    /// <summary>A barcode of some kind showing a text.</summary>
    public class RenderBarCode : RenderObject
    {
        private readonly BarcodeOptions _options = new BarcodeOptions();

        public RenderBarCode()
        {
            BarCodeType = BarCodeEnum.Qrcode;
        }

        /// <summary>The encoded text.</summary>
        public string Text { get; set; }

        public BarCodeEnum BarCodeType { get; set; }

        public BarcodeOptions Options { get { return _options; } }

        public override string GetText()
        {
            return Text;
        }
    }

    /// <summary>A QR code showing a text.</summary>
    public class RenderQRCode : RenderBarCode
    {
    }

    /// <summary>A geometric shape; <see cref="Shape"/> holds its geometry.</summary>
    public class RenderShape : RenderObject
    {
        public ShapeBase Shape { get; set; }
    }

    public class RenderRectangle : RenderShape
    {
    }

    public class RenderOval : RenderShape
    {
    }

    public class RenderPath : RenderShape
    {
    }

    /// <summary>A chart drawn by an outside chart engine.</summary>
    public class RenderChart : RenderObject
    {
    }

    /// <summary>A FlexChart.</summary>
    public class RenderFlexChart : RenderObject
    {
        public C1.Document.FlexChart.ChartBase Chart { get; set; }
    }
}
