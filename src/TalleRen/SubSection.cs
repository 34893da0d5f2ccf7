using System;
using System.ComponentModel;
using System.Collections.Generic;
using TalleRen.Design;
using C1.Document;
using C1.Document.Tables;
using C1.Document.Drawing;
using TalleRen.Rendering;
using C1.Document.Serialization;
using C1.Interop;
using C1.Util.Licensing;

namespace TalleRen {
	/// <summary>
	/// Represents a sub-section in the <see cref="FlexReport"/>.
	/// </summary>
	public class SubSection : VisualReportObject {

		private const AutoSizeBehavior DefaultAutoHeight = AutoSizeBehavior.CanGrow;
		private const SplitBehavior DefaultSplitBehavior = SplitBehavior.KeepTogether;
		private const double DefaultHeight = 0d;
		private const bool DefaultVisible = true;
		private const bool DefaultPrintAtPageBottom = false;
		/// <summary>
		/// The default flag word equals VisibleFlag, so a new sub-section starts visible and not
		/// printed at page bottom.
		/// </summary>
		private const int DefaultFlags = 1;
		private const ForcePageBreakEnum DefaultForcePageBreak = ForcePageBreakEnum.None;
		/// <summary>
		/// Visible and PrintAtPageBottom are separate bits of the same _flags word, so any new flag
		/// needs an unused bit.
		/// </summary>
		private const int VisibleFlag = 1;
		private const int PrintAtPageBottomFlag = 2;

		internal Section _section;

		internal double height;
		internal AutoSizeBehavior autoHeight = AutoSizeBehavior.CanGrow;
		private ForcePageBreakEnum _forcePageBreak;
		internal SplitBehavior splitBehavior = SplitBehavior.KeepTogether;

		private int _flags = DefaultFlags;

		private SubSectionFieldCollection m_Fields;


		internal SubSection() {
			m_Fields = new SubSectionFieldCollection(this);
		}

		#region property tables

		/// <include file='.\Doc\ReportObject.xml' path='ReportObject/PropTable/*' />
		private static readonly SubSectionPropsTable c_PropsTable = new SubSectionPropsTable();

		/// <summary>
		/// The class that handles properties serialization.
		/// </summary>
		private class SubSectionPropsTable : VisualReportObject.PropsTable<SubSection> {

			private const string p_SplitBehavior = "SplitBehavior";
			private const string p_Visible = "Visible";
			private const string p_PrintAtPageBottom = "PrintAtPageBottom";
			private const string p_Height = "Height";
			private const string p_AutoHeight = "AutoHeight";
			private const string p_ForcePageBreak = "ForcePageBreak";

