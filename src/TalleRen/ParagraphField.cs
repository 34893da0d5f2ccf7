using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.ComponentModel;

using TalleRen.Rendering;
using TalleRen.Serialization;
using C1.Document;
using C1.Document.Serialization;
using C1.Document.Text.Html;
using C1.Document.Text.Rtf;
using C1.Document.Text.Wdp;
using C1.Document.Text.Docx;
using C1.Document.Text.Xlsx;

using Drw = System.Drawing;
using Win = System.Windows;
using C1.Document.Util;
using C1.Document.Text;
using C1.Util;

namespace TalleRen
{
	/// <summary>
	/// Represents a field in the body of the report that displays numbers, dates, or other data.
	/// </summary>
	public class ParagraphField : TextFieldBase
	{
		#region fields

		private ParagraphItemCollection _content;
		private static readonly ContentPropsTable2 _sPD = new ContentPropsTable2();
		#endregion
		#region (de)serialization support
		private class ContentPropsTable2 : TextFieldBase.TextFieldPropsTable<ParagraphField>
		{
			private const string Prop_Content = "Content";

			public ContentPropsTable2()
			{
				RegisterProp(Prop_Content,
							 delegate(C1WriterBase w, ParagraphField o)
							 {
								 // An empty content list is not written; a load without Content
								 // keeps the empty collection from the constructor.
								 if (o._content.Count > 0)
									 w.WriteCollection(Prop_Content, o._content, false, false, false, true);
							 },
							 delegate(C1ReaderBase r, ParagraphField o)
							 {
								 r.ReadCollection(o._content, null);
							 });
			}
		}

		protected override IC1PropsTable GetPropsTable()
		{
			return _sPD;
		}
		#endregion

		#region ctor, dtor ...
		/// <overloads>Initializes a new instance of the ParagraphField class.</overloads>
		/// <summary>
		/// Initializes an instance of the ParagraphField class.
		/// </summary>
		public ParagraphField()
		{
			_content = new ParagraphItemCollection(this);
		}
		#endregion

		#region internal

		internal override void SetForeColor(Drw.Color color)
		{
			// Forces the field colour onto every text run, replacing any colour a run had set
			// itself.
			foreach (ParagraphItem item in Content)
			{
				var pt = item as ParagraphText;
				if (pt != null)
				{
					pt.SetForeColor(color);
					pt.ResetStyle();
				}
			}
			base.SetForeColor(color);
		}

		internal override void OnFontChanged(object sender, PropertyChangedEventArgs e)
		{
			foreach (ParagraphItem item in Content)
			{
				var pt = item as ParagraphText;
				if (pt != null)
				{
					// A field font change clears each run's own font so the run follows the new
					// parent font.
					pt.Font.Reset();
					pt.ResetStyle();
				}
			}
			base.OnFontChanged(sender, e);
		}

		protected internal override void BeforeRender()
		{
			base.BeforeRender();
			foreach (ParagraphItem item in Content)
				item.BeforeRender();
		}

		protected internal override void AfterRender()
		{
			base.AfterRender();
			foreach (ParagraphItem item in Content)
				item.AfterRender();
		}

		protected internal override void ResetState()
		{
			base.ResetState();
			// Runs clear their evaluated values along with the field, so a second render evaluates
			// again.
			foreach (ParagraphItem item in _content)
				item.ResetState();
		}

		protected internal override ReportObject CreateSame()
		{
			return new ParagraphField();
		}

		private void DoBuildStyle()
		{
			TextFieldBase.TextStyleKey key = new TextFieldBase.TextStyleKey();
			BuildStyleKey(key);
			Utils.FieldAlignEnumToDocAlign(Align, null, out key.TextAlignHorz, out key.TextAlignVert);
			m_StyleCache.BuildStyle(key);
		}

		protected override FieldBrickBase InternalBuildBrick(SubSectionBrick subSectionBrick)
		{
			TextBrick b = new TextBrick(this);
			RenderParagraph rth = new RenderParagraph();
			RenderParagraphFragment frt = new RenderParagraphFragment(rth);
			b.RenderObject = rth;
			b.RenderFragment = frt;
			// The new object and fragment are added to the subsection before content is filled;
			// runs get frt so second-pass work can find its fragment.
			subSectionBrick.RenderObject.ChildObjects.Add(rth);
			subSectionBrick.RenderFragment.ChildFragments.Add(frt);
			b.SplitHorzBehavior = SplitHorzBehavior;
			b.SplitVertBehavior = SplitVertBehavior;
			b.SetHSplitAsImage(Align, WidthAutoSized, WritingMode);
			b.SetVSplitAsImage(Align, HeightAutoSized, WritingMode);

			if (m_StyleCache.Style == null)
				DoBuildStyle();

			rth.Style.Parents = m_StyleCache.Style;

			// Runs are added in Content order; InternalRefreshBrick relies on rth.Content matching
			// Content index by index.
			foreach (ParagraphItem pit in Content)
			{
				var pio = pit.BuildParagraph(frt);
				rth.Content.Add(pio);
			}

			b.Bounds = m_RenderBounds;
			return b;
		}

		protected override void InternalRefreshBrick(FieldBrickBase brick)
		{
		  if (m_StyleCache.Style == null)
		  {
		    DoBuildStyle();
		    brick.RenderObject.Style.Parents = m_StyleCache.Style;
		  }

			var rth = (RenderParagraph)brick.RenderObject;
			// Assumes Content has not been added to or removed from since the brick was built;
			// otherwise the indexes no longer line up.
			for (int index = 0; index < Content.Count; index++)
				Content[index].InitializeRenderObject(rth.Content[index]);
		}

