using System;
using System.Drawing;
using System.ComponentModel;
using System.Numerics;
using C1.Interop;
using C1.Document;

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
using DashStyle = C1.Document.DashStyle;
using IC1Serializable = C1.Document.Serialization.IC1Serializable;
using IC1PropsTable = C1.Document.Serialization.IC1PropsTable;
using C1ReaderBase = C1.Document.Serialization.C1ReaderBase;
using C1WriterBase = C1.Document.Serialization.C1WriterBase;

namespace TalleRen
{
	/// <summary>
	/// Represents a field bound to a simple geometric shape, such as a circle or rectangle.
	/// </summary>
	public class ShapeField : FieldBase
	{
		#region constants
		/// <summary>
		/// Defaults for the outline drawn around the shape. ShouldSerializeLine, ResetLine and the
		/// serializer's LinePropsTable compare against these same values, so changing one changes
		/// what gets written out.
		/// </summary>
		private const DashStyle DefaultDashStyle = DashStyle.Solid;
		private static readonly ShapeField.ShapePropsTable e_PropsTable = new ShapeField.ShapePropsTable();
		private static readonly Color DefaultShapeBackground = C1Colors.Transparent;
		/// <summary>
		/// One twip, converted into document units, so a newly created shape always has a visible
		/// hairline border.
		/// </summary>
		private static readonly double DefaultLineWidth = Unit.Convert(1, UnitTypeEnum.Twip, UnitTypeEnum.Document);
		private static readonly Color DefaultLineColor = C1Colors.Black;
		#endregion

		#region ** fields
		private ShapeBase m_shape;
		private Line m_line;
		private C1Brush m_shapeBackground;
		#endregion

		#region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="ShapeField"/> class.
		/// </summary>
		public ShapeField()
		{
			// The line and fill start out non-null and the setters reject null. Much of the code
			// below dereferences them without checking.
			m_line = new C1.Document.Line(DefaultLineWidth, DefaultLineColor, DefaultDashStyle);
			m_line.PropertyChanged += Line_PropertyChanged;
			m_shapeBackground = new C1SolidBrush(DefaultShapeBackground);
			m_shapeBackground.PropertyChanged += ShapeBackground_PropertyChanged;
		}
		#endregion

		#region ** events
		private void Line_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Line and fill feed the cached style through ShapeStyleKey. Without this reset, the
			// next brick would reuse a style built from the old values.
			ResetStyle();
			OnPropertyChanged();
		}

