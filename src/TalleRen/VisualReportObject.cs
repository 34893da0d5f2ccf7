/*
 * Base for report objects that draw a border and background and can carry an outline label,
 * outline parent and bookmark. Changes to the border or background, whether made by replacing the
 * object or by editing it in place, reset the style cache and raise OnPropertyChanged. The style
 * cache exists only between BeforeRender, which builds it from the render document's styles, and
 * AfterRender, which drops it and releases the script values. The nested PropsTable registers a
 * writer and a reader for each property name, and its readers assign the fields directly instead
 * of going through the setters.
 */
using TalleRen.ScriptEngine;

namespace TalleRen
{
	public abstract class VisualReportObject : ReportObject, IScriptContextProvider
	{
		internal const string TransparentName = "Transparent";
		internal static readonly System.Drawing.Color TransparentColor = C1.Interop.C1Colors.Transparent;

		/// <summary>
		/// The split modes carry a DefaultValue of Block for their properties, and the property
		/// table writes them with Block as the default.
		/// </summary>
		private C1.Document.BordersSplitMode m_BordersSplitVertMode;
		private C1.Document.BordersSplitMode m_BordersSplitHorzMode;
		private C1.Document.C1Brush m_Background;
		private C1.Document.Border m_Border;
		private ScriptStringValue m_OutlineLabel;
		private string m_OutlineParent;
		private ScriptStringValue m_Bookmark;
		/// <summary>
		/// Non-null only during rendering; ResetStyle does nothing while it is null.
		/// </summary>
		protected TalleRen.Rendering.StyleCache m_StyleCache;