			public SubSectionPropsTable() {

				#region Behavior

				#region SplitBehavior
				this.RegisterProp(p_SplitBehavior,
					delegate(C1WriterBase w, SubSection o) {
						w.WriteEnum(p_SplitBehavior, o.SplitBehavior, SplitBehavior.KeepTogether);
					},
					delegate(C1ReaderBase r, SubSection o) {
						o.splitBehavior = r.ReadEnum<SplitBehavior>();
					}
				);
				#endregion SplitBehavior

				#region Visible
				this.RegisterProp(p_Visible,
					delegate(C1WriterBase w, SubSection o) {
						w.WriteBool(p_Visible, o.Visible, true);
					},
					delegate(C1ReaderBase r, SubSection o) {
						// Only the Visible bit of the shared flag word is set or cleared, and the
						// other bits are kept.
						r.ReadFlag(ref o._flags, VisibleFlag);
					}
				);
				#endregion Visible

				#region PrintAtPageBottom
				this.RegisterProp(p_PrintAtPageBottom,
					delegate(C1WriterBase w, SubSection o) {
						w.WriteBool(p_PrintAtPageBottom, o.PrintAtPageBottom, false);
					},
					delegate(C1ReaderBase r, SubSection o) {
						r.ReadFlag(ref o._flags, PrintAtPageBottomFlag);
					}
				);
				#endregion PrintAtPageBottom

				#endregion Behavior


				#region Layout

				#region Height
				this.RegisterProp(p_Height,
					delegate(C1WriterBase w, SubSection o) {
						w.WriteDouble(p_Height, o.Height, 0.0d);
					},
					delegate(C1ReaderBase r, SubSection o) {
						// Loading assigns the field directly and bypasses the setter, so it raises
						// no property-change notification.
						o.height = r.ReadDouble();
					}
				);
				#endregion Height

				#region AutoHeight
				this.RegisterProp(p_AutoHeight,
					delegate(C1WriterBase w, SubSection o) {
						w.WriteEnum(p_AutoHeight, o.autoHeight, AutoSizeBehavior.CanGrow);
					},
					delegate(C1ReaderBase r, SubSection o) {
						o.autoHeight = r.ReadEnum<AutoSizeBehavior>();
					}
				);
				#endregion AutoHeight
				#endregion Layout


				#region Appearance
				this.RegisterProp(p_ForcePageBreak,
					delegate(C1WriterBase w, SubSection o) {
						w.WriteEnum<ForcePageBreakEnum>(p_ForcePageBreak, o._forcePageBreak, ForcePageBreakEnum.None);
					},
					delegate(C1ReaderBase r, SubSection o) {
						o._forcePageBreak = r.ReadEnum<ForcePageBreakEnum>();
					}
				);
				#endregion
			}
		}

		/// <summary>
		/// Returns reference to table with proper properties.
		/// </summary>
		/// <returns></returns>
		protected override IC1PropsTable GetPropsTable() {
			return c_PropsTable;
		}

		#endregion property tables

		private bool GetFlag(int f) {
			return C1.Document.Utils.GetFlag(this._flags, f);
		}
		private void SetFlag(int f, bool value) {
			C1.Document.Utils.SetFlag(ref this._flags, f, value);
		}

		/// <include file='.\Doc\ReportObject.xml' path='ReportObject/CreateSame/*' />
		protected internal override ReportObject CreateSame() {
			return new SubSection();
		}

		#region rendering

		private List<FieldBase> _sortedFields;


		/// <include file='.\Doc\ReportObject.xml' path='ReportObject/BeforeRender/*' />
		protected internal override void BeforeRender() {
			base.BeforeRender();

			// The fields of this sub-section are those in the report-wide list with a matching
			// section type and sub-section index. The index is found by a search, so it is read
			// once and reused. ResetRenderState, ArrangeFieldsForRender and CreateBrick iterate
			// this list, so BeforeRender must run first.
			this._sortedFields = new List<FieldBase>();
			int subSectionIndex = this.Index;
			foreach (FieldBase fld in this.ParentReport.FieldList) {
				if (fld.Section == _section.Type &&
					fld.SubSectionIndex == subSectionIndex) {
					this._sortedFields.Add(fld);
					fld.BeforeRender();
				}
			}
		}

		/// <include file='.\Doc\ReportObject.xml' path='ReportObject/AfterRender/*' />
		protected internal override void AfterRender() {
			base.AfterRender();

			// Once this is null, the render methods that use the list cannot run until
			// BeforeRender rebuilds it. The fields are still reached through the report-wide list
			// below.
			this._sortedFields = null;
			int subSectionIndex = this.Index;
			foreach (FieldBase fld in this.ParentReport.FieldList) {
				if (fld.Section == _section.Type &&
					fld.SubSectionIndex == subSectionIndex) {
					fld.AfterRender();
				}
			}
		}


		/// <summary>
		/// Stays null until ArrangeFieldsForRender runs. Calculated and RenderHeight read it.
		/// </summary>
		private double? m_RenderHeight;


