using C1.Document.Serialization;
using TalleRen.Serialization;

namespace TalleRen.FlexChart
{
	/// <summary>
	/// The look of a chart part: its font, which inherits from the chart field's font unless set.
	/// </summary>
	public class ChartStyle : ChartObject
	{
		private static readonly ChartStylePropsTable s_propsTable = new ChartStylePropsTable();

		private readonly FontHolder _font;

		/// <summary>
		/// Creates a style belonging to a chart part or chart field; its font inherits from parentFont
		/// (null: from nothing until a parent is set).
		/// </summary>
		public ChartStyle(object owner, FontHolder parentFont)
		{
			Owner = owner;
			_font = new FontHolder(null);
			_font.Parent = parentFont;
			_font.PropertyChanged += (s, e) => OnPropertyChanged();
		}

		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("FlexChartStyle.Font", "The font of the chart element.")]
		public FontHolder Font
		{
			get { return _font; }
			set { _font.AssignFrom(value); }
		}

		/// <summary>
		/// Gets the chart field the style belongs to, directly or through its chart part.
		/// </summary>
		public override FlexChartFieldBase Field
		{
			get
			{
				var chartField = Owner as FlexChartFieldBase;
				if (chartField != null)
					return chartField;
				var part = Owner as ChartObject;
				return part == null ? null : part.Field;
			}
		}

		internal bool ShouldSerialize()
		{
			return _font.ShouldSerialize();
		}

		internal void Reset()
		{
			_font.Reset();
		}

		/// <summary>
		/// Copies the style to the chart that is drawn.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void CopyTo(C1.Document.FlexChart.ChartStyle dst)
		{
			dst.Font = _font.Font;
		}

		public override object CreateSame()
		{
			return new ChartStyle(null, null);
		}

		public override void AssignFrom(object source)
		{
			var src = source as ChartStyle;
			if (src == null)
				return;
			_font.AssignFrom(src._font);
		}

		internal override IC1PropsTable GetPropsTable()
		{
			return s_propsTable;
		}

		private class ChartStylePropsTable : C1PropsTable<ChartStyle>
		{
			private const string FontKey = "Font";

			public ChartStylePropsTable()
			{
				RegisterProp(FontKey,
					(w, o) =>
					{
						if (o._font.ShouldSerialize())
							w.WriteFont(FontKey, o._font);
					},
					(r, o) => r.ReadFont(o._font));
			}
		}
	}
}
