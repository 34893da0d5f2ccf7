using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Numerics;
using C1.Interop;
using C1.Document;
using C1.Document.Util;
using TalleRen.Serialization;
using Rect = C1.Interop.Rect;
using Thickness = C1.Interop.Thickness;

using Stack = System.Collections.Generic.Stack<object>;
using TextReader = System.IO.TextReader;
using TextWriter = System.IO.TextWriter;
using S = TalleRen.Serialization.TalleRenSerializer;
using RenderTextFragment = C1.Document.RenderTextFragment;
using RenderFragment = C1.Document.RenderFragment;
using RenderAreaFragment = C1.Document.RenderAreaFragment;
using RenderQRCodeFragment = C1.Document.RenderQRCodeFragment;
using RenderImageFragment = C1.Document.RenderImageFragment;
using RenderBarCodeFragment = C1.Document.RenderBarCodeFragment;
using RenderObject = C1.Document.RenderObject;
using RenderText = C1.Document.RenderText;
using RenderShape = C1.Document.RenderShape;
using RenderPath = C1.Document.RenderPath;
using RenderOval = C1.Document.RenderOval;
using RenderRectangle = C1.Document.RenderRectangle;
using RenderImage = C1.Document.RenderImage;
using RenderChart = C1.Document.RenderChart;
using RenderQRCode = C1.Document.RenderQRCode;
using RenderBarCode = C1.Document.RenderBarCode;
using IC1Serializable = C1.Document.Serialization.IC1Serializable;
using IC1PropsTable = C1.Document.Serialization.IC1PropsTable;
using C1ReaderBase = C1.Document.Serialization.C1ReaderBase;
using C1WriterBase = C1.Document.Serialization.C1WriterBase;

namespace TalleRen
{
	/// <summary>
	/// Represents a field bound to an entire report (as opposed to a data query or
	/// expression, which are normally bound to single fields in the report).
	/// </summary>
	public class SubreportField : FieldBase, IReportBrickHost, IReportParameterValuesOwner
	{
		/// <summary>
		/// Subreport outline entries are merged into the master report's outline unless this is
		/// turned off.
		/// </summary>
		private const bool DefaultOutlinesVisible = true;
		private static readonly SubreportPropsTable s_propsTable = new SubreportPropsTable();

		#region ** fields
		private FlexReport m_subreport;
		private ScriptStringValue m_subreportFilter;
		private ReportParameterValues m_parameterValues;
		/// <summary>
		/// The rendered result is cached for a single render pass. AfterRender and ResetState clear
		/// it so the next pass renders the subreport again.
		/// </summary>
		private Rendering.FieldBrickBase m_renderedSubreport;
		private bool m_outlinesVisible = DefaultOutlinesVisible;
		#endregion

		#region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="SubreportField"/> class.
		/// </summary>
		public SubreportField()
		{
			m_subreportFilter = new ScriptStringValue() { Owner = this };
			m_parameterValues = new ReportParameterValues() { Owner = this };
		}
		#endregion

		#region ** property methods

		private bool ShouldSerializeSubreportFilter()
		{
			return m_subreportFilter.ShouldSerialize(null);
		}

		private void ResetSubreportFilter()
		{
			m_subreportFilter.Clear();
		}

		private bool ShouldSerializeParameterValues()
		{
			return m_parameterValues.Count > 0;
		}

		private void ResetParameterValues()
		{
			m_parameterValues.Clear();
		}
		#endregion

		#region ** overrides

		/// <summary>
		/// Gets the property table for this object.
		/// </summary>
		/// <returns></returns>
		protected override IC1PropsTable GetPropsTable()
		{
			return s_propsTable;
		}