		/// <summary>
		/// Orders fields by ZOrder, then by Top. SortIndex breaks the remaining ties because
		/// List.Sort is not stable, so equal fields would otherwise come out in an arbitrary order.
		/// </summary>
		private class ZOrderComparer : IComparer<FieldBase> {
			public static readonly ZOrderComparer Instance = new ZOrderComparer();

			int IComparer<FieldBase>.Compare(FieldBase x, FieldBase y) {
				int z = x.ZOrder - y.ZOrder;
				return z != 0 ? z :
					(FloatComparison.AlmostEquals(x.Top, y.Top) ? x.SortIndex - y.SortIndex : Math.Sign(x.Top - y.Top));
			}
		}

		private class TopComparer : IComparer<FieldBase> {
			public static readonly TopComparer Instance = new TopComparer();

			int IComparer<FieldBase>.Compare(FieldBase x, FieldBase y) {
				return FloatComparison.AlmostEquals(x.Top, y.Top) ? x.SortIndex - y.SortIndex : Math.Sign(x.Top - y.Top);
			}
		}

		private class BottomComparer : IComparer<FieldBase> {
			public static readonly BottomComparer Instance = new BottomComparer();

			int IComparer<FieldBase>.Compare(FieldBase x, FieldBase y) {
				return FloatComparison.AlmostEquals(x.Bottom, y.Bottom) ? x.SortIndex - y.SortIndex : Math.Sign(x.Bottom - y.Bottom);
			}
		}

		private class LeftComparer : IComparer<FieldBase> {
			public static readonly LeftComparer Instance = new LeftComparer();

			int IComparer<FieldBase>.Compare(FieldBase x, FieldBase y) {
				return FloatComparison.AlmostEquals(x.Left, y.Left) ? x.SortIndex - y.SortIndex : Math.Sign(x.Left - y.Left);
			}
		}

		internal void ResetRenderState() {
			OutlineLabel.ResetValue();
			Bookmark.ResetValue();

			// сбрасываем состояние всех полей
			foreach (FieldBase f in this._sortedFields) {
				f.ResetState();
			}
		}

