using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using C1.Interop;
using TalleRen.Rendering;
using C1.Document;
using C1.Document.Util;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Represents items that may appear in the various sections
	/// of the report.
	/// </summary>
	public abstract class FieldBase : VisualReportObject, ICloneable
	{
		internal protected const int c_flgMax = 2;

		#region Flags
		internal const int VisibleFlag = 1;
		#endregion

		private FlexReport _report;

		#region default constants
		
		private const int DefFlags = 0;
		internal const bool DefaultVisible = true;
		internal const int DefaultZOrder = 1;
		internal const double DefaultMargin = 0;
		internal const ForcePageBreakEnum DefaultForcePageBreak = ForcePageBreakEnum.None;
		internal const AutoSizeBehavior DefaultAutoSize = AutoSizeBehavior.None;
		private const AutoSizeBehavior DefAutoHeight = AutoSizeBehavior.None;
		internal const AnchorEnum DefaultAnchor = AnchorEnum.Top;
		private const SplitBehavior DefSplitVertBehavior = SplitBehavior.SplitIfNeeded;
		private const SplitBehavior DefSplitHorzBehavior = SplitBehavior.Never;
		#endregion

		#region Variables that must be serialized.
		[CLSCompliant(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SectionTypeEnum _section;
		[CLSCompliant(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int _subSectionIndex;	// SubSection index in the Report.Sections.SubSections array.
		/// <summary>
		/// All flags defined in the class.
		/// </summary>
		protected int _flags;
		internal double LeftValue;
		internal double TopValue;
		internal double WidthValue;
		internal double HeightValue;
		internal double MarginLeftValue;
		internal double MarginTopValue;
		internal double MarginRightValue;
		internal double MarginBottomValue;
		internal int zOrderValue = DefaultZOrder;
		internal ForcePageBreakEnum ForcePageBreakValue;
		internal AutoSizeBehavior AutoHeightValue;
		private AutoSizeBehavior _autoWidth;
		internal AnchorEnum AnchorValue;
		/// <summary>
		/// Specifies how the field must be treated when it is too high to fit
		/// in the vertical space available on the current page.
		/// </summary>
		internal SplitBehavior SplitVertBehaviorValue;
		private SplitBehavior _splitHorzBehavior;
		/// <summary>
		/// Contents of the Hyperlink obtained via the Hyperlink property.
		/// </summary>
		private ReportHyperlink _hyperlink;
		/// <summary>
		/// True = RightToLeft; False = LeftToRight.
		/// </summary>
		private bool? _rightToLeft;
		#endregion

		#region Variables that must NOT be serialized.
		private int _updCount;
		internal protected C1.Interop.Rect m_RenderBounds;
		internal bool WidthAutoSized;
		internal bool HeightAutoSized;
		internal int SortIndex;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FieldBase"/> class.
		/// </summary>
		public FieldBase()
		{
			// Visible starts true. The split and auto-size defaults come from virtual getters, so
			// subclasses can change them; these calls run before the subclass constructor body.
			SetFlag(VisibleFlag, DefaultVisible);
			SplitVertBehaviorValue = GetDefSplitVertBehavior();
			_splitHorzBehavior = GetDefSplitHorzBehavior();
			_autoWidth = GetDefAutoWidth();
			AutoHeightValue = GetDefAutoHeight();
			// Each field owns its hyperlink. The Hyperlink property setter ignores assignment, so
			// this instance is never replaced.
			_hyperlink = new ReportHyperlink();
			_hyperlink.Owner = this;
		}
		#endregion

		/// <summary>
		/// Creates the brick that renders the field.
		/// </summary>
		protected abstract FieldBrickBase InternalBuildBrick(SubSectionBrick subSectionBrick);
		/// <summary>
		/// Refreshes the content of the brick that renders the field.
		/// </summary>
		protected abstract void InternalRefreshBrick(FieldBrickBase brick);
		/// <summary>
		/// Returns the height of the field content for the specified width.
		/// </summary>
		protected abstract double GetContentAutoHeight(double width);
		/// <summary>
		/// Returns the width of the field content for the specified height.
		/// </summary>
		protected abstract double GetContentAutoWidth(double height);
		/// <summary>
		/// Returns the size of the field content.
		/// </summary>
		protected abstract void GetContentAutoSize(out double width, out double height);

		/// <summary>
		/// Determines whether <see cref="RightToLeft"/> property should be serialized (defaults to false).
		/// </summary>
		/// <returns>True if <see cref="RightToLeft"/> property should be serialized. False otherwise.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeRightToLeft()
		{
			// A null value means the field inherits its direction from the report, so nothing is
			// written.
			return _rightToLeft != null;
		}
		/// <summary>
		/// Resets the <see cref="RightToLeft"/> property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected void ResetRightToLeft()
		{
			_rightToLeft = null;
		}

		/// <summary>
		/// Determines whether the <see cref="SplitVertBehavior"/> property should be serialized
		/// (defaults to <see cref="SplitBehavior.SplitIfNeeded"/>).
		/// </summary>
		/// <returns>True if <see cref="SplitVertBehavior"/> property should be serialized. False otherwise.</returns>
		private bool ShouldSerializeSplitVertBehavior()
		{
			return SplitVertBehaviorValue != GetDefSplitVertBehavior();
		}
		/// <summary>
		/// Resets the <see cref="SplitVertBehavior"/> property.
		/// </summary>
		private void ResetSplitVertBehavior()
		{
			SplitVertBehaviorValue = GetDefSplitVertBehavior();
		}

		/// <summary>
		/// Determines whether the <see cref="SplitHorzBehavior"/> property should be serialized
		/// (defaults to <see cref="SplitBehavior.Never"/>).
		/// </summary>
		/// <returns>True if <see cref="SplitHorzBehavior"/> property should be serialized. False otherwise.</returns>
		private bool ShouldSerializeSplitHorzBehavior()
		{
			return (_splitHorzBehavior != GetDefSplitHorzBehavior());
		}
		/// <summary>
		/// Resets the <see cref="SplitHorzBehavior"/> property.
		/// </summary>
		private void ResetSplitHorzBehavior()
		{
			_splitHorzBehavior = GetDefSplitHorzBehavior();
		}

		/// <summary>
		/// Determines whether the <see cref="AutoWidth"/> property should be serialized
		/// (defaults to <see cref="AutoSizeBehavior.None"/>).
		/// </summary>
		/// <returns>True if <see cref="AutoWidth"/> property should be serialized. False otherwise.</returns>
		private bool ShouldSerializeAutoWidth()
		{
			return (_autoWidth != GetDefAutoWidth());
		}
		/// <summary>
		/// Resets the <see cref="AutoWidth"/> property.
		/// </summary>
		private void ResetAutoWidth()
		{
			_autoWidth = GetDefAutoWidth();
		}

		/// <summary>
		/// Determines whether the <see cref="AutoHeight"/> property should be serialized
		/// (defaults to <see cref="AutoSizeBehavior.None"/>).
		/// </summary>
		/// <returns>True if <see cref="AutoHeight"/> property should be serialized. False otherwise.</returns>
		private bool ShouldSerializeAutoHeight()
		{
			return (AutoHeightValue != GetDefAutoHeight());
		}
		/// <summary>
		/// Resets the <see cref="AutoHeight"/> property.
		/// </summary>
		private void ResetAutoHeight()
		{
			AutoHeightValue = GetDefAutoHeight();
		}

		/// <summary>
		/// Determines whether the <see cref="Hyperlink"/> property should be serialized.
		/// </summary>
		internal bool ShouldSerializeHyperlink()
		{
			return _hyperlink.ShouldSerialize();
		}
		/// <summary>
		/// Resets the <see cref="Hyperlink"/> property.
		/// </summary>
		internal void ResetHyperlink()
		{
			_hyperlink.Reset();
		}

		#region Properties table
		/// <summary>
		/// Returns the table of serializable properties.
		/// </summary>
		protected override IC1PropsTable GetPropsTable()
		{
			return FieldBase_PropsTable;
		}

		/// <summary>
		/// A single table shared by all FieldBase instances. Each property writer skips values
		/// equal to the default passed to it.
		/// </summary>
		static readonly PropsTable<FieldBase> FieldBase_PropsTable = new PropsTable<FieldBase>();
		public class PropsTable<T> : VisualReportObject.PropsTable<T> where T : FieldBase
		{
			const string SectionProp = "Section";
			const string SubSectionIndexProp = "SubSectionIndex";
			const string VisibleProp = "Visible";
			const string SplitVertBehaviorProp = "SplitVertBehavior";
			const string SplitHorzBehaviorProp = "SplitHorzBehavior";
			const string LeftProp = "Left";
			const string TopProp = "Top";
			const string WidthProp = "Width";
			const string HeightProp = "Height";
			const string ZOrderProp = "ZOrder";
			const string MarginLeftProp = "MarginLeft";
			const string MarginTopProp = "MarginTop";
			const string MarginRightProp = "MarginRight";
			const string MarginBottomProp = "MarginBottom";
			const string ForcePageBreakProp = "ForcePageBreak";
			const string AutoHeightProp = "AutoHeight";
			const string AutoWidthProp = "AutoWidth";
			const string AnchorProp = "Anchor";
			const string HyperlinkProp = "Hyperlink";
			const string RightToLeftProp = "RightToLeft";

			public PropsTable() : base()
			{
				RegisterProp(SectionProp,
					(w, o) => w.WriteEnum(SectionProp, o._section),
					(r, o) => o._section = r.ReadEnum<SectionTypeEnum>());
				RegisterProp(SubSectionIndexProp,
					(w, o) => w.WriteInt(SubSectionIndexProp, o._subSectionIndex, 0),
					(r, o) => o._subSectionIndex = r.ReadInt());
				// Visible is written through the property but read straight into the flag bits, so
				// loading does not raise change notifications.
				RegisterProp(VisibleProp,
					(w, o) => w.WriteBool(VisibleProp, o.Visible, DefaultVisible),
					(r, o) => r.ReadFlag(ref o._flags, VisibleFlag));
				RegisterProp(SplitVertBehaviorProp,
					(w, o) => w.WriteEnum(SplitVertBehaviorProp, o.SplitVertBehaviorValue, o.GetDefSplitVertBehavior()),
					(r, o) => o.SplitVertBehaviorValue = r.ReadEnum<SplitBehavior>());
				RegisterProp(SplitHorzBehaviorProp,
					(w, o) => w.WriteEnum(SplitHorzBehaviorProp, o._splitHorzBehavior, o.GetDefSplitHorzBehavior()),
					(r, o) => o._splitHorzBehavior = r.ReadEnum<SplitBehavior>());
				// Position and size have no default argument, so they are written every time.
				RegisterProp(LeftProp,
					(w, o) => w.WriteDouble(LeftProp, o.LeftValue),
					(r, o) => o.LeftValue = r.ReadDouble());
				RegisterProp(TopProp,
					(w, o) => w.WriteDouble(TopProp, o.TopValue),
					(r, o) => o.TopValue = r.ReadDouble());
				RegisterProp(WidthProp,
					(w, o) => w.WriteDouble(WidthProp, o.WidthValue),
					(r, o) => o.WidthValue = r.ReadDouble());
				RegisterProp(HeightProp,
					(w, o) => w.WriteDouble(HeightProp, o.HeightValue),
					(r, o) => o.HeightValue = r.ReadDouble());
				RegisterProp(ZOrderProp,
					(w, o) => w.WriteInt(ZOrderProp, o.zOrderValue, DefaultZOrder),
					(r, o) => o.zOrderValue = r.ReadInt());
				RegisterProp(MarginLeftProp,
					(w, o) => w.WriteDouble(MarginLeftProp, o.MarginLeftValue, 0),
					(r, o) => o.MarginLeftValue = r.ReadDouble());
				RegisterProp(MarginTopProp,
					(w, o) => w.WriteDouble(MarginTopProp, o.MarginTopValue, 0),
					(r, o) => o.MarginTopValue = r.ReadDouble());
				RegisterProp(MarginRightProp,
					(w, o) => w.WriteDouble(MarginRightProp, o.MarginRightValue, 0),
					(r, o) => o.MarginRightValue = r.ReadDouble());
				RegisterProp(MarginBottomProp,
					(w, o) => w.WriteDouble(MarginBottomProp, o.MarginBottomValue, 0),
					(r, o) => o.MarginBottomValue = r.ReadDouble());
				RegisterProp(ForcePageBreakProp,
					(w, o) => w.WriteEnum(ForcePageBreakProp, o.ForcePageBreakValue, DefaultForcePageBreak),
					(r, o) => o.ForcePageBreakValue = r.ReadEnum<ForcePageBreakEnum>());
				RegisterProp(AutoHeightProp,
					(w, o) => w.WriteEnum(AutoHeightProp, o.AutoHeightValue, o.GetDefAutoHeight()),
					(r, o) => o.AutoHeightValue = r.ReadEnum<AutoSizeBehavior>());
				RegisterProp(AutoWidthProp,
					(w, o) => w.WriteEnum(AutoWidthProp, o._autoWidth, o.GetDefAutoWidth()),
					(r, o) => o._autoWidth = r.ReadEnum<AutoSizeBehavior>());
				RegisterProp(AnchorProp,
					(w, o) => w.WriteEnum(AnchorProp, o.AnchorValue, DefaultAnchor),
					(r, o) => o.AnchorValue = r.ReadEnum<AnchorEnum>());
				RegisterProp(HyperlinkProp,
					(w, o) => {
						// The hyperlink is written only when it has content. When reading, it is
						// loaded into the existing instance.
						if (o.ShouldSerializeHyperlink())
							w.WriteObject(HyperlinkProp, o._hyperlink, false, false);
					},
					(r, o) => r.ReadObject(o._hyperlink, null));
				RegisterProp(RightToLeftProp,
					(w, o) => {
						if (o.ShouldSerializeRightToLeft())
							w.WriteNullableBool(RightToLeftProp, o._rightToLeft);
					},
					(r, o) => o._rightToLeft = r.ReadNullableBool());
			}
		}
		#endregion

		internal virtual object GetRenderData()
		{
			return null;
		}

		internal virtual void SetRenderData(object data)
		{
		}

		/// <summary>
		/// Returns default behavior for horizontal AutoSize of the field.
		/// </summary>
		/// <returns>Default behavior for horizontal AutoSize of the field.</returns>
		protected virtual AutoSizeBehavior GetDefAutoWidth()
		{
			return DefaultAutoSize;
		}
		/// <summary>
		/// Returns default behavior for vertical AutoSize of the field.
		/// </summary>
		/// <returns>Default behavior for vertical AutoSize of the field.</returns>
		protected virtual AutoSizeBehavior GetDefAutoHeight()
		{
			return DefAutoHeight;
		}
		/// <summary>
		/// Returns the default behavior when the field is too high to fit
		/// in the vertical space available on the current page.
		/// </summary>
		/// <returns>Default splitting mode.</returns>
		protected virtual SplitBehavior GetDefSplitVertBehavior()
		{
			return DefSplitVertBehavior;
		}
		/// <summary>
		/// Returns the default behavior when the field is too wide to fit
		/// in the horizontal space available on the current page.
		/// </summary>
		/// <returns>Default splitting mode.</returns>
		protected virtual SplitBehavior GetDefSplitHorzBehavior()
		{
			return DefSplitHorzBehavior;
		}

		/// <summary>
		/// Gets the value of the specified flag.
		/// </summary>
		/// <param name="mask">A bit mask for the flag.</param>
		/// <returns>Flag value.</returns>
		protected bool GetFlag(int mask)
		{
			return C1.Document.Utils.GetFlag(_flags, mask);
		}

		/// <summary>
		/// Sets the value of the specified flag.
		/// </summary>
		/// <param name="mask">A bit mask for the flag.</param>
		/// <param name="value">New flag value.</param>
		protected void SetFlag(int mask, bool value)
		{
			C1.Document.Utils.SetFlag(ref _flags, mask, value);
		}

		/// <summary>
		/// Returns the margin of the field, including half of the border width.
		/// </summary>
		internal Thickness GetBorderedMargin()
		{
			Thickness margin = new Thickness(MarginLeftValue, MarginTopValue, MarginRightValue, MarginBottomValue);
			margin.Left += Border.Left.ActualWidth / 2;
			margin.Top += Border.Top.ActualWidth / 2;
			margin.Right += Border.Right.ActualWidth / 2;
			margin.Bottom += Border.Bottom.ActualWidth / 2;
			return margin;
		}

		protected double GetClientWidth()
		{
			// Uses the same inset as GetBorderedMargin. The result can be negative when the
			// margins and borders exceed the width.
			return WidthValue - MarginLeftValue - MarginRightValue - Border.Left.ActualWidth / 2 - Border.Right.ActualWidth / 2;
		}

		protected double GetClientHeight()
		{
			return HeightValue - MarginTopValue - MarginBottomValue - Border.Top.ActualWidth / 2 - Border.Bottom.ActualWidth / 2;
		}

		/// <summary>
		/// Computes one render dimension from the design size and the measured content. growMode
		/// reports whether the result was driven by content rather than the design size. Example:
		/// objectDim 1000, contentDim 700 and margins 50 and 50 give newDim 800. CanGrow then
		/// returns 1000 with growMode false, CanShrink returns 800 with growMode true, and
		/// GrowAndShrink returns 800.
		/// </summary>
		private double CalcBoundsForOneDimension(double objectDim, double contentDim, double margin1, double margin2, AutoSizeBehavior autoSize, out bool growMode)
		{
			// The content size excludes margins and half border widths, so they are added back
			// here to compare against the outer design size.
			double newDim = contentDim + margin1 + margin2;
			switch (autoSize)
			{
				case AutoSizeBehavior.CanGrow:
					// growMode is true even when newDim equals objectDim, so a content size that
					// exactly fills the field still counts as auto-sized.
					growMode = FloatComparison.GreaterOrEqual(newDim, objectDim);
					return Math.Max(objectDim, newDim);
				case AutoSizeBehavior.CanShrink:
					// An empty field shrinks to zero, dropping its margins, only when the report
					// option asks for it. Otherwise it keeps at least its margins. _report must be
					// set before rendering, or this dereference throws.
					if (FloatComparison.LessOrEqual(contentDim, 0) && _report.BehaviorOptions.IgnoreMarginsForEmptyFields)
					{
						growMode = true;
						return 0;
					}
					growMode = FloatComparison.LessOrEqual(newDim, objectDim);
					return Math.Min(objectDim, newDim);
				case AutoSizeBehavior.GrowAndShrink:
					if (FloatComparison.LessOrEqual(contentDim, 0) && _report.BehaviorOptions.IgnoreMarginsForEmptyFields)
					{
						growMode = true;
						return 0;
					}
					growMode = true;
					return newDim;
			}
			// With None, or any value not handled above, the design size is kept and the field is
			// not marked as auto-sized.
			growMode = false;
			return objectDim;
		}

		/// <summary>
		/// Only Width and Height of m_RenderBounds are set here. Left and Top are left for the
		/// layout code to fill. The order of the branches matters. When one dimension is fixed, it
		/// is computed first and passed to the content measurer, so that text can wrap to a known
		/// width or height.
		/// </summary>
		internal void UpdateRenderBounds()
		{
			Thickness margin = GetBorderedMargin();
			double cw, ch;
			if (AutoHeightValue == AutoSizeBehavior.None)
			{
				// This is the client height inside margins and half borders. It is the same
				// quantity that GetClientHeight computes.
				ch = HeightValue - margin.Top - margin.Bottom;
				if (_autoWidth == AutoSizeBehavior.None)
					cw = WidthValue - margin.Left - margin.Right;
				else
					cw = GetContentAutoWidth(ch);
			}
			else
			{
				if (_autoWidth == AutoSizeBehavior.None)
				{
					cw = WidthValue - margin.Left - margin.Right;
					ch = GetContentAutoHeight(cw);
				}
				else
				{
					// When both dimensions are auto-sized, the content reports its natural size
					// without any constraint.
					GetContentAutoSize(out cw, out ch);
				}
			}
			// WidthAutoSized and HeightAutoSized are written as out arguments, so each call
			// refreshes them.
			m_RenderBounds.Width = CalcBoundsForOneDimension(WidthValue, cw, margin.Left, margin.Right, _autoWidth, out WidthAutoSized);
			m_RenderBounds.Height = CalcBoundsForOneDimension(HeightValue, ch, margin.Top, margin.Bottom, AutoHeightValue, out HeightAutoSized);
		}

		/// <summary>
		/// <see cref="PrecalculateValues"/> is invoked before beginning rendering the report.
		/// </summary>
		internal protected virtual void PrecalculateValues()
		{
		}

		internal virtual void OnBeforeBuild()
		{
		}
		protected internal override void BeforeRender()
		{
			base.BeforeRender();
			_hyperlink.PrepareRender();
		}
		/// <summary>
		/// After rendering the report, fix the state of shared resources.
		/// </summary>
		protected internal override void AfterRender()
		{
			base.AfterRender();
			_hyperlink.AfterRender();
		}

		protected internal virtual void ResetState()
		{
			OutlineLabel.ResetValue();
			_hyperlink.ResetValue();
			Bookmark.ResetValue();
		}

		internal void MeasureBarcode(string codeValue, BarCodeEnum codeType, C1TextFormat textFormat, BarcodeOptions options,
			double? width, double? height, out double w, out double h)
		{
			// Sizes are requested in twips, and the barcode is laid out in the field's effective
			// text direction.
			BarcodeExRenderer barcodeRenderer = new BarcodeExRenderer(ParentReport.MeasureContext, options, textFormat, UnitTypeEnum.Twips, false, ActualRightToLeft);
			try
			{
				barcodeRenderer.GetSize(codeValue, Utils.BarCodeEnumToCodeType(codeType), out w, out h);
				// An explicit width or height overrides the measured one. A measured size gets one
				// extra unit before it is converted from pixels to twips.
				w = width.HasValue ? width.Value : Unit.Convert(w + 1, UnitTypeEnum.Pixel, UnitTypeEnum.Twips);
				h = height.HasValue ? height.Value : Unit.Convert(h + 1, UnitTypeEnum.Pixel, UnitTypeEnum.Twips);
			}
			catch // barcodeRenderer.GetSize could throw something.
			{
				// If measuring fails, the fallback is the explicit size or the current client
				// area, so the caller always receives a size.
				w = width.HasValue ? width.Value : GetClientWidth();
				h = height.HasValue ? height.Value : GetClientHeight();
			}
		}

		internal static C1TextFormat CreateTextFormat(FlexReport report, FontHolder fontHolder, bool? rightToLeft)
		{
			C1TextFormat textFormat = new C1TextFormat();
			C1.Util.Font font = fontHolder.Font;
			textFormat.FontName = font.Name;
			textFormat.FontSize = font.Size;
			textFormat.FontWeight = font.Bold ? C1FontWeight.Bold : C1FontWeight.Normal;
			textFormat.FontStyle = font.Italic ? C1FontStyle.Italic : C1FontStyle.Normal;
			textFormat.FontStretch = C1FontStretch.Medium;
			textFormat.Culture = report.ActualCulture;
			textFormat.RightToLeft = rightToLeft;
			return textFormat;
		}
		internal C1TextFormat GetTextFormat(FontHolder fontHolder)
		{
			return CreateTextFormat(ParentReport, fontHolder, ActualRightToLeft);
		}

		#region Rendering instructions
		/// <summary>
		/// Fills the style key with the appearance settings of the field.
		/// </summary>
		protected virtual void BuildStyleKey(StyleKey sk)
		{
			sk.Background = Background;
			sk.Border = Border;
			sk.MarginLeft     = MarginLeftValue;
			sk.MarginTop      = MarginTopValue;
			sk.MarginRight    = MarginRightValue;
			sk.MarginBottom   = MarginBottomValue;
			sk.RightToLeft    = ActualRightToLeft;
		}

		internal FieldBrickBase BuildBrick(SubSectionBrick subSectionBrick)
		{
			FieldBrickBase brick = InternalBuildBrick(subSectionBrick);
			brick.SetBorder(Border);
			brick.Padding = new Thickness(
				MarginLeftValue, MarginTopValue,
				MarginRightValue, MarginBottomValue);
			brick.ForcePageBreak = ForcePageBreak;
			brick.RenderObject.BordersSplitVertMode = BordersSplitVertMode;
			brick.RenderObject.BordersSplitHorzMode = BordersSplitHorzMode;
			brick.Outline = OutlineInfo.Build(OutlineLabel, Name, OutlineParent);
			brick.Anchor = Anchor;
			brick.TopAnchorOffset = Top;
			// BottomAnchorOffset is calculated relative to the bottom of the subsection.
			SubSection subSection = SubSection;
			// This is the distance from the field's bottom to the subsection's inner bottom, after
			// removing half of each subsection border. Example: a subsection height of 2000 with
			// 20 twip borders and a field bottom of 1500 give 2000 - 10 - 10 - 1500 = 480.
			brick.BottomAnchorOffset = subSection.Height - subSection.Border.Top.ActualWidth / 2 - subSection.Border.Bottom.ActualWidth / 2 - Bottom;
			brick.RenderObject.Bookmark = Bookmark.Value;
			brick.RenderObject.Hyperlink = _hyperlink.Build();
			return brick;
		}
		
		internal void RefreshBrick(FieldBrickBase brick)
		{
			brick.RenderObject.ZOrder = ZOrder;
			InternalRefreshBrick(brick);
			// Clears the brick's back-reference once its content has been refreshed.
			brick.Field = null;
		}

		internal void NotifySerializeAdded()
		{
			OnSerializeAdded();
		}
		
		/// <summary>
		/// Occurs after <see cref="FieldBase"/> is deserialized from a file or stream.
		/// </summary>
		protected virtual void OnSerializeAdded()
		{
		}
		#endregion

		/// <summary>
		/// Occurs after any of properties changes
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler PropertyChanged;

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		public override void OnPropertyChanged()
		{
			// While any BeginUpdate is pending, notifications are dropped, both the base one and
			// the event. EndUpdate(true) raises a single notification once the counter reaches
			// zero.
			if (_updCount != 0)
				return;
			base.OnPropertyChanged();
			if (PropertyChanged != null)
				PropertyChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Suspend any notifications for changes until the EndUpdate is called.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BeginUpdate()
		{
			_updCount++;
		}
		/// <summary>
		/// Resume the notifications until all pending BeginUpdate calls have been matched with EndUpdate.
		/// </summary>
		/// <param name="changed">If true causes PropertyChanged event to be fired on the final EndUpdate call.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EndUpdate(bool changed)
		{
			// Every BeginUpdate must be paired with exactly one EndUpdate. An extra EndUpdate
			// leaves the counter negative, and notifications then stay suppressed.
			_updCount--;
			if (_updCount != 0)
				return;
			if (changed)
				OnPropertyChanged();
		}

		/// <summary>
		/// Copies all data from the source object.
		/// </summary>
		/// <param name="source">The source <see cref="FieldBase"/> object.</param>
		public void AssignFrom(FieldBase source)
		{
			AssignFrom(source, false);
		}
		/// <summary>
		/// Copies all data from the source object.
		/// </summary>
		/// <param name="source">The source <see cref="ReportObject"/> object.</param>
		/// <param name="assignName">Specifies whether or not copy Name property.</param>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);
			FieldBase fieldSrc = source as FieldBase;
			if (fieldSrc != null)
			{
				_section = fieldSrc._section;
				_subSectionIndex = fieldSrc._subSectionIndex;
				// Copies every flag bit at once, Visible included.
				_flags = fieldSrc._flags;
				LeftValue = fieldSrc.LeftValue;
				TopValue = fieldSrc.TopValue;
				WidthValue = fieldSrc.WidthValue;
				HeightValue = fieldSrc.HeightValue;
				SplitVertBehaviorValue = fieldSrc.SplitVertBehaviorValue;
				_splitHorzBehavior = fieldSrc._splitHorzBehavior;
				zOrderValue = fieldSrc.zOrderValue;
				MarginLeftValue = fieldSrc.MarginLeftValue;
				MarginTopValue = fieldSrc.MarginTopValue;
				MarginRightValue = fieldSrc.MarginRightValue;
				MarginBottomValue = fieldSrc.MarginBottomValue;
				ForcePageBreakValue = fieldSrc.ForcePageBreakValue;
				AutoHeightValue = fieldSrc.AutoHeightValue;
				_autoWidth = fieldSrc._autoWidth;
				AnchorValue = fieldSrc.AnchorValue;
				_rightToLeft = fieldSrc._rightToLeft;
				// The hyperlink is copied into this field's own instance rather than shared, so
				// its Owner stays this field.
				_hyperlink.AssignFrom(fieldSrc._hyperlink);
			}
		}

		#region Properties

		/// <summary>
		/// Gets the rectangle that represents the bounds of the field.
		/// </summary>
		/// <value>The <see cref="C1.Interop.Rect"/> that represents the
		/// bounds of the field.</value>
		[Browsable(false)]
		public C1.Interop.Rect Bounds
		{
			get
			{
				return new C1.Interop.Rect(LeftValue, TopValue, WidthValue, HeightValue);
			}
			set
			{
				// Values that are nearly equal are treated as unchanged, which avoids
				// notifications caused by floating-point noise. The individual property setters
				// use exact comparison instead.
				if (FloatComparison.AlmostEquals(LeftValue, value.X) && FloatComparison.AlmostEquals(TopValue, value.Y) && FloatComparison.AlmostEquals(WidthValue, value.Width) && FloatComparison.AlmostEquals(HeightValue, value.Height))
					return;
				LeftValue = value.Left;
				TopValue = value.Top;
				WidthValue = value.Width;
				HeightValue = value.Height;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets a reference to the parent report.
		/// </summary>
		/// <value>The <see cref="FlexReport"/> that is the parent report.</value>
		/// <remarks>Sub-reports do not have parent report.</remarks>
		public override FlexReport ParentReport
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			set
			{
				_report = value;
			}
			get
			{
				return _report;
			}
		}
		/// <summary>
		/// Gets or sets a data field name.
		/// </summary>
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}
		/// <summary>
		/// Gets or sets the section in which the field is located.
		/// </summary>
		/// <value>A <see cref="SectionTypeEnum"/> value that indicates the section in which
		/// the field is located.</value>
		[Browsable(false)]
		public SectionTypeEnum Section
		{
			get
			{
				return _section;
			}
			set
			{
				if (_section == value)
					return;
				_section = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Subsection index in the <see cref="Section"/> object.
		/// </summary>
		[Browsable(false)]
		public int SubSectionIndex
		{
			get
			{
				return _subSectionIndex;
			}
			set
			{
				if (_subSectionIndex == value)
					return;
				_subSectionIndex = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets the <see cref="SubSection"/> containing the field.
		/// </summary>
		[Browsable(false)]
		public SubSection SubSection
		{
			get
			{
				if (ParentReport == null)
					return null;
				Section ownerSec = ParentReport.Sections[Section];
				// An index outside the range gives null rather than an exception. Callers such as
				// BuildBrick use the result without checking for null.
				if (_subSectionIndex < 0 || _subSectionIndex >= ownerSec.SubSections.Count)
					return null;
				return ownerSec.SubSections[_subSectionIndex];
			}
		}
		/// <summary>
		/// Gets or sets whether the field is visible.
		/// </summary>
		/// <value>True if the field is visible else false. The default value is <c>True</c>.</value>
		[DefaultValue(DefaultVisible)]
		[C1Category("Behavior")]
		[C1Description("FieldBase.Visible","Determines whether the field is visible or hidden.")]
		public bool Visible
		{
			get
			{
				return GetFlag(VisibleFlag);
			}
			set
			{
				if (Visible == value)
					return;
				SetFlag(VisibleFlag, value);
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the hyperlink for the current field.
		/// </summary>
		[C1Category("Navigation")]
		[C1Description("FieldBase.Hyperlink", "The hyperlink associated with the current field.")]
		public ReportHyperlink Hyperlink
		{
			get
			{
				return _hyperlink;
			}
			set
			{
			}
		}
		/// <summary>
		/// Gets or sets the X-coordinate in twips of the upper-left corner of the rectangle that
		/// represents the bounds of the field.
		/// </summary>
		[DefaultValue(DefaultMargin)]
		[C1Category("Layout")]
		[C1Description("FieldBase.Left", "The X coordinate of the field's left edge in twips.")]
		[TypeConverter(typeof(Design.PageUnitConverter))]
		public double Left
		{
			get
			{
				return LeftValue;
			}
			set
			{
				if (Left == value)
					return;
				LeftValue = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the Y-coordinate in twips of the upper-left corner of the rectangle that
		/// represents the bounds of the field.
		/// </summary>
		[DefaultValue(DefaultMargin)]
		[C1Category("Layout")]
		[C1Description("FieldBase.Top", "The Y coordinate of the field's top edge in twips.")]
		[TypeConverter(typeof(Design.PageUnitConverter))]
		public double Top
		{
			get
			{
				return TopValue;
			}
			set
			{
				if (TopValue == value)
					return;
				TopValue = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the width in twips of the rectangle that
		/// represents the bounds of the field.
		/// </summary>
		[DefaultValue(0d)]
		[C1Category("Layout")]
		[C1Description("FieldBase.Width", "The width of the field in twips.")]
		[TypeConverter(typeof(Design.PageUnitConverter))]
		public double Width
		{
			get
			{
				return WidthValue;
			}
			set
			{
				if (WidthValue == value)
					return;
				// Negative sizes are clamped to zero. The equality check runs before clamping, so
				// setting -5 while the width is 0 still stores 0 and raises a notification.
				WidthValue = Math.Max(0, value);
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the height in twips of the rectangle that
		/// represents the bounds of the field.
		/// </summary>
		[DefaultValue(0d)]
		[C1Category("Layout")]
		[C1Description("FieldBase.Height", "The height of the field in twips.")]
		[TypeConverter(typeof(Design.PageUnitConverter))]
		public double Height
		{
			get
			{
				return HeightValue;
			}
			set
			{
				if (HeightValue == value)
					return;
				HeightValue = Math.Max(0, value);
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Returns X-coordinate in twips of the right side of the field.
		/// </summary>
		[Browsable(false)]
		public double Right
		{
			get { return LeftValue + WidthValue;}
		}
		/// <summary>
		/// Returns Y-coordinate in twips of the bottom side of the field.
		/// </summary>
		[Browsable(false)]
		public double Bottom
		{
			get { return TopValue + HeightValue;}
		}
		/// <summary>
		/// Gets or sets the specified left margin for the field.
		/// </summary>
		/// <value>The left margin of the field in twips,
		/// the default value is <c>0</c>.</value>
		/// <exception cref="ArgumentException">The value is less than <c>0</c>.</exception>
		[DefaultValue(0d)]
		[C1Category("Layout")]
		[C1Description("FieldBase.MarginLeft", "The spacing between the left edge of the field and its content, in twips.")]
		[TypeConverter(typeof(Design.PageUnitConverter))]
		public double MarginLeft
		{
			get
			{
				return MarginLeftValue;
			}
			set
			{
				// Negative margins are rejected before the equality check. Changing a margin
				// resets the style, because margins are part of StyleKey.
				if (value < 0)
				{
					throw new ArgumentException(Strings.MarginsCannotBeNegative);
				}
				if (MarginLeftValue == value)
					return;
				this.MarginLeftValue = value;
				ResetStyle();
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the specified top margin for the field.
		/// </summary>
		/// <value>The top margin of the field in twips,
		/// the default value is <c>0</c>.</value>
		/// <exception cref="ArgumentException">The value is less than <c>0</c>.</exception>
		[DefaultValue(0d)]
		[C1Category("Layout")]
		[C1Description("FieldBase.MarginTop", "The spacing between the top edge of the field and its content, in twips.")]
		[TypeConverter(typeof(Design.PageUnitConverter))]
		public double MarginTop
		{
			get
			{
				return MarginTopValue;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException(Strings.MarginsCannotBeNegative);
				}
				if (MarginTopValue == value)
					return;
				this.MarginTopValue = value;
				ResetStyle();
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the specified right margin for the field.
		/// </summary>
		/// <value>The right margin of the field in twips,
		/// the default value is <c>0</c>.</value>
		/// <exception cref="ArgumentException">The value is less than <c>0</c>.</exception>
		[DefaultValue(0d)]
		[C1Category("Layout")]
		[C1Description("FieldBase.MarginRight", "The spacing between the right edge of the field and its content, in twips.")]
		[TypeConverter(typeof(Design.PageUnitConverter))]
		public double MarginRight
		{
			get
			{
				return MarginRightValue;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException(Strings.MarginsCannotBeNegative);
				}
				if (MarginRightValue == value)
					return;
				this.MarginRightValue = value;
				ResetStyle();
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the specified bottom margin for the field.
		/// </summary>
		/// <value>The bottom margin of the field in twips,
		/// the default value is <c>0</c>.</value>
		/// <exception cref="ArgumentException">The value is less than <c>0</c>.</exception>
		[DefaultValue(0d)]
		[C1Category("Layout")]
		[C1Description("FieldBase.MarginBottom", "The spacing between the bottom edge of the field and its content, in twips.")]
		[TypeConverter(typeof(Design.PageUnitConverter))]
		public double MarginBottom
		{
			get
			{
				return MarginBottomValue;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException(Strings.MarginsCannotBeNegative);
				}
				if (MarginBottomValue == value)
					return;
				this.MarginBottomValue = value;
				ResetStyle();
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets whether page break can occur before or after the field.
		/// </summary>
		/// <value>A <see cref="ForcePageBreakEnum"/> value that indicates whether page break
		/// can occur before or after the field. The default vaule is
		/// <see cref="ForcePageBreakEnum.None"/>.</value>
		[DefaultValue(DefaultForcePageBreak)]
		[C1Category("Behavior")]
		[C1Description("FieldBase.ForcePageBreak", "Determines whether to insert page breaks before or after the field.")]
		public ForcePageBreakEnum ForcePageBreak
		{
			get
			{
				return ForcePageBreakValue;
			}
			set
			{
				if (ForcePageBreakValue == value)
					return;
				ForcePageBreakValue = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets if the field auto grow or shrink.
		/// </summary>
		/// <value>A <see cref="AutoSizeBehavior"/> value that indicates
		/// the field is auto grow or shrink. The default vaule is
		/// <see cref="AutoSizeBehavior.None"/>.</value>
		[C1Category("Layout")]
		[C1Description("FieldBase.AutoHeight", "Determines how height of object changes depending on its content.")]
		public AutoSizeBehavior AutoHeight
		{
			get
			{
				return AutoHeightValue;
			}
			set
			{
				if (AutoHeightValue == value)
					return;
				AutoHeightValue = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets if the field auto grow or shrink.
		/// </summary>
		/// <value>A <see cref="AutoSizeBehavior"/> value that indicates
		/// the field is auto grow or shrink. The default vaule is
		/// <see cref="AutoSizeBehavior.None"/>.</value>
		[C1Category("Layout")]
		[C1Description("FieldBase.AutoWidth", "Determines how width of object changes depending on its content.")]
		public AutoSizeBehavior AutoWidth
		{
			get
			{
				return _autoWidth;
			}
			set
			{
				if (_autoWidth == value)
					return;
				_autoWidth = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Specifies behavior when element is too tall to fit on a page.
		/// </summary>
		/// <value>One of <see cref="SplitBehavior"/> values,
		/// the default value is <see cref="SplitBehavior.SplitIfNeeded"/>.</value>
		[C1Category("Behavior")]
		[C1Description("FieldBase.SplitVertBehavior", "Determines how the object is treated when it is too high to fit in the vertical space available on the current page.")]
		public SplitBehavior SplitVertBehavior
		{
			get
			{
				return SplitVertBehaviorValue;
			}
			set
			{
				if (SplitVertBehaviorValue == value)
					return;
				SplitVertBehaviorValue = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Specifies behavior when element is too wide to fit on a page.
		/// </summary>
		/// <value>One of <see cref="SplitBehavior"/> values,
		/// the default value is <see cref="SplitBehavior.Never"/>.</value>
		[C1Category("Behavior")]
		[C1Description("FieldBase.SplitHorzBehavior", "Determines how the object is treated when it is too wide to fit in the horizontal space available on the current page.")]
		public SplitBehavior SplitHorzBehavior
		{
			get
			{
				return _splitHorzBehavior;
			}
			set
			{
				if (_splitHorzBehavior == value)
					return;
				_splitHorzBehavior = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets whether multiple instances of control can expand to several pages.
		/// </summary>
		/// <value>Obsolete. Use <see cref="SplitVertBehavior"/> instead.</value>
		[Obsolete("Use SplitVertBehavior instead.")]
		[Browsable(false)]
		public bool KeepTogether
		{
			get
			{
				// KeepTogether maps to SplitVertBehavior. Setting false always selects
				// SplitIfNeeded, whatever the previous value was.
				return SplitVertBehaviorValue == SplitBehavior.KeepTogether;
			}
			set
			{
				SplitVertBehavior = value ? SplitBehavior.KeepTogether : SplitBehavior.SplitIfNeeded;
			}
		}
		/// <summary>
		/// Gets or sets behavior of the field to it's containing subsection.
		/// </summary>
		/// <value>One of <see cref="AnchorEnum"/> enum members.</value>
		[DefaultValue(DefaultAnchor)]
		[C1Category("Layout")]
		[C1Description("FieldBase.Anchor", "Determines how the field's vertical position changes relative to its containing SubSection.")]
		public AnchorEnum Anchor
		{
			get
			{
				return AnchorValue;
			}
			set
			{
				if (AnchorValue == value)
					return;
				AnchorValue = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the field z-order comparing other fields.
		/// The higher z-order is, the later this control is rendered.
		/// </summary>
		[DefaultValue(DefaultZOrder)]
		[C1Category("Layout")]
		[C1Description("FieldBase.ZOrder", "The ZOrder of the field.")]
		public int ZOrder
		{
			get
			{
				return zOrderValue;
			}
			set
			{
				if (zOrderValue == value)
					return;
				zOrderValue = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets whether the field should be rendered right-to-left instead of left-to-right.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("FieldBase.RightToLeft", "Indicates whether right-to-left rules should be used when rendering text.")]
		public bool? RightToLeft
		{
			get
			{
				return this._rightToLeft;
			}
			set
			{
				if (this._rightToLeft == value)
					return;
				this._rightToLeft = value;
				this.OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets the calculated value of RightToLeft property.
		/// </summary>
		[Browsable(false)]
		public bool ActualRightToLeft
		{
			get
			{
				// Resolution order: the field's own setting first, then the report's setting, then
				// the global default when the field has no report.
				if (this._rightToLeft != null)
					return this._rightToLeft.Value;
				if (this._report != null)
					return this._report.ActualRightToLeft;
				return FlexReport.DefaultRightToLeft;
			}
		}
		/// <summary>
		/// Gets the X-coordinate in twips of the left edge of the rectangle that represents 
		/// the resulting bounds of the field. The resulting bounds may be different from 
		/// bounds in designtime in case of AutoSize. Note the accessors return -1 if report 
		/// is not in progress, in this case use <see cref="Left"/> member.
		/// </summary>
		[Browsable(false)]
		public double RenderLeft
		{
			get 
			{
				FlexReport report = ParentReport == null ? null : ParentReport.MasterReport;
				// Render bounds are only meaningful while the master report is refreshing or
				// executing. At any other time these properties return -1.
				if (report == null || report.BusyState != C1DocumentSourceBusyState.Refreshing && report.BusyState != C1DocumentSourceBusyState.Executing)
					return -1;
				return m_RenderBounds.Left;
			}
		}
		/// <summary>
		/// Gets the Y-coordinate in twips of the top edge of the rectangle that represents 
		/// the resulting bounds of the field. The resulting bounds may be different from 
		/// bounds in designtime in case of AutoSize. Note the accessors return -1 if report 
		/// is not in progress, in this case use <see cref="Top"/> member.
		/// </summary>
		[Browsable(false)]
		public double RenderTop
		{
			get
			{
				FlexReport report = ParentReport == null ? null : ParentReport.MasterReport;
				if (report == null || report.BusyState != C1DocumentSourceBusyState.Refreshing && report.BusyState != C1DocumentSourceBusyState.Executing)
					return -1;
				return m_RenderBounds.Top;
			}
		}
		/// <summary>
		/// Gets the Width in twips of the rectangle that represents 
		/// the resulting bounds of the field. The resulting bounds may be different from 
		/// bounds in designtime in case of AutoSize. Note the accessors return -1 if report 
		/// is not in progress, in this case use <see cref="Width"/> member.
		/// </summary>
		[Browsable(false)]
		public double RenderWidth
		{
			get
			{
				FlexReport report = ParentReport == null ? null : ParentReport.MasterReport;
				if (report == null || report.BusyState != C1DocumentSourceBusyState.Refreshing && report.BusyState != C1DocumentSourceBusyState.Executing)
					return -1;
				return m_RenderBounds.Width;
			}
		}
		/// <summary>
		/// Gets the Height in twips of the rectangle that represents 
		/// the resulting bounds of the field. The resulting bounds may be different from 
		/// bounds in designtime in case of AutoSize. Note the accessors return -1 if report 
		/// is not in progress, in this case use <see cref="Height"/> member.
		/// </summary>
		[Browsable(false)]
		public double RenderHeight
		{
			get 
			{
				FlexReport report = ParentReport == null ? null : ParentReport.MasterReport;
				if (report == null || report.BusyState != C1DocumentSourceBusyState.Refreshing && report.BusyState != C1DocumentSourceBusyState.Executing)
					return -1;
				return m_RenderBounds.Height;
			}
		}
		#endregion
		#region ICloneable
		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		object ICloneable.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		public FieldBase Clone()
		{
			// CreateSame gives an instance of the same concrete type. AssignFrom then copies every
			// setting, the name included.
			FieldBase copy = (FieldBase) this.CreateSame();
			copy.AssignFrom(this, true);
			return copy;
		}
		#endregion

		/// <summary>
		/// Sets whether to put the field in front of other fields or behind them.
		/// </summary>
		/// <param name="front">True means to set the field in front of other fields.</param>
		public void SetZOrder(bool front)
		{
			FlexReport report = ParentReport;
			if (report == null)
				return;
			int zMin, zMax;
			// The range is seeded with this field's own value, so the new z-order is always
			// strictly beyond every other field's z-order. Example: others at 1..3 and this field
			// at 2 gives 4 for front and 0 for back.
			zMax = zMin = zOrderValue;
			foreach (FieldBase field in report.Fields)
				if (field != this)
				{
					zMin = Math.Min(field.zOrderValue, zMin);
					zMax = Math.Max(field.zOrderValue, zMax);
				}
			zOrderValue = front ? zMax + 1 : zMin - 1;
			// Re-sorts the report's fields so that the collection order follows the new z-order.
			report.SortFields();
		}

		internal protected override void Import(XmlNodeWrapperBase node)
		{
			// Reads the older layout format. Attributes that are missing fall back to the defaults
			// given here.
			nameValue = Legacy.Utils.ReadString(node, "Name", null);
			_section = Legacy.Utils.ReadEnum<SectionTypeEnum>(node, "Section", SectionTypeEnum.Undefined);
			LeftValue = Legacy.Utils.ReadDouble(node, "Left", 0);
			TopValue = Legacy.Utils.ReadDouble(node, "Top", 0);
			WidthValue = Legacy.Utils.ReadDouble(node, "Width", 0);
			HeightValue = Legacy.Utils.ReadDouble(node, "Height", 0);
			zOrderValue = Legacy.Utils.ReadInt(node, "ZOrder", DefaultZOrder);
			AnchorValue = Legacy.Utils.ReadEnum<AnchorEnum>(node, "Anchor", AnchorEnum.Top);
			ForcePageBreakValue = Legacy.Utils.ReadEnum<ForcePageBreakEnum>(node, "ForcePageBreak", DefaultForcePageBreak);
			((C1SolidBrush)this.Background).SetColor(FlexReport.LegacyUtils.ReadColor(node, "BackColor", TransparentColor));
			BorderStyleEnum borderStyle = Legacy.Utils.ReadEnum<BorderStyleEnum>(node, "BorderStyle", BorderStyleEnum.None);
			Color borderColor = FlexReport.LegacyUtils.ReadColor(node, "BorderColor", C1Colors.Black);
			double borderWidth = Legacy.Utils.ReadDouble(node, "LineWidth", 0);
			// A visible border style with a visible colour is given at least one pixel of width,
			// so a zero LineWidth does not hide it.
			if (borderStyle != BorderStyleEnum.None && C1Colors.IsVisible(borderColor))
			{
				double minWidth = Unit.Convert(1, UnitTypeEnum.Pixel, UnitTypeEnum.Twips);
				if (borderWidth < minWidth)
					borderWidth = minWidth;
			}
			Border.Left.SetProperties(borderStyle, borderWidth, borderColor);
			Border.Top.SetProperties(borderStyle, borderWidth, borderColor);
			Border.Right.SetProperties(borderStyle, borderWidth, borderColor);
			Border.Bottom.SetProperties(borderStyle, borderWidth, borderColor);
			MarginLeftValue = Legacy.Utils.ReadDouble(node, "MarginLeft", 0);
			MarginTopValue = Legacy.Utils.ReadDouble(node, "MarginTop", 0);
			MarginRightValue = Legacy.Utils.ReadDouble(node, "MarginRight", 0);
			MarginBottomValue = Legacy.Utils.ReadDouble(node, "MarginBottom", 0);
			Legacy.Utils.ReadFlag(ref _flags, VisibleFlag, node, "Visible", DefaultVisible);
			AutoHeightValue = Legacy.Utils.ReadAutoHeight(node, DefAutoHeight);
			tagValue = Legacy.Utils.ReadTag(node, "Tag", null);
			// The older format only had KeepTogether, so only two of the split behaviours can be
			// produced here.
			SplitVertBehaviorValue = Legacy.Utils.ReadBool(node, "KeepTogether", false) ?
				SplitBehavior.KeepTogether : SplitBehavior.SplitIfNeeded;
			string linkTarget = Legacy.Utils.ReadString(node, "LinkTarget", null);
			if (!String.IsNullOrEmpty(linkTarget))
			{
				if (linkTarget.IndexOf("www.", StringComparison.OrdinalIgnoreCase) >= 0)
					((ReportLinkTargetUrl) _hyperlink.LinkTarget).Url.Value = linkTarget;
				else
					((ReportLinkTargetUrl) _hyperlink.LinkTarget).Url.Expression = linkTarget;
			}
			_rightToLeft = Legacy.Utils.ReadNullableBool(node, "RightToLeft", default(bool?));
		}

		/// <summary>
		/// Key identifying the style of a field, including its margins and text direction.
		/// </summary>
		public class StyleKey : TalleRen.Rendering.StyleKey
		{
			public double MarginLeft;
			public double MarginTop;
			public double MarginRight;
			public double MarginBottom;
			public bool RightToLeft;

			public StyleKey()
			{
			}

			public override bool Equals(object obj)
			{
				StyleKey other = obj as StyleKey;
				if (other == null)
					return false;
				return base.Equals(obj) &&
					FloatComparison.AlmostEquals(MarginLeft, other.MarginLeft) &&
					FloatComparison.AlmostEquals(MarginTop, other.MarginTop) &&
					FloatComparison.AlmostEquals(MarginRight, other.MarginRight) &&
					FloatComparison.AlmostEquals(MarginBottom, other.MarginBottom) &&
					RightToLeft == other.RightToLeft;
			}

			public override int GetHashCode()
			{
				// Margins are truncated to integers for the hash. Values that Equals treats as
				// almost equal could truncate to different integers near a whole-number boundary.
				return base.GetHashCode() ^ (int)MarginLeft ^ (int)MarginTop ^ (int)MarginRight ^ (int)MarginBottom ^ (RightToLeft ? 1 : 0);
			}

			public override void BuildStyle(C1.Document.Style style)
			{
				base.BuildStyle(style);
				// Padding is set on the style only when some margin is non-zero, so zero margins
				// leave the style's padding unassigned.
				if (!FloatComparison.AlmostEquals(MarginLeft, 0) || !FloatComparison.AlmostEquals(MarginTop, 0) ||
					!FloatComparison.AlmostEquals(MarginRight, 0) || !FloatComparison.AlmostEquals(MarginBottom, 0))
				{
					style.Padding = new Thickness(MarginLeft, MarginTop, MarginRight, MarginBottom);
				}
				style.RightToLeft = RightToLeft;
			}
		}
	}
}
