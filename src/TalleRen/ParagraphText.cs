/*
 * ParagraphText models one text run inside a paragraph field, holding a script expression or
 * literal (Text), a format string, a font and a fore color. The displayed string is the evaluated
 * value formatted with Format and the report culture. Rendering builds a style once per cached key
 * and shares it as the parent of each RenderParagraphValue. When the expression depends on a
 * second pass, a SecondPassRenderer is queued on the master report, and it later re-evaluates and
 * rewrites that same render value. Two property tables exist: the full one and a text-only one
 * returned by GetPropsTable2.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using Win = System.Windows;
using Drw = System.Drawing;

using TalleRen.Rendering;
using C1.Document;
using C1.Document.Util;
using C1.Interop;
using C1.Document.Serialization;
using C1.Document.Text.Html;
using C1.Document.Text.Rtf;
using C1.Document.Text.Wdp;
using C1.Document.Text.Docx;
using C1.Document.Text.Xlsx;
using TalleRen.Serialization;
using TalleRen.ScriptEngine;

namespace TalleRen
{
	/// <summary>
	/// Specifies a string of text.
	/// </summary>
	public class ParagraphText
		: ParagraphItem
	{
		#region fields

		private const string DeprecatedColor = "Black";
		private static readonly Drw.Color DefaultPropValue_ForeColor = C1Colors.Black;
		/// <summary>
		/// _sPD adds fore color, font, text and format to the background properties; _dPD adds only
		/// text and format to the hyperlink properties.
		/// </summary>
		static readonly ParagraphPropsTable _sPD = new ParagraphPropsTable();
		static readonly TextOnlyPropsTable _dPD = new TextOnlyPropsTable();
		private Drw.Color _foreColor;
		private FontHolder _font;
		private ScriptObjectValue _text;
		private string _format;
		#endregion
		#region (de)serialization support
		internal class ParagraphPropsTable : ParagraphItem.BackgroundPropsTable<ParagraphText>
		{
			private const string Prop_ForeColor = "ForeColor";
			private const string Prop_Font = "Font";
			private const string Prop_Text = "Text";
			private const string Prop_Format = "Format";

			public ParagraphPropsTable()
			{
				RegisterProp(Prop_ForeColor,
							 delegate(C1WriterBase w, ParagraphText o)
							 {
								 w.WriteColor(Prop_ForeColor, o._foreColor, DefaultPropValue_ForeColor);
							 },
							 delegate(C1ReaderBase r, ParagraphText o)
							 {
								 o._foreColor = r.ReadColor();
							 });
				RegisterProp(Prop_Font,
							 delegate(C1WriterBase w, ParagraphText o)
							 {
								 // The font is written only when its holder reports it should be
								 // serialized; ParagraphField.SetFont uses the same test to pick
								 // which items receive its font change.
								 if (o.ShouldSerializeFont())
									 w.WriteFont(Prop_Font, o._font);
							 },
							 delegate(C1ReaderBase r, ParagraphText o)
							 {
								 r.ReadFont(o._font);
							 });
				RegisterProp(Prop_Text,
							 delegate(C1WriterBase w, ParagraphText o)
							 {
								 if (o._text.ShouldSerialize(null))
									 w.WriteObject(Prop_Text, o._text, false, false);
							 },
							 delegate(C1ReaderBase r, ParagraphText o)
							 {
								 r.ReadObject(o._text, null);
							 });
				RegisterProp(Prop_Format,
							 delegate(C1WriterBase w, ParagraphText o)
							 {
								 w.WriteIfNotNullOrEmpty(Prop_Format, o._format);
							 },
							 delegate(C1ReaderBase r, ParagraphText o)
							 {
								 o._format = r.ReadString();
							 });
			}
		}

		internal class TextOnlyPropsTable : ParagraphItem.HyperlinkPropsTable<ParagraphText>
		{
			private const string Prop_Text = "Text";
			private const string Prop_Format = "Format";

			public TextOnlyPropsTable()
			{
				RegisterProp(Prop_Text,
							 delegate(C1WriterBase w, ParagraphText o)
							 {
								 if (o._text.ShouldSerialize(null))
									 w.WriteObject(Prop_Text, o._text, false, false);
							 },
							 delegate(C1ReaderBase r, ParagraphText o)
							 {
								 r.ReadObject(o._text, null);
							 });
				RegisterProp(Prop_Format,
							 delegate(C1WriterBase w, ParagraphText o)
							 {
								 w.WriteIfNotNullOrEmpty(Prop_Format, o._format);
							 },
							 delegate(C1ReaderBase r, ParagraphText o)
							 {
								 o._format = r.ReadString();
							 });
			}
		}

		protected override IC1PropsTable GetPropsTable()
		{
			return _sPD;
		}

		internal override IC1PropsTable GetPropsTable2()
		{
			return _dPD;
		}
		#endregion

		#region ctor, dtor ...
		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		public ParagraphText()
		{
			_text = new ScriptObjectValue { Owner = this };
			_font = new FontHolder(null);
			// Any font change raises PropertyChanged on this item and drops its cached style, so
			// the next render rebuilds it with the new font.
			_font.PropertyChanged += font_PropChanged;
			_text = new ScriptObjectValue { Owner = this };
			_foreColor = DefaultPropValue_ForeColor;
		}

		private bool ShouldSerializeFont()
		{
			return _font.ShouldSerialize();
		}

		/// <summary>
		/// Reset the <see cref="Font"/> property to its default value.
		/// </summary>
		public void ResetFont()
		{
			_font.Reset();
		}
		#endregion

		#region private fields

		private void font_PropChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged();
			ResetStyle();
		}

		/// <summary>
		/// The value is read from the script value and formatted with Format and
		/// ParentReport.ActualCulture, so ParentReport must be set before this is called.
		/// </summary>
		private void GetText(out string text, out object value)
		{
			value = _text.Value;
			text = C1.Document.Utils.FormatValueTalleRen(Format, ParentReport.ActualCulture, value);
		}

		internal void SetForeColor(Drw.Color color)
		{
			_foreColor = color;
			ResetStyle();
		}

		/// <summary>
		/// Resets the base state, then resets the script value so a later render does not reuse the
		/// previous value.
		/// </summary>
		internal override void ResetState()
		{
			base.ResetState();
			_text.ResetValue();
		}

		internal override void AfterRender()
		{
			base.AfterRender();
			_text.Deinit();
		}
		#endregion
		#region internal

		internal override string GetText()
		{
			string text;
			object value;
			GetText(out text, out value);
			return text;
		}

		/// <summary>
		/// ParagraphField.SetAutoSize uses this format, built from the report and this item's Font,
		/// when measuring the content.
		/// </summary>
		internal override C1TextFormat? GetTextFormat()
		{
			return FieldBase.CreateTextFormat(ParentReport, Font, null);
		}

		/// <summary>
		/// The key adds the fore color and font to the base key. AssignFontData gets the current
		/// text and is skipped when there is no report; FontData stays null when the font has no
		/// font data.
		/// </summary>
		private void DoBuildStyle()
		{
			TextStyleKey key = new TextStyleKey();
			BuildStyleKey(key);
			key.ForeColor = ForeColor;
			ParentReport?.AssignFontData(Font, GetText());
			key.FontData = Font._fontData?.Data;
			key.FontObject = Font.Font;
			styleCache.BuildStyle(key);
		}

		/// <summary>
		/// Called by ParagraphField.InternalBuildBrick once per item, in Content order. The value
		/// and text are set now. If PrepareForSecondPass also succeeds, a deferred action keeps the
		/// fragment and this render value so it can overwrite them after the first pass.
		/// </summary>
		internal override RenderParagraphObject BuildRenderObject(RenderParagraphFragment prf)
		{
			RenderParagraphValue rph = new RenderParagraphValue();
			if (styleCache.Style == null)
				DoBuildStyle();

			rph.Style.Parents = styleCache.Style;

			GetText(out var rphText, out var rphValue);
			rph.SetValue(rphValue, rphText, Format);

			if (Text.HasTwoPassDependency && ParentReport.ScriptContext.PrepareForSecondPass(Text.CompiledExpression, new SecondPassContext(prf, ParentReport.CurrentSectionState), ParentReport.MasterReport.CurrentSectionState, out var formatString))
				ParentReport.MasterReport.AddDeferredAction(new SecondPassRenderer { ScriptExpression = Text.CompiledExpression, Fragment = prf, Value = rph, PageNumberFormat = formatString });
			return rph;
		}

		/// <summary>
		/// Called by ParagraphField.InternalRefreshBrick with the render object at the same index,
		/// so the cast relies on it having come from BuildRenderObject. Style.Parents is reassigned
		/// only when the style had to be rebuilt, and no second-pass action is queued here.
		/// </summary>
		internal override void InitializeRenderObject(RenderParagraphObject pio)
		{
			RenderParagraphValue rph = (RenderParagraphValue)pio;
			if (styleCache.Style == null)
			{
				DoBuildStyle();
				rph.Style.Parents = styleCache.Style;
			}

			GetText(out var rphText, out var rphValue);
			rph.SetValue(rphValue, rphText, Format);
		}
        #endregion

        #region public

        /// <summary>
        /// Gets or sets the  object contained in this ParagraphText.
        /// </summary>
        public override ParagraphField Owner
        {
            get { return base.Owner; }
            set
            {
                base.Owner = value;
                // Links this item's font to the owning field's font, or clears the link when the
                // owner is null; ParagraphItemCollection sets Owner on add, remove and clear.
                _font.Parent = value?.Font;
            }
        }

		/// <summary>
		/// Gets or sets the ForeColor of the item.
		/// </summary>
		[DefaultValue(typeof(Drw.Color), DeprecatedColor)]
		[C1Category("Appearance")]
		[C1Description("ParagraphText.ForeColor", "Specifies the text color.")]
		public Drw.Color ForeColor
		{
			get { return _foreColor; }
			set
			{
				// Setting an equal color returns early, so no style reset or notification happens.
				if (_foreColor == value)
					return;
				SetForeColor(value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets the font of the text.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ParagraphText.Font", "Specifies the text font.")]
		public FontHolder Font
		{
			get { return _font; }
			set
			{
				// If AssignFrom reports that nothing changed, the style is kept and no
				// notification is raised.
				if (!_font.AssignFrom(value))
					return;
				ResetStyle();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the the text shown by the item.
		/// </summary>
		/// <remarks>Text or expression yielding the text of the item.</remarks>
		[C1Category("Data")]
		[C1Description("ParagraphText.Text", "Text or expression yielding the text of the item.")]
		public ScriptObjectValue Text
		{
			get { return _text; }
			set
			{
				// The check compares references. Notifications follow only when SetProp reports a
				// change, and both the property and the data change events are raised.
				if (_text == value)
					return;
				if (_text.SetProp(value))
				{
					OnPropertyChanged();
					OnDataPropertyChanged();
				}
			}
		}

        /// <summary>
        /// Gets or sets the string used to format the <see cref="ParagraphText"/> value.
        /// </summary>
        [DefaultValue(null)]
        [C1Category("Appearance")]
        [C1Description("ParagraphText.Format", "String used to format the item value.")]
        public string Format
        {
            get { return _format; }
            set
            {
                if (_format == value)
                    return;
                // A format change alters the displayed text, so both property and data change
                // notifications are raised after the style is reset.
                _format = value;
				ResetStyle();
                OnPropertyChanged();
                OnDataPropertyChanged();
            }
        }

		/// <summary>Assigns one ReportObject to another.</summary>
        /// <param name="source">ReportObject to use as source data.</param>
		/// <param name="assignName"><c>true</c> if the <see cref="ReportObject.Name"/> property should be assigned.</param>
		/// <example>
		/// The code below takes an existing ParagraphText and assigns its properties to a new ParagraphText:
		/// <code>
		/// ParagraphText t1 = new ParagraphText();
		/// t1.Text = "original text";
		/// ParagraphText t2 = new ParagraphText();
		/// t2.AssignFrom(t1);
		/// </code>
		/// </example>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);
			ParagraphText p = source as ParagraphText;
			if (p != null)
			{
				// Fields are copied directly rather than through the setters, so no notifications
				// are raised here and the style is not reset by this method; Owner is not copied.
				_foreColor = p._foreColor;
				_font.AssignFrom(p._font);
				_text.AssignFrom(p._text);
				_format = p._format;
			}
		}
		#endregion

		#region nested types
		/// <summary>
		/// Equality and hash cover the base key, the fore color and FontObject, but not FontData.
		/// Both Equals and GetHashCode dereference FontObject, so a key needs a non-null font
		/// object.
		/// </summary>
		private class TextStyleKey : ParagraphItem.BrushStyleKey
		{
			public Drw.Color ForeColor;
			public byte[] FontData;
			public C1.Util.Font FontObject;

			public override void BuildStyle(C1.Document.Style style)
			{
				base.BuildStyle(style);
				style.ForeColor = ForeColor;
				StyleKeyBase.ApplyFont(FontObject, style, FontData);
			}

			public override bool Equals(object obj)
			{
				TextStyleKey other = obj as TextStyleKey;
				if (other == null)
					return false;
				// The cast makes this call the virtual Equals(object) of the font rather than any
				// overload or operator.
				return base.Equals(obj) && C1Colors.AreColorsEqual(ForeColor, other.ForeColor) && ((object)FontObject).Equals(other.FontObject);
			}

			public override int GetHashCode()
			{
				return base.GetHashCode() ^ ForeColor.ToArgb() ^ FontObject.GetHashCode();
			}
		}

		private class SecondPassRenderer : DeferredAction
		{
			public Expression ScriptExpression;
			public RenderParagraphFragment Fragment;
			public RenderParagraphValue Value;
			public string PageNumberFormat;

			/// <summary>
			/// Runs after the first pass. If evaluation fails, the render value keeps the
			/// first-pass text. Otherwise the text is reformatted with the format stored on the
			/// render value, and page-numbering info is attached only when a format string was
			/// returned.
			/// </summary>
			public override void Execute(FlexReport report)
			{
				object value;
				if (!report.ScriptContext.Evaluate(ScriptExpression, null, out value))
					return;
				string text = C1.Document.Utils.FormatValueTalleRen(Value.Format, report.ActualCulture, value);
				Value.SetValue(value, text, Value.Format);
				if (!string.IsNullOrEmpty(PageNumberFormat))
					Value.SpecialInfo = new PageNumberingInfo { FormatString = PageNumberFormat };
			}
		}
		#endregion
	}
}