		/// <summary>
		/// Вычисляем финальные позиции и размеры полей.
		/// </summary>
		internal void ArrangeFieldsForRender() {
			FlexReport rep = ParentReport;

			// anyAutoHeight is set when any field auto-sizes vertically, and anyAutoWidth when any
			// field auto-sizes horizontally. Each pass below runs only when its flag is set.
			bool anyAutoHeight = false, anyAutoWidth = false;

			foreach (FieldBase f in this._sortedFields) {

				// игнорируем невидимые поля
				if (rep != null && rep.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !f.Visible) {
					continue;
				}

				// Each field starts at its design position. The passes below only move it, while
				// its size comes from UpdateRenderBounds.
				f.m_RenderBounds.X = f.Left;
				f.m_RenderBounds.Y = f.Top;
				if (f.Visible) {
					f.UpdateRenderBounds();
				} else {
					f.m_RenderBounds.Width = f.m_RenderBounds.Height = 0;
				}
				if ((f.AutoHeight & AutoSizeBehavior.GrowAndShrink) != 0) {
					anyAutoHeight = true;
				}
				if ((f.AutoWidth & AutoSizeBehavior.GrowAndShrink) != 0) {
					anyAutoWidth = true;
				}
			}
			if (anyAutoWidth) {
				// упорядочиваем поля по X
				this._sortedFields.Sort(LeftComparer.Instance);
				for (int k = 0; k < this._sortedFields.Count; k++) {
					FieldBase fc = this._sortedFields[k];

					// игнорируем невидимые поля
					if (rep != null && rep.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !fc.Visible) {
						continue;
					}
					double maxr = 0;

					for (int i = 0; i < k; i++) {
						FieldBase fb = this._sortedFields[i];

						// игнорируем невидимые поля
						if (rep != null && rep.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !fb.Visible) {
							continue;
						}
						// fc follows the placed field with the furthest rendered right edge and
						// keeps its design gap to that field. Example: fb has design Right 100 and
						// fc has Left 110; if fb renders to Right 150, fc moves to X = 150 + 110 -
						// 100 = 160.
						if (!FloatComparison.GreaterThan(fb.Right, fc.Left)) {
							// поле fb расположено левее fc
							// игнорируем очень близкие поля или ровно одно над другим
							if (ParentReport.GrowShrinkMode == GrowShrinkModeEnum.IncludingSiblingFields ||
								(!FloatComparison.LessOrEqual(fb.Bottom, fc.Top) && !FloatComparison.GreaterOrEqual(fb.Top, fc.Bottom)))
							{
								if (FloatComparison.GreaterOrEqual(fb.m_RenderBounds.Right, maxr)) {
									// последнее отрисованное поле
									fc.m_RenderBounds.X = fb.m_RenderBounds.Right + fc.Left - fb.Right;
									maxr = fb.m_RenderBounds.Right;
								}
							}
						}
					}
				}
			}
			double fullHeight = this.height;
			if (anyAutoHeight) {
				// пока бежим по полям, запоминаем минимальный вертикальный отступ
				// любого поля до низа подсекции

				// сначала сортируем поля по нижней границе
				this._sortedFields.Sort(BottomComparer.Instance);
				// growtm is the smallest design gap between a field's bottom and the sub-section
				// bottom; invisible fields are counted too. Example: with height 500 and the
				// lowest field bottom at 450, growtm is 50. The same margin is kept below the
				// lowest placed field.
				double growtm = double.MaxValue; // для вычисления минимального отступа в текущий момент
				for (int i = 0; i < this._sortedFields.Count; i++) {
					FieldBase fi = this._sortedFields[i];
					double g = this.height - fi.Bottom;
					if (g < growtm) {
						growtm = g;
					}
				}
				double fullHeight0 = 0; // нижняя граница самого нижнего размещённого поля
				for (
					int j = 0;
					j < this._sortedFields.Count;
					j++
				) {
					FieldBase f = this._sortedFields[j];

					// игнорируем невидимые поля
					if (rep != null && rep.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !f.Visible) {
						continue;
					}
					// t is the lowest rendered bottom among fields above f. With the bottom-sorted
					// order, gaptoparent ends as the design gap to the nearest field above.
					// Example: g has Bottom 100 and renders to 130, and f has Top 120, so f moves
					// to Y = 130 + 20 = 150. With no field above, Y stays at f.Top.
					double t = 0;
					double gaptoparent = f.Top;
					// находим все поля, расположенные выше f
					for (int k = 0; k < j; k++) {
						FieldBase g = this._sortedFields[k];

						// игнорируем невидимые поля
						if (rep != null && rep.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !g.Visible) {
							continue;
						}
						if (!FloatComparison.GreaterThan(g.Bottom, f.Top)) {
							// поле g расположено выше f
							// игнорируем очень близкие поля или ровно одно слева другого
							if (ParentReport.GrowShrinkMode == GrowShrinkModeEnum.IncludingSiblingFields ||
								(!FloatComparison.LessOrEqual(g.Right, f.Left) && !FloatComparison.GreaterOrEqual(g.Left, f.Right)))
							{
								if (FloatComparison.GreaterOrEqual(g.m_RenderBounds.Bottom, t)) {
									// последнее отрисованное поле
									t = g.m_RenderBounds.Bottom;
								}
								// отступ от вышележащего поля (по умолчанию - от верха подсекции)
								gaptoparent = f.Top - g.Bottom;
							}
						}
					}
					f.m_RenderBounds.Y = t + gaptoparent;
					// Example: if the lowest rendered bottom is 600 and growtm is 50, fullHeight
					// becomes 650.
					if (FloatComparison.GreaterOrEqual(f.m_RenderBounds.Bottom, fullHeight0)) {
						fullHeight = f.m_RenderBounds.Bottom + growtm;
						fullHeight0 = f.m_RenderBounds.Bottom;
					}
				}
			}
			else if (this._sortedFields.Count <= 0) {
				// Without auto-sizing fields, fullHeight stays at the design height, or becomes 0
				// when there are no fields at all.
				fullHeight = 0; //NOTE: if there are no fields
			}
			// Half of each border width is added. Example: a top border of 2 and a bottom border
			// of 4 add 3.
			fullHeight += this.Border.Top.ActualWidth / 2 + this.Border.Bottom.ActualWidth / 2;
			// Only the behaviour allowed by both this sub-section and its section applies.
			switch (this.autoHeight & this._section.AutoHeight) {
				case AutoSizeBehavior.CanGrow:
					m_RenderHeight = Math.Max(this.height, fullHeight);
					break;
				case AutoSizeBehavior.GrowAndShrink:
					m_RenderHeight = fullHeight;
					break;
				case AutoSizeBehavior.CanShrink:
					m_RenderHeight = Math.Min(this.height, fullHeight);
					break;
				case AutoSizeBehavior.None:
					m_RenderHeight = this.height;
					break;
			}

			// upsizing
			if (rep.BehaviorOptions.IncreaseSubSectionHeightToFitFields) {
				// находим нижнюю границу самого нижнего видимого поля
				double maxBottom = 0;
				for (int k = 0; k < this._sortedFields.Count; k++) {
					FieldBase fc = this._sortedFields[k];

					// только видимые поля
					if (!fc.Visible) {
						continue;
					}
					maxBottom = Math.Max(maxBottom, fc.m_RenderBounds.Bottom);
				}
				m_RenderHeight = Math.Max(m_RenderHeight.Value, maxBottom);
			}

			// Anchors apply after the final height is known, and they apply to invisible fields
			// too. Bottom keeps the design gap to the bottom edge. Example: height 500, field
			// Bottom 480, rendered field height 40 and RenderHeight 600 give Y = 600 - 40 - 20 =
			// 540.
			foreach (FieldBase fc in this._sortedFields) {
				switch (fc.Anchor) {
					case AnchorEnum.Bottom:
						fc.m_RenderBounds.Y = m_RenderHeight.Value - fc.m_RenderBounds.Height - (this.height - fc.Bottom);
						break;
					// The field returns to its design Top and stretches so the gap to the bottom
					// edge is kept. Example: Top 100, Bottom 480, height 500 and RenderHeight 600
					// give a height of 480.
					case AnchorEnum.TopAndBottom:
						fc.m_RenderBounds.Y = fc.Top;
						fc.m_RenderBounds.Height = (m_RenderHeight.Value - fc.Top) - (this.height - fc.Bottom);
						break;
				}
			}
		}

