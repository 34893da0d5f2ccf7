/*
 * ParagraphItem is the abstract base for the items of a paragraph field's content. It owns a
 * background brush, a hyperlink and a style cache, and it takes its report from its owning
 * ParagraphField. Subclasses supply the props table, the text, the text format and the render
 * object. During a render BeforeRender creates the style cache, BuildParagraph builds the object
 * and attaches the built hyperlink, and AfterRender drops the cache and passes AfterRender on to
 * the hyperlink. Serialization goes through the chained Hyperlink and Background props tables, and
 * the legacy string methods wrap GetPropsTable2 in a small adapter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using C1.Document;
using C1.Document.Serialization;
using C1.Document.Util;

using TalleRen.Rendering;
using TalleRen.ScriptEngine;
using TalleRen.Serialization;

namespace TalleRen
{
#pragma warning disable 1591

	/// <summary>
	/// Represents an item of the <see cref="ParagraphField.Content"/>.
	/// </summary>
	public abstract class ParagraphItem : ReportObject, IScriptContextProvider
	{
		/// <summary>
		/// Named so the DefaultValue attribute on BackColor can refer to the same transparent color
		/// as TransparentColor.
		/// </summary>
		internal const string transparentColorName = "Transparent";

		internal static readonly Color TransparentColor = C1.Interop.C1Colors.Transparent;

		private ParagraphField m_Owner;
		/// <summary>
		/// Background
		/// </summary>
		private C1.Document.C1Brush m_Background;
		private ReportHyperlink m_Hyperlink;
		/// <summary>
		/// Null outside a render; ResetStyle checks for null, so style resets between renders do
		/// nothing.
		/// </summary>
		internal StyleCache styleCache = null;

		// Declared in subclasses.
		internal abstract IC1PropsTable GetPropsTable2();
		/// <summary>
		/// Used by ParagraphItemSerializer for the legacy string round trip below.
		/// </summary>
		internal abstract string GetText();
		internal abstract C1TextFormat? GetTextFormat();
		/// <summary>
		/// Called by BuildParagraph, which then sets the Hyperlink on the returned object.
		/// </summary>
		internal abstract RenderParagraphObject BuildRenderObject(RenderParagraphFragment fragment);
		internal abstract void InitializeRenderObject(RenderParagraphObject para);

		/// <summary>
		/// Each item starts with a transparent solid brush that it is already subscribed to, so
		/// changes to that brush's properties reset the style. The hyperlink is told its owner
		/// here.
		/// </summary>
		public ParagraphItem()
		{
			m_Background = new C1SolidBrush(TransparentColor);
			m_Background.PropertyChanged += m_Background_PropertyChanged;

			m_Hyperlink = new ReportHyperlink();
			m_Hyperlink.Owner = this;
		}

		#region Serialization

		/// <summary>
		/// A deprecated support method that should not be used for new developments.
		/// Consider using the <see cref="ReportObject.PropTable"/> 
		/// based approach instead.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string WriteDataToString()
		{
			// The item is written as one element named PI, using the subclass table from
			// GetPropsTable2 and the report's base path.
			StringBuilder sb = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(sb, null))
			{
				TalleRenSerializer serializer = new TalleRenSerializer();
				serializer.BasePath = FlexReport.GetActualBasePath(ParentReport);
				serializer.Serialize(writer, new ParagraphItemSerializer { item = this }, "PI");
			}
			return sb.ToString();
		}

		/// <summary>
		/// A deprecated support method that should not be used for new developments.
		/// Consider using the <see cref="ReportObject.PropTable"/> 
		/// based approach instead.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ReadFromString(string data)
		{
			// The first child of the document root is taken as the item element written by
			// WriteDataToString.
			XDocumentWrapper document = XDocumentWrapper.FromString(data);

			TalleRenSerializer serializer = new TalleRenSerializer();
			serializer.BasePath = FlexReport.GetActualBasePath(ParentReport);
			serializer.Deserialize(document.Root.GetFirstChild(), new ParagraphItemSerializer { item = this });
		}

		#endregion

		#region Properties

		private bool ShouldSerializeHyperlink()
		{
			return m_Hyperlink.ShouldSerialize();
		}

		private void ResetHyperlink()
		{
			m_Hyperlink.Reset();
		}

		#endregion

		/// <summary>
		/// Reading fills the existing m_Hyperlink in place, so the Owner set in the constructor is
		/// kept. The hyperlink is written only when ShouldSerialize is true.
		/// </summary>
		internal class HyperlinkPropsTable<T0> : ReportObject.PropsTable<T0> where T0 : ParagraphItem
		{
			private const string c_sHyperlink = "Hyperlink";

			public HyperlinkPropsTable()
			{
				RegisterProp(c_sHyperlink,
					(w, o) =>
					{
						if (o.ShouldSerializeHyperlink())
						{
							w.WriteObject(c_sHyperlink, o.m_Hyperlink);
						}
					},
					(r, o) =>
					{
						r.ReadObject(o.m_Hyperlink);
					}
				);
			}
		}

		/// <summary>
		/// Deriving from HyperlinkPropsTable means the base constructor registers Hyperlink before
		/// Background is registered.
		/// </summary>
		internal class BackgroundPropsTable<T0> : HyperlinkPropsTable<T0> where T0 : ParagraphItem
		{
			private const string c_sBackground = "Background";

			public BackgroundPropsTable()
			{
				RegisterProp(c_sBackground,
					(w, o) =>
					{
						w.WriteBrush(c_sBackground, o.m_Background, TransparentColor);
					},
					(r, o) =>
					{
						// The field is passed by reference together with the change handler, so
						// the reader may replace the brush object.
						r.ReadBrush(ref o.m_Background, o.m_Background_PropertyChanged);
					}
				);
			}
		}

		/// <summary>
		/// Adapter that lets TalleRenSerializer drive the subclass props table; ReadProp is left
		/// empty.
		/// </summary>
		private class ParagraphItemSerializer : IC1Serializable
		{
			public ParagraphItem item;

			public void Serialize(C1.Document.Serialization.C1WriterBase writer)
			{
				item.GetPropsTable2().Serialize(writer, item);
			}

			public void Deserialize(C1.Document.Serialization.C1ReaderBase reader)
			{
				item.GetPropsTable2().Deserialize(reader, item);
			}

			public void ReadProp(C1ReaderBase reader)
			{
			}
		}

		/// <summary>
		/// Raised by the current background brush; the cached style is reset before listeners hear
		/// of the change.
		/// </summary>
		private void m_Background_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ResetStyle();
			OnPropertyChanged();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void OnDataPropertyChanged()
		{ 
		}

		/// <summary>
		/// Needs an owner with a report that has a RenderDocument; the new cache builds styles as
		/// children of the document's style.
		/// </summary>
		internal virtual void BeforeRender()
		{
			// Initialize style cache of the item.
			styleCache = new StyleCache(ParentReport.RenderDocument.Style.Children);
		}

		/// <summary>
		/// After this, ResetStyle on the item does nothing until the next BeforeRender.
		/// </summary>
		internal virtual void AfterRender()
		{
			// Reset style cache of the item.
			styleCache = null;
			m_Hyperlink.AfterRender();
		}

		/// <summary>
		/// This method is used while generating report.
		/// </summary>
		internal RenderParagraphObject BuildParagraph(RenderParagraphFragment fragment)
		{
			RenderParagraphObject paraObj = BuildRenderObject(fragment);
			paraObj.Hyperlink = m_Hyperlink.Build();
			return paraObj;
		}

		internal virtual void ResetStyle()
		{
			if (styleCache != null)
				styleCache.ResetStyle();
		}

		internal virtual void ResetState()
		{
			m_Hyperlink.ResetValue();
		}

		/// <summary>
		/// Keys compare brushes by value through VisualPrimitive.Compare, so items with equal
		/// brushes can share one cached style.
		/// </summary>
		internal class BrushStyleKey : TalleRen.Rendering.StyleKeyBase
		{
			public C1Brush Brush;

			public override int GetHashCode()
			{
				return Brush.GetHashCodeInt();
			}

			public override bool Equals(object obj)
			{
				BrushStyleKey key = obj as BrushStyleKey;
				if (key == null) return false;
				return VisualPrimitive.Compare(Brush, key.Brush);
			}

			public override void BuildStyle(C1.Document.Style obj)
			{
				// Make this style unique.
				Brush = (C1.Document.C1Brush)Brush.Clone();
				C1SolidBrush solid = Brush as C1SolidBrush;
				if (solid != null)
				{
					// A solid brush becomes a plain BackColor, and any other brush is set as the
					// style's Brush.
					obj.BackColor = solid.Color;
				}
				else
				{
					obj.Brush = Brush;
				}
			}
		}

		/// <summary>
		/// Virtual, so subclasses can add their own settings after the background is placed in the
		/// key.
		/// </summary>
		internal virtual void BuildStyleKey(BrushStyleKey key)
		{
			key.Brush = Background;
		}

		/// <summary>
		/// Gets the <see cref="ParagraphField"/> owning the current <see cref="ParagraphItem"/>.
		/// </summary>
		[Browsable(false)]
		public virtual ParagraphField Owner
		{
			get 
			{
				return m_Owner;
			}
			set 
			{ 
				m_Owner = value; 
			}
		}

		/// <summary>
		/// Gets <see cref="FlexReport"/> object the item belongs to.
		/// </summary>
		public override FlexReport ParentReport
		{
			// There is no stored report, so an item without an Owner has no ParentReport. The
			// setter throws; assign Owner instead.
			get
			{
				if (m_Owner != null)
					return m_Owner.ParentReport;
				return null;
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			set
			{
				throw new InvalidOperationException();
			}
		}

		[C1Category("Appearance")]
		[C1Description("ParagraphItem.Background", "Specifies the background of the paragraph item.")]
		public C1Brush Background
		{
			get 
			{ 
				return m_Background;
			}
			set
			{
				// A null brush is rejected and the same instance is ignored. Otherwise the handler
				// moves from the old brush to the new one, so only the current brush triggers
				// style resets.
				if (value == null)
				{ 
					throw new ArgumentException();
				}
				if (m_Background == value)
				{
					return;
				}
				// Unsubscribe current background brush events.
				m_Background.PropertyChanged -= m_Background_PropertyChanged;
				m_Background = value;
				// Subscribe current background brush events.
				m_Background.PropertyChanged += m_Background_PropertyChanged;
				ResetStyle();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ParagraphItem.BackColor", "Specifies the background color of the paragraph item.")]
		[DefaultValue(typeof(Color), transparentColorName)]
		public System.Drawing.Color BackColor
		{
			get 
			{
				// A non-solid brush reports Transparent here even though it paints something.
				C1SolidBrush solid = Background as C1SolidBrush;
				if (solid != null)
				{
					return solid.Color;
				}
				return ParagraphItem.TransparentColor;
			}
			set
			{
				// A non-solid brush is replaced with a new solid brush through the Background
				// setter; a solid brush has its Color changed in place.
				C1SolidBrush solid = Background as C1SolidBrush;
				if (solid == null)
				{
					Background = new C1SolidBrush(value);
				}
				else
				{
					solid.Color = value;
				}
			}
		}

		/// <summary>
		/// Specifies the hyperlink associated with the current item. 
		/// </summary>
		[C1Category("Navigation")]
		[C1Description("ParagraphItem.Hyperlink", "Specifies the hyperlink associated with the current item.")]
		public ReportHyperlink Hyperlink 
		{ 
			get { return m_Hyperlink; } 
		}

		/// <summary>
		/// The hyperlink and background are copied only when the source is a ParagraphItem. The
		/// brush is cloned and goes through the setter, so the two items never share one brush and
		/// the change subscription moves to the clone.
		/// </summary>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);

			ParagraphItem src = source as ParagraphItem;
			if (src != null)
			{
				m_Hyperlink.AssignFrom(src.m_Hyperlink);
				Background = (C1Brush)src.Background.Clone();
			}
		}

		#region IScriptContextProvider

		ReportScriptContextBase IScriptContextProvider.ScriptContext
		{
			// Needs an Owner with a report; an item without one has a null ParentReport here.
			get { return ParentReport.ScriptContext; }
		}

		void IScriptContextProvider.OnChanged(object sender)
		{
			// A script change raises both the general change notification and the data change
			// hook.
			OnPropertyChanged();
			OnDataPropertyChanged();
		}

		#endregion

#pragma warning restore 1591
	}
}