		/// <summary>
		/// The geometry is not part of the style key, so a change here only raises the notification
		/// and does not reset the style.
		/// </summary>
		private void Shape_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged();
		}
		#endregion

		#region ** property methods
		private void ShapeBackground_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ResetStyle();
			OnPropertyChanged();
		}

		private bool ShouldSerializeShapeBackground()
		{
			if (m_shapeBackground == null)
				return false;
			var brush = m_shapeBackground as C1SolidBrush;
			// A non-solid brush is always written out. A solid brush is written only when its
			// color differs from the transparent default.
			return brush == null || !C1Colors.AreColorsEqual(brush.Color, DefaultShapeBackground);
		}

		private void ResetShapeBackground()
		{
			ShapeBackground = new C1SolidBrush(DefaultShapeBackground);
		}

		private bool ShouldSerializeLine()
		{
			return m_line.Style != DefaultDashStyle
				|| m_line.Width != DefaultLineWidth
				|| !C1Colors.AreColorsEqual(m_line.Color, DefaultLineColor);
		}

		private void ResetLine()
		{
			m_line.Style = DefaultDashStyle;
			m_line.Color = DefaultLineColor;
			m_line.Width = DefaultLineWidth;
		}

		private bool ShouldSerializeShape()
		{
			return m_shape != null;
		}

		private void ResetShape()
		{
			Shape = null;
		}
		#endregion

		#region ** overrides
		/// <summary>
		/// Gets the property table for the object.
		/// </summary>
		/// <returns></returns>
		protected override IC1PropsTable GetPropsTable()
		{
			return e_PropsTable;
		}

		/// <summary>
		/// Returns the auto height behavior.
		/// </summary>
		/// <returns></returns>
		protected override AutoSizeBehavior GetDefAutoHeight()
		{
			return AutoSizeBehavior.None;
		}

		/// <summary>
		/// Returns the default auto width behavior.
		/// </summary>
		/// <returns></returns>
		protected override AutoSizeBehavior GetDefAutoWidth()
		{
			return AutoSizeBehavior.None;
		}

		private void InitStyle()
		{
			var key = new ShapeStyleKey();
			BuildStyleKey(key);
			// These two extra values make the key differ from the base style key. Fields that
			// share line and fill can then share one cached style.
			key.shapeLine = this.Line;
			key.shapeFill = this.ShapeBackground;
			m_StyleCache.BuildStyle(key);
		}

		/// <summary>
		/// Builds a brick (i.e. a fragment -- element of rendered document).
		/// </summary>
		protected override TalleRen.Rendering.FieldBrickBase InternalBuildBrick(Rendering.SubSectionBrick subSectionBrick)
		{
			var b = new ShapeBrick(this);

			// The brick's shape starts empty. The actual geometry is copied in during
			// InternalRefreshBrick, and only when Shape is not null.
			b.Shape = new RenderShape();
			b.ShapeFragment = new C1.Document.RenderShapeFragment(b.Shape);

			subSectionBrick.RenderObject.ChildObjects.Add(b.Shape);
			subSectionBrick.RenderFragment.ChildFragments.Add(b.ShapeFragment);

			b.SplitHorzBehavior = this.SplitHorzBehavior;
			// Shapes are never split across pages vertically, whatever the field's own vertical
			// split setting is.
			b.SplitVertBehavior = SplitBehavior.Never;

			// The style is built lazily, because ResetStyle clears it whenever the line or fill
			// changes.
			if (m_StyleCache.Style == null)
				InitStyle();
			b.Shape.Style.Parents = m_StyleCache.Style;

			b.Bounds = m_RenderBounds;

			return b;
		}

		/// <summary>
		/// Called when the FieldBrick is being reused by text, if there were changes that can be handled by editing other brick properties.
		/// </summary>
		protected override void InternalRefreshBrick(TalleRen.Rendering.FieldBrickBase brick)
		{
			// The style can be null here if it was reset after the brick was built. In that case
			// the brick's parent style is rebuilt and reattached.
			if (m_StyleCache.Style == null) 
			{
				InitStyle();
				brick.RenderObject.Style.Parents = m_StyleCache.Style;	
			}
			if (this.Shape != null)
			{
				((ShapeBrick)brick).Shape.Shape = this.Shape.Clone();
			}

		}

		/// <summary>
		/// Returns ideal auto height
		/// </summary>
		protected override double GetContentAutoHeight(double width)
		{
			// A shape has no content size of its own. Auto-sizing simply keeps the current client
			// area.
			return this.GetClientHeight();
		}

		/// <summary>
		/// Returns ideal auto width
		/// </summary>
		protected override double GetContentAutoWidth(double height)
		{
			return this.GetClientWidth();
		}

		/// <summary>
		/// Returns ideal auto size
		/// </summary>
		protected override void GetContentAutoSize(out double autoWidth, out double autoHeight)
		{
			autoWidth = this.GetClientWidth();
			autoHeight = this.GetClientHeight();
		}
		#endregion

		#region ** Public properties

		/// <summary>
		/// The value of the ShapeField.Shape property broken out into a simple enum value.
		/// </summary>
		[DefaultValue(ShapeType.Rectangle)]
		[Browsable(false)]
		public ShapeType ShapeType
		{
			get
			{
				// When no shape is set, the shape reports itself as Rectangle. Setting ShapeType
				// to Rectangle in that state does nothing and leaves Shape null.
				return m_shape != null ? m_shape.ShapeType : ShapeType.Rectangle;
			}
			set
			{
				if (this.ShapeType == value)
					return;
				this.Shape = ShapeBase.CreateShape(value);
			}
		}

		/// <summary>
		/// Determines the geometric characteristics of the shape.
		/// </summary>
		/// <remarks>
		/// <para>To draw common shapes, it is most convenient to use one of
		/// the shape classes in the <see cref="C1.Document"/> namespace.</para>
		/// <para>On the other hand, to draw a <strong>custom shape</strong>,
		/// which is a path made up of lines and Bezier curves, create a
		/// <strong>PathShape</strong> object, then call the <strong>BeginPath</strong>
		/// method on it and use methods such as <strong>LineTo</strong>,
		/// <strong>ArcTo</strong> and other path methods to specify the shape
		/// of the path.</para>
		/// <para>Refer to the <see cref="PathShape"/> topic for more information.</para>
		/// </remarks>
		[C1Category("Appearance")]
		[C1Description("ShapeField.Shape", "The geometric properties of the shape drawn by this field.")]
		[RefreshProperties(RefreshProperties.All)]
		public ShapeBase Shape
		{
			get
			{
				return m_shape;
			}
			set
			{
				if (m_shape == value)
					return;
				// Unhooking before the swap keeps the old shape from still raising change
				// notifications on this field.
				if (m_shape != null)
					m_shape.PropertyChanged -= Shape_PropertyChanged;
				m_shape = value;
				if (m_shape != null)
					m_shape.PropertyChanged += Shape_PropertyChanged;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Determines the style of lines used to draw the shape.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ShapeField.Line", "Determines the style of lines used to draw the shape.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public Line Line
		{
			get
			{
				return m_line;
			}
			set
			{
				// Null is rejected so the field always owns a line to hook events on and to
				// serialize.
				if (value == null)
					throw new ArgumentException();
				if (m_line == value)
					return;
				m_line.PropertyChanged -= Line_PropertyChanged;
				m_line = value;
				m_line.PropertyChanged += Line_PropertyChanged;
				ResetStyle();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Provides convenient access to the color of the <see cref="ShapeBackground"/> property.
		/// </summary>
		public Color ShapeBackColor
		{
			get
			{
				var sb = ShapeBackground as C1SolidBrush;
				return sb != null ? sb.Color : DefaultShapeBackground;
			}
			set
			{
				// Editing the existing solid brush in place makes ShapeBackground_PropertyChanged
				// reset the style. A non-solid brush is replaced instead.
				var sb = ShapeBackground as C1SolidBrush;
				if (sb == null)
					ShapeBackground = new C1SolidBrush(value);
				else
					sb.Color = value;
			}
		}

		/// <summary>
		/// Determines the brush used to paint the interior of the shape.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ShapeField.ShapeBackground", "The brush used to fill the internal areas of the shape.")]
		public C1Brush ShapeBackground
		{
			get
			{
				return m_shapeBackground;
			}
			set
			{
				if (value == null)
					throw new ArgumentException();
				if (m_shapeBackground == value)
					return;
				m_shapeBackground.PropertyChanged -= ShapeBackground_PropertyChanged;
				m_shapeBackground = value;
				m_shapeBackground.PropertyChanged += ShapeBackground_PropertyChanged;
				ResetStyle();
				OnPropertyChanged();
			}
		}
		#endregion

		/// <summary>
		/// Assigns the values of another <see cref="TalleRen.ReportObject"/> object into this object.
		/// </summary>
		/// <param name="source">The source <see cref="TalleRen.ReportObject"/> object. </param>
		/// <param name="assignName">Indicates whether to assign names. </param>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);
			var field = source as ShapeField;
			if (field == null)
				return;
			// Assign rewires the change handler to the copied shape. The line is copied into the
			// existing instance, so its subscription stays in place.
			ShapeBase.Assign<ShapeBase>(ref this.m_shape, field.m_shape, this.Shape_PropertyChanged);
			this.m_line.AssignFrom(field.m_line);
			// The brush is cloned so the two fields do not share one brush instance along with its
			// events.
			this.ShapeBackground = (C1Brush)field.m_shapeBackground.Clone();
		}

		#region ** serialization

		private class ShapePropsTable : FieldBase.PropsTable<ShapeField>
		{
			#region ** props
			private const string Key_Shape = "Shape";
			private const string Key_Line = "Line";
			private const string Key_ShapeBackground = "ShapeBackground";
			#endregion

			#region ** ctor
			public ShapePropsTable()
			{
				RegisterProp(Key_Shape,
					delegate(C1WriterBase w, ShapeField o)
					{
						if (o.ShouldSerializeShape())
							w.WriteObject(Key_Shape, o.m_shape, false, true);
					},
					delegate(C1ReaderBase r, ShapeField o)
					{
						// Reading writes the field directly, bypassing the Shape setter. The
						// PropertyChanged handler is therefore moved to the loaded shape here.
						if (o.m_shape != null)
							o.m_shape.PropertyChanged -= o.Shape_PropertyChanged;
						o.m_shape = r.ReadObject(null, null) as ShapeBase;
						if (o.m_shape != null)
							o.m_shape.PropertyChanged += o.Shape_PropertyChanged;
					});
				RegisterProp(Key_Line,
					delegate(C1WriterBase w, ShapeField o)
					{
						if (o.ShouldSerializeLine())
						{
							// make sure the parented property defaults are properly serialized
							var lw = new ShapeLineSerializer { Line = o.m_line };
							w.WriteObject(Key_Line, lw, false, false);
						}
					},
					delegate(C1ReaderBase r, ShapeField o)
					{
						// The line is read into the existing instance. Values missing from the
						// definition fall back to ShapeLineSerializer's defaults, not to the
						// generic line defaults.
						var lw = new ShapeLineSerializer { Line = o.m_line };
						r.ReadObject(lw, null);
					});
				RegisterProp(Key_ShapeBackground,
					delegate(C1WriterBase w, ShapeField o)
					{
						w.WriteBrush(Key_ShapeBackground, o.m_shapeBackground, VisualReportObject.TransparentColor);
					},
					delegate(C1ReaderBase r, ShapeField o)
					{
						// ReadBrush takes the handler so a brush it creates can be subscribed in
						// place of the current one.
						r.ReadBrush(ref o.m_shapeBackground, o.ShapeBackground_PropertyChanged);
					});
			}
			#endregion
		}

		private class ShapeLineSerializer : TalleRen.Serialization.TalleRenSerializer.LineSerializer
		{
			private static readonly LinePropsTable s_propsTable = new LinePropsTable();

			internal override C1.Document.Line.PropsTable GetLinePropsTable()
			{
				return s_propsTable;
			}

			public class LinePropsTable : C1.Document.Line.PropsTable
			{
				public override DashStyle GetDefStyle()
				{
					return DashStyle.Solid;
				}

				public override double GetDefWidth()
				{
					return DefaultLineWidth;
				}

				public override Color GetDefColor()
				{
					return DefaultLineColor;
				}
			}
		}
		#endregion

		#region ** stylekey

		private class ShapeStyleKey : FieldBase.StyleKey
		{
			public Line shapeLine;
			public C1Brush shapeFill;

			public override void BuildStyle(Style style)
			{
				base.BuildStyle(style);

				// The key keeps its own clones, so a key stored in the cache cannot change when
				// the field's line or brush is edited later.
				this.shapeLine = (Line)this.shapeLine.Clone();
				this.shapeFill = (C1Brush)this.shapeFill.Clone();

				style.ShapeLine = this.shapeLine;
				// A solid brush is stored as a plain fill color. Any other brush is stored as a
				// brush.
				if (this.shapeFill is C1SolidBrush)
				{
					style.ShapeFillColor = ((C1SolidBrush)this.shapeFill).Color;
				}
				else
					style.ShapeFillBrush = this.shapeFill;
			}

			public override bool Equals(object obj)
			{
				var key = obj as ShapeStyleKey;
				if (key == null)
					return false;

				return base.Equals(obj) &&
					this.shapeLine.Compare(key.shapeLine) &&
					C1.Document.VisualPrimitive.Compare(this.shapeFill, key.shapeFill);
			}

			public override int GetHashCode()
			{
				// The hash uses the same members as Equals, which keeps equal keys landing in the
				// same cache slot.
				return base.GetHashCode() ^
					this.shapeLine.GetHashCodeInt() ^
					this.shapeFill.GetHashCodeInt();
			}
		}

		#endregion
	} // ShapeField
}