		/// <summary>
		/// ArrangeFieldsForRender must run first, otherwise RenderHeight throws. Only visible
		/// fields get bricks. The brick width is the furthest right edge of those bricks, or 0 when
		/// none is visible.
		/// </summary>
		internal SubSectionBrick CreateBrick(SectionBrick parentBrick) {
			SubSectionBrick sb = new SubSectionBrick(this);

			sb.GrowShrinkMode = this.ParentReport.GrowShrinkMode;

			sb.SplitBehavior = this.SplitBehavior;
			sb.PrintAtPageBottom = this.PrintAtPageBottom;
			sb.Parent = parentBrick;
			sb.RenderObject = new RenderArea();
			sb.RenderFragment = new RenderAreaFragment(sb.RenderObject);
			parentBrick.RenderObject.ChildObjects.Add(sb.RenderObject);
			parentBrick.RenderFragment.ChildFragments.Add(sb.RenderFragment);
			sb.RenderObject.BordersSplitVertMode = this.BordersSplitVertMode;
			sb.RenderObject.BordersSplitHorzMode = this.BordersSplitHorzMode;
			sb.SetBorder(this.Border);
			sb.ForcePageBreak = this.ForcePageBreak;

			// This re-sorts the shared list, so children are added in z-order. Each arrange pass
			// sorts the list again for itself.
			this._sortedFields.Sort(ZOrderComparer.Instance);

			double maxRight = 0;
			foreach (FieldBase fl in this._sortedFields) {
				if (fl.Visible) {
					FieldBrickBase fb = fl.BuildBrick(sb);
					fb.Parent = sb;
					sb.Children.Add(fb);
					maxRight = Math.Max(maxRight, fb.Right);
				}
			}

			sb.Bounds = new Rect(0, 0, maxRight, RenderHeight);

			sb.Outline = OutlineInfo.Build(OutlineLabel, Name, OutlineParent);
			sb.RenderObject.Bookmark = Bookmark.Value;

			return sb;
		}