		/// <summary>
		/// Makes sure that subreport is populated.
		/// </summary>
		private void PopulateSubreport()
		{
			// Measuring auto size and building the brick both call this method. The guard ensures
			// the subreport is rendered only once per pass.
			if (m_renderedSubreport != null)
				return;

			// The container brick has to exist before rendering starts. The subreport adds its
			// bricks to it through SubreportAddBrickChild.
			m_renderedSubreport = FieldContainerBrick.Create(this);

			if (m_subreport != null)
			{
				try
				{
					// While PageBuilder is set, the subreport sends its output and outline
					// calls back to this field. The finally block clears it even when rendering
					// fails.
					m_subreport.PageBuilder = this;
					m_subreport.InternalRenderSubreport(null, m_subreportFilter.Value, m_parameterValues);
				}
				catch(Exception ex)
				{
					// A failed render is replaced by an error text brick. The host report keeps
					// rendering and the failure shows in place of the subreport.
					m_renderedSubreport = ParentReport.BuildErrorMessageBrick(this, String.Format(Strings.SubreportCanNotRender + "\r\n\r\n", m_subreport.ReportName), ex);
				}
				finally
				{
					m_subreport.PageBuilder = null;
				}
			}
		}

		/// <summary>
		/// Returns the auto height behavior.
		/// </summary>
		/// <returns></returns>
		protected override AutoSizeBehavior GetDefAutoHeight()
		{
			return AutoSizeBehavior.GrowAndShrink;
		}

		/// <summary>
		/// Called before rendering the field (as a brick) to the destination
		/// document.  This opportunity may be needed by some fields in order
		/// to initialize.
		/// </summary>
		protected internal override void BeforeRender()
		{
			base.BeforeRender();
		}

		/// <summary>
		/// Called after rendering the field (as a brick) to the destination
		/// document.  This opportunity may be needed by some fields in order
		/// to reset side effects of rendering to the destination document.
		/// For example, <see cref="SubreportField"/> makes use of this to prevent
		/// the next field from using the summary values calculated during the
		/// render operation of the subreport.
		/// </summary>
		protected internal override void AfterRender()
		{
			base.AfterRender();
			// Clearing the cached brick and the evaluated filter and parameters keeps the next
			// occurrence of this field from reusing values computed in this render.
			m_renderedSubreport = null;
			m_subreportFilter.Deinit();
			m_parameterValues.DeinitAll();
		}

		/// <summary>
		/// Called to reset the state of the field to the state right before the
		/// start of the document. This is useful when users request to render
		/// only a selected range of pages in the middle of a document.
		/// </summary>
		protected internal override void ResetState()
		{
			base.ResetState();
			m_renderedSubreport = null;
			m_subreportFilter.ResetValue();
			m_parameterValues.ResetAllValues();
		}

		/// <summary>
		/// Returns ideal auto height
		/// </summary>
		protected override double GetContentAutoHeight(double width)
		{
			PopulateSubreport();
			// The text brick that reports a render error has no precomputed height. It is measured
			// at the given width, converted to pixels and back into document units.
			if (m_renderedSubreport is Rendering.TextBrick)
			{
				var fragment = (RenderTextFragment)m_renderedSubreport.RenderFragment;
				var ctx = ParentReport.MeasureContext;
				var layout = ctx.TextLayout;
				fragment.BuildTextLayout(ctx, layout, ctx.ToPixelsX(width, UnitTypeEnum.Document), null, null, false, UnitTypeEnum.Document);
				layout.MeasureAutoSize();
				return ctx.FromPixelsY(layout.Height, UnitTypeEnum.Document);
			}
			// A container brick's height has already grown by the height of each child added while
			// the subreport rendered.
			return m_renderedSubreport.Height;
		}

		/// <summary>
		/// Returns ideal auto width
		/// </summary>
		protected override double GetContentAutoWidth(double height)
		{
			var padding = base.GetBorderedMargin();
			// The width is fixed to the field's own width minus the bordered margin. For example,
			// a width of 1000 with left and right margins of 50 gives 900.
			return this.WidthValue - padding.Left - padding.Right;
		}

