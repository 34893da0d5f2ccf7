// Stand-in for the outside document library's C1.Document render fragments: the pieces of render objects placed on pages, each with its bounds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using C1.Document.Util;
using C1.Interop;

namespace C1.Document
{
    /// <summary>
    /// The part of a <see cref="RenderObject"/> placed on a page. <see cref="Bounds"/> are relative to the
    /// parent fragment (top-level fragments: to the page), in the document's units.
    /// </summary>
    public abstract class RenderFragment
    {
        public const int LeftEdgeFlag = 1;
        public const int TopEdgeFlag = 2;
        public const int RightEdgeFlag = 4;
        public const int BottomEdgeFlag = 8;

        private readonly RenderObject _renderObject;
        private RenderFragmentCollection _childFragments;
        private int _edgeFlags = LeftEdgeFlag | TopEdgeFlag | RightEdgeFlag | BottomEdgeFlag;

        protected RenderFragment(RenderObject renderObject)
        {
            _renderObject = renderObject;
        }

        /// <summary>The object this fragment shows (a part of).</summary>
        public RenderObject RenderObject { get { return _renderObject; } }

        public Rect Bounds { get; set; }

        /// <summary>Offset of the background relative to the fragment (for an object split into several fragments).</summary>
        public Thickness BackgroundOffset { get; set; }

        /// <summary>Offset of the content relative to the fragment (for an object split into several fragments).</summary>
        public Thickness ContentOffset { get; set; }

        /// <summary>Which edges of the object this fragment holds (LeftEdgeFlag ... BottomEdgeFlag).</summary>
        public int EdgeFlags
        {
            get { return _edgeFlags; }
            set { _edgeFlags = value; }
        }

        private bool GetEdge(int mask) { return (_edgeFlags & mask) != 0; }

        private void SetEdge(int mask, bool value)
        {
            if (value) _edgeFlags |= mask; else _edgeFlags &= ~mask;
        }

        public bool IsLeftEdge { get { return GetEdge(LeftEdgeFlag); } set { SetEdge(LeftEdgeFlag, value); } }

        public bool IsTopEdge { get { return GetEdge(TopEdgeFlag); } set { SetEdge(TopEdgeFlag, value); } }

        public bool IsRightEdge { get { return GetEdge(RightEdgeFlag); } set { SetEdge(RightEdgeFlag, value); } }

        public bool IsBottomEdge { get { return GetEdge(BottomEdgeFlag); } set { SetEdge(BottomEdgeFlag, value); } }

        /// <summary>The fragment holding this one, or null for a top-level fragment.</summary>
        public RenderFragment ParentFragment { get; internal set; }

        /// <summary>The page of a top-level fragment (set when added to the page).</summary>
        internal C1Page OwnerPage { get; set; }

        /// <summary>The page the fragment is on, found by walking up the parents.</summary>
        public C1Page Page
        {
            get
            {
                RenderFragment f = this;
                while (f.ParentFragment != null)
                    f = f.ParentFragment;
                return f.OwnerPage;
            }
        }

        /// <summary>The fragments inside this one.</summary>
        public RenderFragmentCollection ChildFragments
        {
            get
            {
                if (_childFragments == null)
                    _childFragments = new RenderFragmentCollection(this);
                return _childFragments;
            }
        }

        public bool HasChildFragments
        {
            get { return _childFragments != null && _childFragments.Count > 0; }
        }

        /// <summary>The bounds relative to the page.</summary>
        public Rect GetPageBounds()
        {
            Rect r = Bounds;
            for (RenderFragment p = ParentFragment; p != null; p = p.ParentFragment)
            {
                r.X += p.Bounds.X;
                r.Y += p.Bounds.Y;
            }
            return r;
        }

        /// <summary>Creates an empty fragment of the same kind for the same object.</summary>
        public virtual RenderFragment CreateSame()
        {
            return (RenderFragment)Activator.CreateInstance(GetType(), _renderObject);
        }