		internal void ApplyRenderStyle(SubSectionBrick sb) {
			// The style is built only while the cache holds none.
			if (this.m_StyleCache.Style == null) {
				StyleKey key = new StyleKey();
				key.Border = this.Border;
				key.Background = this.Background;
				this.m_StyleCache.BuildStyle(key);
			}
			sb.RenderObject.Style.Parents = this.m_StyleCache.Style;
			foreach (FieldBrickBase fb in sb.Fields) {
				fb.Field.RefreshBrick(fb);
			}

			sb.SubSection = null;
		}

		#endregion rendering

		/// <include file='.\Doc\ReportObject.xml' path='ReportObject/AssignFrom/*' />
		public override void AssignFrom(ReportObject source, bool assignName) {
			base.AssignFrom(source, assignName);

			// копируем свои свойства
			SubSection srcf = source as SubSection;
			if (srcf != null) {

				// The whole flag word is copied, so both Visible and PrintAtPageBottom follow the
				// source. Values are assigned directly, so no change notification is raised.
				this._flags = srcf._flags;
				this.splitBehavior = srcf.splitBehavior;

				// Layout
				this.height = srcf.height;
				this.autoHeight = srcf.autoHeight;

				// Appearance
				this._forcePageBreak = srcf._forcePageBreak;
			}
		}

		#region public