		/// <summary>
		/// Returns ideal auto size
		/// </summary>
		protected override void GetContentAutoSize(out double autoWidth, out double autoHeight)
		{
			var padding = base.GetBorderedMargin();
			autoWidth = this.WidthValue - padding.Left - padding.Right;
			autoHeight = GetContentAutoHeight(autoWidth);
		}

		/// <summary>
		/// Init Style
		/// </summary>
		protected void InitStyle()
		{
			var key = new FieldBase.StyleKey();
			BuildStyleKey(key);
			m_StyleCache.BuildStyle(key);
		}

		/// <summary>
		/// Builds a brick (i.e. a fragment -- element of rendered document).
		/// </summary>
		protected override TalleRen.Rendering.FieldBrickBase InternalBuildBrick(Rendering.SubSectionBrick subSectionBrick)
		{
			PopulateSubreport();

			// The brick that was rendered during auto sizing is attached here, so the subreport is
			// not rendered a second time.
			subSectionBrick.RenderObject.ChildObjects.Add(m_renderedSubreport.RenderObject);
			subSectionBrick.RenderFragment.ChildFragments.Add(m_renderedSubreport.RenderFragment);
			
			//adjust brick size to field size
			m_renderedSubreport.SplitHorzBehavior = this.SplitHorzBehavior;
			m_renderedSubreport.SplitVertBehavior = this.SplitVertBehavior;

			var tb = m_renderedSubreport as FieldContainerBrick;
			if(tb != null)
			{
				if (m_StyleCache.Style == null) 
				{
					InitStyle();
				}
				tb.RenderObject.Style.Parents = m_StyleCache.Style;
				// The content is resized to the final render width, which can differ from the
				// width used while measuring.
				tb.ResizeContent(m_RenderBounds.Width);
			}

			m_renderedSubreport.Bounds = m_RenderBounds;
			var rt = m_renderedSubreport.RenderFragment as RenderAreaFragment;
			if (rt != null)
				rt.ClipRectangle = m_RenderBounds;

		

			return m_renderedSubreport;
		}

		/// <summary>
		/// This recursively shrinks non-area fragments that stick out beyond width or height, and
		/// never makes a size negative. For example, with height 100, a fragment at Top 80 and
		/// height 40 becomes 20 tall. Area fragments keep their own size, but their children are
		/// still clipped.
		/// </summary>
		internal static void ClipFragments(IEnumerable<C1.Document.RenderFragment> rfs, double? width, double? height)
		{
			if (rfs == null || (!width.HasValue && !height.HasValue))
				return;

			foreach (C1.Document.RenderFragment rf in rfs)
			{
				if (!(rf is C1.Document.RenderAreaFragment))
				{
					if (height.HasValue)
					{
						if (rf.Bounds.Bottom > height.Value)
						{
							var h = height.Value - rf.Bounds.Top;
							rf.Bounds = new Rect(rf.Bounds.TopLeft, new Size(rf.Bounds.Width, h < 0 ? 0 : h));
						}
					}
					if (width.HasValue)
					{
						if (rf.Bounds.Right > width.Value)
						{
							var w = width.Value - rf.Bounds.Left;
							rf.Bounds = new Rect(rf.Bounds.TopLeft, new Size(w < 0 ? 0 : w, rf.Bounds.Height));
						}
					}
				}
				
				ClipFragments(rf.ChildFragments, width, height);
			}
		}

		/// <summary>
		/// Called when the FieldBrick is being reused by text, if there were changes that can be handled by editing other brick properties.
		/// </summary>
		protected override void InternalRefreshBrick(TalleRen.Rendering.FieldBrickBase brick)
		{
			// A refresh first resets the style and only then sets the properties, so the style can
			// be null here; it is built again before the brick is re-parented to it.
			if (brick is FieldContainerBrick && m_StyleCache.Style == null) 
			{
				// This also covers the case where the style was cleared before the brick is
				// reused.
				InitStyle();
				brick.RenderObject.Style.Parents = m_StyleCache.Style;
			}
		}