        /// <summary>Copies the placement (not the children) of another fragment.</summary>
        public virtual void AssignFrom(RenderFragment source)
        {
            Bounds = source.Bounds;
            BackgroundOffset = source.BackgroundOffset;
            ContentOffset = source.ContentOffset;
            _edgeFlags = source._edgeFlags;
        }

        /// <summary>The text this fragment shows, or null.</summary>
        public virtual string GetText()
        {
            return _renderObject == null ? null : _renderObject.GetText();
        }

        /// <summary>The kind of object shown ("Text", "Image", ...).</summary>
        public string KindName
        {
            get { return _renderObject == null ? GetType().Name : _renderObject.KindName; }
        }

        public override string ToString()
        {
            string t = GetText();
            return KindName + " " + Bounds + (t == null ? "" : " \"" + t + "\"");
        }
    }

    /// <summary>The child fragments of a fragment, or the top-level fragments of a page.</summary>
    public class RenderFragmentCollection : Collection<RenderFragment>
    {
        private readonly RenderFragment _parent;
        private readonly C1Page _page;

        public RenderFragmentCollection(RenderFragment parent)
        {
            _parent = parent;
        }

        public RenderFragmentCollection(C1Page page)
        {
            _page = page;
        }

        protected override void InsertItem(int index, RenderFragment item)
        {
            base.InsertItem(index, item);
            Attach(item);
        }

        protected override void SetItem(int index, RenderFragment item)
        {
            Detach(this[index]);
            base.SetItem(index, item);
            Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (RenderFragment f in this)
                Detach(f);
            base.ClearItems();
        }

        private void Attach(RenderFragment f)
        {
            if (f == null)
                return;
            f.ParentFragment = _parent;
            f.OwnerPage = _page;
        }

        private void Detach(RenderFragment f)
        {
            if (f == null)
                return;
            if (f.ParentFragment == _parent)
                f.ParentFragment = null;
            if (_page != null && f.OwnerPage == _page)
                f.OwnerPage = null;
        }

        /// <summary>Finds (depth first) the fragment whose object has the bookmark, or null.</summary>
        public RenderFragment FindBookmark(string bookmark)
        {
            if (string.IsNullOrEmpty(bookmark))
                return null;
            foreach (RenderFragment f in this)
            {
                if (f == null)
                    continue;
                if (f.RenderObject != null && f.RenderObject.Bookmark == bookmark)
                    return f;
                if (f.HasChildFragments)
                {
                    RenderFragment r = f.ChildFragments.FindBookmark(bookmark);
                    if (r != null)
                        return r;
                }
            }
            return null;
        }

        /// <summary>All fragments of the tree, depth first (parents before their children).</summary>
        public IEnumerable<RenderFragment> Flatten()
        {
            foreach (RenderFragment f in this)
            {
                if (f == null)
                    continue;
                yield return f;
                if (f.HasChildFragments)
                    foreach (RenderFragment c in f.ChildFragments.Flatten())
                        yield return c;
            }
        }
    }

    public class RenderAreaFragment : RenderFragment
    {
        public RenderAreaFragment(RenderObject renderObject) : base(renderObject)
        {
        }

        /// <summary>When set, the children are drawn only inside this rectangle (in the same coordinates as <see cref="RenderFragment.Bounds"/>).</summary>
        public Rect? ClipRectangle { get; set; }

        public override void AssignFrom(RenderFragment source)
        {
            base.AssignFrom(source);
            RenderAreaFragment a = source as RenderAreaFragment;
            if (a != null)
                ClipRectangle = a.ClipRectangle;
        }
    }

    public class RenderSectionFragment : RenderAreaFragment
    {
        public RenderSectionFragment(RenderObject renderObject) : base(renderObject)
        {
        }
    }

    /// <summary>A fragment of a text object: the characters from <see cref="FirstCharIndex"/>, <see cref="Length"/> of them (-1: to the end).</summary>
    public class RenderTextFragment : RenderFragment
    {
        public RenderTextFragment(RenderObject renderObject) : base(renderObject)
        {
            Length = -1;
        }