		/// <summary>
		/// Gets or sets how the sub-section behaves when it is too high to fit in the
		/// vertical space available on the current page.
		/// </summary>
		/// <remarks>
		///	When you set the <see cref="SplitBehavior"/> property to <see cref="SplitBehavior.KeepTogether"/>,
		/// the sub-section is moved to the top of the next page if there is not enough 
		/// room for it at the bottom of the current page.
		/// </remarks>
		[DefaultValue(SplitBehavior.KeepTogether)]
		[C1Category("Behavior")]
		[C1Description("SubSection.SplitBehavior", "Determines how the sub-section behaves when it is too high to fit in the vertical space available on the current page.")]
		public SplitBehavior SplitBehavior {
			get {
				return this.splitBehavior;
			}
			set {
				if (this.splitBehavior == value) {
					return;
				}
				this.splitBehavior = value;
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether page breaks should be inserted
		/// before and/or after the sub-section.
		/// </summary>
		[DefaultValue(ForcePageBreakEnum.None)]
		[C1Category("Behavior")]
		[C1Description("SubSection.ForcePageBreak", "Determines whether page breaks should be inserted before and/or after the sub-section.")]
		public ForcePageBreakEnum ForcePageBreak {
			get {
				return this._forcePageBreak;
			}
			set {
				if (this._forcePageBreak == value) {
					return;
				}
				this._forcePageBreak = value;
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Returns the collection of fields that are within the sub-section.
		/// </summary>
		[Browsable(false)]
		public FieldCollection Fields {
			get {
				return this.m_Fields;
			}
		}

		/// <summary>
		/// Index of this sub-section.
		/// </summary>
		[Browsable(false)]
		public int Index {
			get {
				// Returns -1 while the sub-section is detached. Fields are matched by this
				// position, so moving or removing a sub-section changes which fields belong to it.
				return this._section != null ? this._section.SubSections.IndexOf(this) : -1;
			}
		}

		/// <summary>
		/// Owner of this sub-section.
		/// </summary>
		[Browsable(false)]
		public Section ParentSection {
			get {
				return this._section;
			}
			internal set {
				this._section = value;
			}
		}

		/// <include file='.\Doc\ReportObject.xml' path='ReportObject/ParentReport/*' />
		public override FlexReport ParentReport {
			get {
				return this._section != null ? this._section.ParentReport : null;
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			set {
				// The report always comes from the owning section and cannot be set here.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets or sets a value that determines the vertical size of the sub-section.
		/// </summary>
		[DefaultValue(0.0d)]
		[C1Category("Layout")]
		[TypeConverter(typeof(PageUnitConverter))]
		public double Height {
			get {
				return this.height;
			}
			set {
				if (this.height == value) {
					return;
				}
				this.height = value;
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether the sub-section will be rendered in the report.
		/// </summary>
		[DefaultValue(true)]
		[C1Category("Behavior")]
		[C1Description("SubSection.Visible", "Specifies whether the sub-section will be rendered in the report.")]
		public bool Visible {
			get {
				return this.GetFlag(VisibleFlag);
			}
			set {
				// The current value is read through the getter because it is stored as a bit.
				if (Visible == value) {
					return;
				}
				this.SetFlag(VisibleFlag, value);
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value that determines how the height of the sub-section changes
		/// depending on its content.
		/// </summary>
		/// <remarks>
		///	Set the <see cref="AutoHeight"/> property to <see cref="AutoSizeBehavior.None"/>
		/// to prevent resizing of the sub-section. If the value of the
		/// <see cref="AutoHeight"/> property is <see cref="AutoSizeBehavior.CanGrow"/>,
		/// the height of the sub-section will be no less than the <see cref="Height"/> property value.
		/// When the <see cref="AutoHeight"/> property is <see cref="AutoSizeBehavior.CanShrink"/>,
		/// and the total height of the fields inside the sub-section is less than
		/// the value of its <see cref="Height"/> property, the height of the sub-section
		/// becomes equal to the total height of the fields. To allow the sub-section
		/// to grow and shrink depending on its content, set the <see cref="AutoHeight"/>
		/// property to <see cref="AutoSizeBehavior.GrowAndShrink"/>;
		/// </remarks>
		[DefaultValue(AutoSizeBehavior.CanGrow)]
		[C1Category("Layout")]
		[C1Description("SubSection.AutoHeight", "Determines how the height of the sub-section changes depending on its content.")]
		public AutoSizeBehavior AutoHeight {
			get {
				return this.autoHeight;
			}
			set {
				if (this.autoHeight == value) {
					return;
				}
				this.autoHeight = value;
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether the sub-section should be printed
		/// at the bottom of each page, immediately above the page footer (for master report only).
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Layout")]
		[C1Description("SubSection.PrintAtPageBottom", "Determines whether the sub-section prints at the bottom of each page immediately above the page footer (for master report only).")]
		public bool PrintAtPageBottom {
			get {
				return this.GetFlag(PrintAtPageBottomFlag);
			}
			set {
				if (PrintAtPageBottom == value) {
					return;
				}
				this.SetFlag(PrintAtPageBottomFlag, value);
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets a value indicating whether the sub-section is calculated.
		/// </summary>
		[Browsable(false)]
		public bool Calculated {
			get {
				return m_RenderHeight != null;
			}
		}

		/// <summary>
		/// Gets the height of the sub-section that is actually rendered.
		/// </summary>
		[Browsable(false)]
		public double RenderHeight {
			get {
				if (this.m_RenderHeight == null) {
					// This throws until ArrangeFieldsForRender has computed the height.
					throw new Exception(string.Format(Strings.SubSectionRenderHeightNotCalculated, Name));
				}
				return this.m_RenderHeight.Value;
			}
		}

		#endregion
	}
}