		private void SetAutoSize(double? width, double? height, out double autoWidth, out double autoHeight)
		{
			// optimization
			if (Content.Count <= 0)
			{
				// With no runs, each axis is the given value or zero; for example, a width of 1440
				// and no height gives 1440 by 0 twips.
				autoWidth = width.HasValue ? width.Value : 0;
				autoHeight = height.HasValue ? height.Value : 0;
				return;
			}

			var measureCtx = ParentReport.MeasureContext;
			var tl = measureCtx.TextLayout;
			// The layout object belongs to the shared measure context, so it is cleared and every
			// setting is set again before use.
			tl.Clear();
			tl.MaxWidth = width.HasValue ? measureCtx.ToPixelsX(width.Value, UnitTypeEnum.Twip) : (double?)null;
			tl.MaxHeight = height.HasValue ? measureCtx.ToPixelsY(height.Value, UnitTypeEnum.Twip) : (double?)null;
			tl.GdiCompatible = false;
			tl.WordWrap = WordWrap;
			tl.RightToLeft = ActualRightToLeft;
			tl.NewParagraph = true;
			tl.JustifyLastLine = false;
			tl.LinesAlign = 0;
			// LineSpacing is a percentage: 150 gives a factor of 1.5.
			tl.LineSpacing = LineSpacing / 100d;
			tl.TextAlign = 0;
			tl.TextAngle = TextAngle;
			tl.TextIndent = 0;
			tl.WritingMode = WritingMode;
			foreach (ParagraphItem pit in Content)
			{
				// A null text is measured as empty, so the run still adds its format.
				var txt = pit.GetText() ?? String.Empty;
				tl.AddText(txt, pit.GetTextFormat());
			}
			tl.MeasureAutoSize();

			// A given size is returned as it is; only a free axis is measured and converted from
			// pixels back to twips.
			autoWidth = width.HasValue ? width.Value : measureCtx.FromPixelsX(tl.Width, UnitTypeEnum.Twip);
			autoHeight = height.HasValue ? height.Value : measureCtx.FromPixelsY(tl.Height, UnitTypeEnum.Twip);
		}

		protected override double GetContentAutoHeight(double width)
		{
			double w, h;
			SetAutoSize(width, null, out w, out h);
			return h;
		}

		protected override double GetContentAutoWidth(double height)
		{
			double w, h;
			SetAutoSize(null, height, out w, out h);
			return w;
		}

		protected override void GetContentAutoSize(out double autoWidth, out double autoHeight)
		{
			SetAutoSize(null, null, out autoWidth, out autoHeight);
		}
		#endregion

		#region public

		/// <summary>
		/// Gets a <see cref="ParagraphItemCollection"/> that represent the items in the ParagraphField.
		/// </summary>
		/// <remarks>
		/// The <see cref="ParagraphField"/> object can have one or more <see cref="ParagraphItem"/> objects, which can be
		/// either <see cref="ParagraphText"/> or <see cref="ParagraphPageNumber"/>.
		/// </remarks>
		[Browsable(false)]
		public ParagraphItemCollection Content
		{
			get { return _content; }
		}

		/// <summary>Gets the text of all paragraph items of the <see cref="ParagraphField"/> object.</summary>
		public override string GetText()
		{
			StringBuilder sb = new StringBuilder();
			foreach (ParagraphItem p in _content)
				sb.Append(p.GetText());
			return sb.ToString();
		}

		/// <summary>
		/// Assigns one ReportObject to another.
		/// </summary>
		/// <param name="source">ReportObject to use as source data.</param>
		/// <param name="assignName">This parameter is ignored when assigning to a ParagraphField object.</param>
		/// <example>
		/// The code below takes an existing ParagraphField and assigns its properties to a new ParagraphField:
		/// <code>
		///	ParagraphField p1 = new ParagraphField();
		///	p1.Content.Add("original text");
		///	ParagraphField p2 = new ParagraphField();
		///	p2.AssignFrom(p1);
		/// </code>
		/// </example>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);
			ParagraphField p = source as ParagraphField;
			if (p != null)
			{
				_content.AssignItems(p._content);
			}
		}

		/// <summary>
		/// Sets the text and paragraph properties of the field.
		/// </summary>
		/// <param name="name">Font name.</param>
		/// <param name="size">Font size.</param>
		/// <param name="absSize">if <b>true</b> then size is in pixels, otherwise it is in points.</param>
		/// <param name="bold">If <b>true</b> the text will be shown in bold.</param>
		/// <param name="italic">If <b>true</b> the text will be shown in italics.</param>
		/// <param name="underline">If <b>true</b> the text will be underlined.</param>
		/// <param name="strikeout">If <b>true</b> the text will be displayed with a horizontal line through it.</param>
		/// <param name="gdiCharSet">GDI character set.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetFont(
			string name, float? size, bool absSize,
			bool? bold, bool? italic, bool? underline, bool? strikeout,
			byte? gdiCharSet)
		{
			Font.SetFont(name, size, absSize, bold, italic, underline, strikeout, gdiCharSet);
			foreach (ParagraphItem item in Content)
			{
				var pt = item as ParagraphText;
				// Only runs that set their own font get the new settings; the other runs already
				// follow the field font.
				if (pt != null && pt.Font.ShouldSerialize())
				{
					pt.Font.SetFont(name, size, absSize, bold, italic, underline, strikeout, gdiCharSet);
					pt.ResetStyle();
				}
			}
			ResetStyle();
			OnPropertyChanged();
		}
		#endregion
	}
}