        public new RenderTextBase RenderObject { get { return (RenderTextBase)base.RenderObject; } }

        public int FirstCharIndex { get; set; }

        public int Length { get; set; }

        /// <summary>Whether the lines of the text run vertically (null: not measured).</summary>
        public bool? VerticalLines { get; set; }

        public override void AssignFrom(RenderFragment source)
        {
            base.AssignFrom(source);
            RenderTextFragment t = source as RenderTextFragment;
            if (t != null)
            {
                FirstCharIndex = t.FirstCharIndex;
                Length = t.Length;
                VerticalLines = t.VerticalLines;
            }
        }

        /// <summary>The characters this fragment shows.</summary>
        public override string GetText()
        {
            RenderTextBase ro = base.RenderObject as RenderTextBase;
            if (ro == null)
                return null;
            string t = ro.Text;
            if (t == null)
                return null;
            return RenderTextBase.Slice(t, FirstCharIndex, Length);
        }

        public bool HasText()
        {
            return !string.IsNullOrEmpty(GetText());
        }

        /// <summary>
        /// Fills <paramref name="layout"/> with this fragment's text and its object's style. <paramref name="width"/>
        /// and <paramref name="height"/> are the limits in pixels (null: none).
        /// </summary>
        public void BuildTextLayout(IC1TextMeasurementContext context, C1TextLayout layout, double? width, double? height,
            object tabs, bool forDrawing, UnitTypeEnum units)
        {
            RenderTextBase ro = (RenderTextBase)base.RenderObject;
            Style s = ro.Style;
            layout.Clear();
            layout.MaxWidth = width;
            layout.MaxHeight = height;
            layout.WordWrap = s.WordWrap;
            layout.RightToLeft = s.RightToLeft;
            layout.NewParagraph = true;
            layout.LineSpacing = s.LineSpacing / 100d;
            layout.TextAlign = s.TextAlignHorz;
            layout.LinesAlign = s.TextAlignVert;
            layout.TextAngle = s.TextAngle;
            layout.WritingMode = s.WritingMode;
            ro.AddTextTo(layout, FirstCharIndex, Length);
        }
    }

    public class RenderValueFragment : RenderTextFragment
    {
        public RenderValueFragment(RenderObject renderObject) : base(renderObject)
        {
        }

        public new RenderValue RenderObject { get { return (RenderValue)base.RenderObject; } }
    }

    public class RenderParagraphFragment : RenderTextFragment
    {
        public RenderParagraphFragment(RenderObject renderObject) : base(renderObject)
        {
        }

        public new RenderParagraph RenderObject { get { return (RenderParagraph)base.RenderObject; } }
    }

    public class RenderImageFragment : RenderFragment
    {
        public RenderImageFragment(RenderObject renderObject) : base(renderObject)
        {
        }
    }

    public class RenderBarCodeFragment : RenderFragment
    {
        public RenderBarCodeFragment(RenderObject renderObject) : base(renderObject)
        {
        }

        public new RenderBarCode RenderObject { get { return (RenderBarCode)base.RenderObject; } }
    }

    public class RenderQRCodeFragment : RenderBarCodeFragment
    {
        public RenderQRCodeFragment(RenderObject renderObject) : base(renderObject)
        {
        }
    }

    public class RenderShapeFragment : RenderFragment
    {
        public RenderShapeFragment(RenderObject renderObject) : base(renderObject)
        {
        }

        public new RenderShape RenderObject { get { return (RenderShape)base.RenderObject; } }
    }

    public class RenderFlexChartFragment : RenderFragment
    {
        public RenderFlexChartFragment(RenderObject renderObject) : base(renderObject)
        {
        }

        public new RenderFlexChart RenderObject { get { return (RenderFlexChart)base.RenderObject; } }
    }
}