		/// <summary>
		/// Assigns the values of another <see cref="TalleRen.ReportObject"/> object into this object.
		/// </summary>
		/// <param name="source">The source <see cref="TalleRen.ReportObject"/> object. </param>
		/// <param name="assignName">Indicates whether to assign names. </param>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);
			var field = source as SubreportField;
			if (field == null)
				return;
			// The subreport itself is shared by reference, not copied. Filter and parameter values
			// are copied into this field's own instances.
			m_subreport = field.m_subreport;
			m_subreportFilter.AssignFrom(field.m_subreportFilter);
			m_parameterValues.AssignFrom(field.m_parameterValues);
			m_outlinesVisible = field.m_outlinesVisible;
		}
		#endregion ** overrides

		#region ** Public properties

		/// <summary>
		/// FlexReport property sets the report object to be rendered within this field.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Data")]
		[C1Description("SubreportField.Subreport", "Specifies another C1FlexReport object to be rendered within this field.")]
		public FlexReport Subreport
		{
			get
			{
				return m_subreport;
			}
			set
			{
				if (m_subreport == value)
					return;
				m_subreport = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// SubreportHasData property returns whether the sub report has data.
		/// </summary>
		[Browsable(false)]
		public bool SubreportHasData
		{
			get
			{
				if (m_subreport == null)
					return false;
				// This prepares the subreport's data source with the current filter and
				// parameters, and can therefore do real data work on every read.
				return m_subreport.IsSubreportEmpty(this.m_subreportFilter.Value, this.m_parameterValues);
			}
		}

		/// <summary>
		/// SubreportFilter property sets text or expression yielding the filter
		/// that will be applied to the main data source of the subreport.
		/// </summary>
		/// <remarks>
		/// <para>The filter expression must follow the syntax of an ADO.NET
		/// filtering expression.</para>
		/// 
		/// <para>For example, if the main source of the subreport contained
		/// a field called "SalesQty", then a possible filter expression could
		/// be something like:</para>
		/// 
		/// <code>
		/// SalesQty &gt;= 100
		/// </code>
		/// 
		/// <para>If the filter is set to a field expression, in addition to
		/// the names of main data fields of the subreport, the names of
		/// the parameters of the subreport must also be defined in the
		/// <b>ParameterValues</b> collection.</para>
		/// </remarks>
		[C1Category("Data")]
		[C1Description("SubreportField.SubreportFilter", "Text or expression yielding the filter that will be applied to the main data source of the subreport.")]
		public ScriptStringValue SubreportFilter
		{
			get
			{
				return m_subreportFilter;
			}
			set
			{
				if (m_subreportFilter.SetProp(value))
					OnPropertyChanged();
			}
		}

		/// <summary>
		/// ParameterValues property returns list of values to be assigned to
		/// subreport parameters.
		/// </summary>
		/// <remarks>
		/// The parameter values can be strings or expressions formed by
		/// the names of data fields in the subreport, parameters of the
		/// subreport itself, or built-in root-level objects called
		/// script variables, defined outside this library.
		/// </remarks>
		[C1Category("Data")]
		[C1Description("SubreportField.ParameterValues", "The list of named values that will be assigned to the parameters of the subreport.")]
		public ReportParameterValues ParameterValues
		{
			get
			{
				return m_parameterValues;
			}
		}

		/// <summary>
		/// Gets or sets whether the outline items should be added to the outline of the master report.
		/// </summary>
		[DefaultValue(DefaultOutlinesVisible)]
		[C1Category("Navigation")]
		[C1Description("SubreportField.OutlinesVisible", "Indicates whether outlines generated by this subreport should be included in the master report's outline tree.")]
		public bool OutlinesVisible
		{
			get
			{
				return m_outlinesVisible;
			}
			set
			{
				if (m_outlinesVisible == value)
					return;
				m_outlinesVisible = value;
				OnPropertyChanged();
			}
		}
		
		#endregion

		#region ISubreport

		FlexReport IReportBrickHost.ParentReport
		{
			get { return ParentReport; }
		}

		bool IReportBrickHost.IsRightToLeft
		{
			get { return ActualRightToLeft; }
		}

		void IReportBrickHost.SubreportAddBrickChild(Rendering.BrickBase child)
		{
			// This is only valid while the subreport is rendering, when the cached brick is the
			// container created in PopulateSubreport.
			var brick = (FieldContainerBrick)m_renderedSubreport;
			var tb = brick.Content;
			tb.Bricks.Add(child);
			child.Parent = tb;
			if (m_outlinesVisible)
				brick.MasterContext.ProcessBrick(child);
			// Children are stacked vertically. Each one is placed at the content's current height,
			// and then both the content and the outer brick grow by the child's height.
			child.Bounds = new Rect(0, tb.Height, 0, child.Height);
			tb.Height += child.Height;
			brick.Height += child.Height;
			tb.RenderObject.ChildObjects.Add(child.RenderObject);
			tb.RenderFragment.ChildFragments.Add(child.RenderFragment);
		}

		void IReportBrickHost.SubreportAddOutlineItem(Rendering.OutlineInfo oi)
		{
			// When outlines are hidden, begin and end calls are both ignored, so the master
			// outline stays balanced.
			if(m_outlinesVisible)
				((FieldContainerBrick)m_renderedSubreport).MasterContext.BeginOutline(oi, null);
		}

		void IReportBrickHost.SubreportEndOutlineItem()
		{
			if(m_outlinesVisible)
				((FieldContainerBrick)m_renderedSubreport).MasterContext.EndOutline();
		}
		#endregion

		#region IParameterValuesOwner

		FlexReport IReportParameterValuesOwner.Report
		{
			get { return this.ParentReport; }
		}

		#endregion

		#region ** serialization

		private class SubreportPropsTable : FieldBase.PropsTable<SubreportField>
		{
			#region ** props
			private const string Key_Subreport = "Subreport";
			private const string Key_SubreportFilter = "SubreportFilter";
			private const string Key_ParameterValues = "ParameterValues";
			private const string Key_OutlinesVisible = "OutlinesVisible";
			#endregion

			#region ** ctor
			public SubreportPropsTable()
			{
				RegisterProp(Key_Subreport,
					delegate(C1WriterBase w, SubreportField o)
					{
						// The subreport is always written, even when it is null. Filter and
						// parameters are written only when they are set.
						w.WriteSubreport(Key_Subreport, o.m_subreport);
					},
					delegate(C1ReaderBase r, SubreportField o)
					{
						o.m_subreport = r.ReadSubreport();
					});
				RegisterProp(Key_SubreportFilter,
					delegate(C1WriterBase w, SubreportField o)
					{
						if (o.m_subreportFilter.ShouldSerialize(null))
							w.WriteObject(Key_SubreportFilter, o.m_subreportFilter, false, false);
					},
					delegate(C1ReaderBase r, SubreportField o)
					{
						r.ReadObject(o.m_subreportFilter, null);
					});
				RegisterProp(Key_ParameterValues,
					delegate(C1WriterBase w, SubreportField o)
					{
						if (o.m_parameterValues.Count > 0)
							w.WriteCollection(Key_ParameterValues, o.m_parameterValues, false, false, false, true);
					},
					delegate(C1ReaderBase r, SubreportField o)
					{
						r.ReadCollection(o.m_parameterValues, null);
					});
				RegisterProp(Key_OutlinesVisible,
					delegate(C1WriterBase w, SubreportField o)
					{
						w.WriteBool(Key_OutlinesVisible, o.m_outlinesVisible, DefaultOutlinesVisible);
					},
					delegate(C1ReaderBase r, SubreportField o)
					{
						o.m_outlinesVisible = r.ReadBool();
					});
			}
			#endregion
		}
		#endregion
	}
}