		public VisualReportObject()
		{
			// Border and background are created and subscribed here, so every instance starts with
			// a border and a transparent solid brush, both wired to the change handlers.
			m_Border = new C1.Document.Border();
			m_Border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Border_PropertyChanged);
			m_Background = new C1.Document.C1SolidBrush(TransparentColor);
			m_Background.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Background_PropertyChanged);
			// Script values get this object as Owner; the object implements
			// IScriptContextProvider.
			m_OutlineLabel = new ScriptStringValue() { Owner = this };
			m_Bookmark = new ScriptStringValue() { Owner = this };
		}

		internal bool ShouldSerializeBorder()
		{
			return m_Border.ShouldSerialize();
		}

		internal void ResetBorder()
		{
			m_Border.Reset();
		}

		/// <summary>
		/// Null is not serialized, a non-solid brush such as a gradient always is, and a solid
		/// brush is serialized only when its color is not transparent.
		/// </summary>
		internal bool ShouldSerializeBackground()
		{
			if (m_Background == null)
				return false;

			var solidBrush = m_Background as C1.Document.C1SolidBrush;
			if (solidBrush == null)
				return true;

			return !C1.Interop.C1Colors.IsTransparent(solidBrush.Color);
		}

		internal void ResetBackground()
		{
			// Goes through the Background setter, so the old brush is unsubscribed and the new one
			// subscribed.
			this.Background = new C1.Document.C1SolidBrush(C1.Interop.C1Colors.Transparent);
		}

		private bool ShouldSerializeBookmark()
		{
			return m_Bookmark.ShouldSerialize();
		}

		private void ResetBookmark()
		{
			m_Bookmark.Clear();
		}

		/// <summary>
		/// In-place edits to the border invalidate cached render styles as well as notifying
		/// listeners.
		/// </summary>
		private void Border_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.ResetStyle();
			this.OnPropertyChanged();
		}

		private void Background_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.ResetStyle();
			this.OnPropertyChanged();
		}

		protected internal virtual void BeforeRender()
		{
			// Needs ParentReport and its RenderDocument to be set before rendering starts.
			m_StyleCache = new TalleRen.Rendering.StyleCache(this.ParentReport.RenderDocument.Style.Children);
		}

		protected internal virtual void AfterRender()
		{
			m_StyleCache = null;
			m_OutlineLabel.Deinit();
			m_Bookmark.Deinit();
		}

		protected internal virtual void ResetStyle()
		{
			if (m_StyleCache != null)
				m_StyleCache.ResetStyle();
		}

		public override void AssignFrom(ReportObject source, bool assignName)
		{
			// Split modes and the outline parent are copied straight into the fields without
			// notification. Border and script values are copied into the existing instances, so
			// their subscriptions remain. The brush is cloned, so the two objects never share one.
			// A source that is not a VisualReportObject copies only the base state.
			base.AssignFrom(source, assignName);
			var src = source as VisualReportObject;
			if (src != null)
			{
				this.m_BordersSplitHorzMode = src.m_BordersSplitHorzMode;
				this.m_BordersSplitVertMode = src.m_BordersSplitVertMode;
				this.m_OutlineLabel.AssignFrom(src.m_OutlineLabel);
				this.m_OutlineParent = src.m_OutlineParent;
				this.m_Border.AssignFrom(src.m_Border);
				this.m_Bookmark.AssignFrom(src.m_Bookmark);
				this.Background = (C1.Document.C1Brush)src.Background.Clone();
			}
		}

		[C1Category("Appearance")]
		[C1Description("VisualReportObject.Border", "Determines the border around the object.")]
		public C1.Document.Border Border
		{
			get { return m_Border; }
			set
			{
				// Null is rejected. Reassigning the same instance changes nothing.
				if (value == null)
					throw new System.ArgumentException();
				if (m_Border == value)
					return;
				// Unsubscribing the old border keeps its later edits from resetting this object's
				// style.
				m_Border.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Border_PropertyChanged);
				m_Border = value;
				m_Border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Border_PropertyChanged);
				this.ResetStyle();
				this.OnPropertyChanged();
			}
		}

		[System.ComponentModel.DefaultValue(C1.Document.BordersSplitMode.Block)]
		[C1Category("Appearance")]
		[C1Description("VisualReportObject.BordersSplitVertMode", "Determines how borders are drawn if the object is too high and is split between pages.")]
		public C1.Document.BordersSplitMode BordersSplitVertMode
		{
			get { return m_BordersSplitVertMode; }
			set
			{
				if (m_BordersSplitVertMode == value)
					return;
				m_BordersSplitVertMode = value;
				this.OnPropertyChanged();
			}
		}

		[System.ComponentModel.DefaultValue(C1.Document.BordersSplitMode.Block)]
		[C1Category("Appearance")]
		[C1Description("VisualReportObject.BordersSplitHorzMode", "Determines how borders are drawn if the object is too wide and is split between pages.")]
		public C1.Document.BordersSplitMode BordersSplitHorzMode
		{
			get { return m_BordersSplitHorzMode; }
			set
			{
				if (m_BordersSplitHorzMode == value)
					return;
				m_BordersSplitHorzMode = value;
				this.OnPropertyChanged();
			}
		}

		[C1Category("Appearance")]
		[C1Description("VisualReportObject.Background", "The object's background (solid or gradient).")]
		public C1.Document.C1Brush Background
		{
			get { return m_Background; }
			set
			{
				if (value == null)
					throw new System.ArgumentException();
				if (m_Background == value)
					return;
				m_Background.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Background_PropertyChanged);
				m_Background = value;
				m_Background.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Background_PropertyChanged);
				this.ResetStyle();
				this.OnPropertyChanged();
			}
		}

		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Transparent")]
		[C1Category("Appearance")]
		[C1Description("VisualReportObject.BackColor", "Specifies the background color of the object.")]
		public System.Drawing.Color BackColor
		{
			get
			{
				// Only a solid brush has a single color; for a gradient or other brush the getter
				// reports Transparent.
				var solidBrush = this.Background as C1.Document.C1SolidBrush;
				if (solidBrush != null)
					return solidBrush.Color;
				return TransparentColor;
			}
			set
			{
				// A non-solid brush is replaced by a new solid brush through the setter. An
				// existing solid brush is recolored in place with no OnPropertyChanged call here,
				// so any notification comes from Background_PropertyChanged.
				var solidBrush = this.Background as C1.Document.C1SolidBrush;
				if (solidBrush == null)
				{
					this.Background = new C1.Document.C1SolidBrush(value);
					return;
				}
				solidBrush.Color = value;
			}
		}

		[C1Category("Navigation")]
		[C1Description("VisualReportObject.OutlineLabel", "Text or expression yielding the label associated with the object in the outline tree.")]
		public ScriptStringValue OutlineLabel
		{
			get { return m_OutlineLabel; }
			set
			{
				// SetProp reports whether anything changed, so listeners are notified only on a
				// real change.
				if (m_OutlineLabel.SetProp(value))
					this.OnPropertyChanged();
			}
		}

		[C1Category("Navigation")]
		[C1Description("VisualReportObject.OutlineParent", "The name of the object to use as the parent of the current object in the outline tree. Clear to use the report hierarchy to determine the parent.")]
		public string OutlineParent
		{
			get { return m_OutlineParent; }
			set
			{
				// Null and empty are different values here, so changing one to the other still
				// raises a notification.
				if (m_OutlineParent == value)
					return;
				m_OutlineParent = value;
				this.OnPropertyChanged();
			}
		}

		[C1Category("Navigation")]
		[C1Description("VisualReportObject.Bookmark", "Text or expression yielding the bookmark associated with the current object.")]
		public ScriptStringValue Bookmark
		{
			get { return m_Bookmark; }
			set
			{
				if (m_Bookmark.SetProp(value))
					this.OnPropertyChanged();
			}
		}

		TalleRen.ScriptEngine.ReportScriptContextBase IScriptContextProvider.ScriptContext
		{
			// Script values reach the context of the owning report, so ParentReport must be set.
			get { return this.ParentReport.ScriptContext; }
		}

		void IScriptContextProvider.OnChanged(object sender)
		{
			this.OnPropertyChanged();
		}

		#region PropTables
		public class PropsTable<T> : ReportObject.PropsTable<T> where T : VisualReportObject
		{
			/// <summary>
			/// Each constant serves both as the registration key and as the element name written.
			/// </summary>
			const string mnBordersSplitVertMode = "BordersSplitVertMode";
			const string mnBordersSplitHorzMode = "BordersSplitHorzMode";
			const string mnBorder = "Border";
			const string mnBackground = "Background";
			const string mnOutlineLabel = "OutlineLabel";
			const string mnOutlineParent = "OutlineParent";
			const string mnBookmark = "Bookmark";

			public PropsTable() : base()
			{
				this.RegisterProp(mnBordersSplitVertMode, (w, o) => w.WriteEnum(mnBordersSplitVertMode, o.BordersSplitVertMode, C1.Document.BordersSplitMode.Block),
				  (r, o) => o.m_BordersSplitVertMode = r.ReadEnum<C1.Document.BordersSplitMode>());
				this.RegisterProp(mnBordersSplitHorzMode, (w, o) => w.WriteEnum(mnBordersSplitHorzMode, o.BordersSplitHorzMode, C1.Document.BordersSplitMode.Block),
				(r, o) => o.m_BordersSplitHorzMode = r.ReadEnum<C1.Document.BordersSplitMode>());
				// Border, outline label and bookmark are read into their existing instances, so
				// subscriptions and owners survive loading.
				this.RegisterProp(mnBorder, (w, o) => { if (o.Border.ShouldSerialize()) w.WriteObject(mnBorder, o.Border); }, (r, o) => r.ReadObject(o.Border));
				// The reader receives the field by reference along with the change handler instead
				// of using the setter, and the writer is given Transparent as the default color.
				this.RegisterProp(mnBackground, (w, o) => w.WriteBrush(mnBackground, o.Background, TalleRen.VisualReportObject.TransparentColor), (r, o) => r.ReadBrush(ref o.m_Background, o.Background_PropertyChanged));
				this.RegisterProp(mnOutlineLabel, (w, o) => { if (o.OutlineLabel.ShouldSerialize()) w.WriteObject(mnOutlineLabel, o.OutlineLabel); }, (r, o) => r.ReadObject(o.OutlineLabel));
				this.RegisterProp(mnOutlineParent, (w, o) => w.WriteIfNotNullOrEmpty(mnOutlineParent, o.OutlineParent), (r, o) => o.m_OutlineParent = r.ReadString());
				this.RegisterProp(mnBookmark, (w, o) => { if (o.ShouldSerializeBookmark()) w.WriteObject(mnBookmark, o.Bookmark); }, (r, o) => r.ReadObject(o.Bookmark));
			}
		}
		#endregion
	}
}
