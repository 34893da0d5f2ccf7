using C1.Document;
using System;
using System.ComponentModel;
using C1.Document.Serialization;
using C1.Document.Util;
using TalleRen.Rendering;
using GrapeCity.Documents.Drawing;
using TalleRen.ScriptEngine;

namespace TalleRen
{
    /// <summary>
    /// Represents a <see cref="ReportObject"/> displaying a text.
    /// </summary>
    public class TextField : TextFieldBase
    {
        ScriptObjectValue _text;
        string _format;
        C1.Document.AlignHorzEnum _lastHorAlign;
        C1.Document.AlignVertEnum _lastVertAlign;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextField"/> class.
        /// </summary>
        public TextField()
        {
            _text = new ScriptObjectValue() { Owner = this };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextField"/> class
        /// with the specified text.
        /// </summary>
        /// <param name="text">
        /// The text or expression to use as the value of the <see cref="Text"/> property.
        /// </param>
        public TextField(string text) : this()
        {
            _text.Value = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextField"/> class
        /// with the specified name and text.
        /// </summary>
        /// <param name="name">The name of the field.</param>
        /// <param name="text">
        /// The text or expression to use as the value of the <see cref="Text"/> property.
        /// </param>
        public TextField(string name, string text) : this()
        {
            Name = name;
            _text.Value = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextField"/> class
        /// with the specified name, text and location.
        /// </summary>
        /// <param name="name">The name of the field.</param>
        /// <param name="text">
        /// The text or expression to use as the value of the <see cref="Text"/> property.
        /// </param>
        /// <param name="left">The distance from the left edge of section to the left edge of the field.</param>
        /// <param name="top">The distance from the top edge of section to the top edge of the field.</param>
        /// <param name="width">Width of the field.</param>
        /// <param name="height">Height of the field.</param>
        public TextField(string name, string text, double left, double top, double width, double height)
            : this(name, text)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Gets the C1PropsTable used to serialize/deserialize this ReportObject.
        /// </summary>
        /// <returns>The table that contains the properties to serialize.</returns>
        protected override IC1PropsTable GetPropsTable()
        {
            return _table;
        }

        #region rendering

        /// <summary>
        /// Called after the field has been rendered.
        /// </summary>
        protected internal override void AfterRender()
        {
            base.AfterRender();
            // Release per-render expression state once the field has been drawn.
            _text.Deinit();
        }

        /// <summary>
        /// Resets the rendering state of the field.
        /// </summary>
        protected internal override void ResetState()
        {
            base.ResetState();
            _text.ResetValue();
        }

        /// <summary>
        /// Evaluates the text expression before rendering.
        /// </summary>
        protected internal override void PrecalculateValues()
        {
            // Only expressions are evaluated; a literal value is left as set.
            if (_text.IsExpression)
                _text.EvaluateValue();
        }

        /// <summary>
        /// Creates a new instance of the same type.
        /// </summary>
        /// <returns>The new <see cref="TextField"/>.</returns>
        protected internal override ReportObject CreateSame()
        {
            return new TextField();
        }

        internal void GetFormattedValue(out string strVal, out object resultVal)
        {
            resultVal = _text.Value;
            strVal = C1.Document.Utils.FormatValueTalleRen(Format, ParentReport.ActualCulture, resultVal);
        }

        void SetAlignment(TextBrick brick, object resultVal, bool updateParent)
        {
            C1.Document.AlignHorzEnum horz;
            C1.Document.AlignVertEnum vert;
            Utils.FieldAlignEnumToDocAlign(Align, resultVal, out horz, out vert);
            // Alignment depends on the value as well as on Align, so it can change from one render
            // to the next. The cached style is dropped only when the resolved alignment actually
            // differs.
            if (horz != _lastHorAlign || vert != _lastVertAlign)
            {
                _lastHorAlign = horz;
                _lastVertAlign = vert;

                // reset this field's cached style if align has changed
                m_StyleCache.ResetStyle();
            }
            // rebuild parent style, if required
            if (m_StyleCache.Style == null)
            {
                var sk = new TextStyleKey();
                BuildStyleKey(sk);
                sk.TextAlignHorz = horz;
                sk.TextAlignVert = vert;
                sk.StyleColor = ForeColor;
                // Make the font resource available for the text being shown before its data is
                // taken into the style key.
                ParentReport?.AssignFontData(Font, GetText());
                sk.FontData = Font._fontData?.Data;
                sk.StyleFont = Font.Font;
                try
                {
                    // Reading Name is a probe for an unusable font. If it throws, fall back to the
                    // parent's font, or else to Arial at the same size.
                    string itFailedOtherwise = sk.StyleFont.Name;
                }
                catch
                {
                    if (Font.Parent != null)
                        sk.StyleFont = Font.Parent.Font;
                    else
                        sk.StyleFont = new C1.Util.Font("Arial", Font.Size);
                }
                m_StyleCache.BuildStyle(sk);
                // A new style is always attached to the brick. A cached one is attached only when
                // updateParent is set, which is true for a new brick and false on refresh, where
                // the brick already has it.
                brick.RenderObject.Style.Parents = m_StyleCache.Style;
            }
            else
            {
                if (updateParent)
                    brick.RenderObject.Style.Parents = m_StyleCache.Style;
            }
        }

        /// <summary>
        /// Builds the brick of the appropriate type for this field and stores it within the passed SubSectionBrick.
        /// </summary>
        /// <param name="subSectionBrick">The brick which will contain this field.</param>
        /// <returns>The newly created FieldBrick.</returns>
        protected override FieldBrickBase InternalBuildBrick(SubSectionBrick subSectionBrick)
        {
            TextBrick brick = new TextBrick(this);
            brick.RenderObject = new RenderValue();
            brick.RenderFragment = new RenderValueFragment((RenderValue)brick.RenderObject);
            subSectionBrick.RenderObject.ChildObjects.Add(brick.RenderObject);
            subSectionBrick.RenderFragment.ChildFragments.Add(brick.RenderFragment);
            brick.SplitHorzBehavior = this.SplitHorzBehavior;
            brick.SplitVertBehavior = this.SplitVertBehavior;
            brick.SetHSplitAsImage(Align, WidthAutoSized, WritingMode);
            brick.SetVSplitAsImage(Align, HeightAutoSized, WritingMode);

            // Value and formatted text are taken together, so the brick shows exactly the value
            // that alignment is computed from.
            GetFormattedValue(out string strVal, out object resultVal);

            ((RenderValue)brick.RenderObject).SetValue(resultVal, strVal, Format);

            SetAlignment(brick, resultVal, true);

            // The second pass is registered only when the expression depends on page-level data
            // and the script context accepts it. The deferred action later rewrites the fragment's
            // value in place.
            brick.Bounds = m_RenderBounds;
            // if the text has an expression, then evaluate it in second run
            if (_text.HasTwoPassDependency && ParentReport.ScriptContext.PrepareForSecondPass(_text.CompiledExpression,
                                     new SecondPassContext(brick.RenderFragment, ParentReport.CurrentSectionState),
                                     ParentReport.MasterReport.CurrentSectionState,
                                     out string customPageFormat))
            {
                ParentReport.MasterReport.AddDeferredAction(new DeferredPageNumber()
                {
                    ScriptExpression = _text.CompiledExpression,
                    TargetFragment = (RenderValueFragment)brick.RenderFragment,
                    FormatString = customPageFormat
                });
            }

            return brick;
        }

        /// <summary>
        /// Updates the existing brick.
        /// </summary>
        /// <param name="brick">The brick which will be updated.</param>
        protected override void InternalRefreshBrick(FieldBrickBase brick)
        {
            GetFormattedValue(out string strVal, out object resultVal);

            ((RenderValue)brick.RenderObject).SetValue(resultVal, strVal, Format);

            SetAlignment((TextBrick)brick, resultVal, false);
        }

        void CalcAutoSize(
            double? maxWidth,
            double? maxHeight,
            out double width,
            out double height)
        {
            IC1TextMeasurementContext tmc = ParentReport.MeasureContext;

            GetFormattedValue(out string strVal, out object resultVal);

            // Empty text measures as zero, except in a direction where a bound was given, which is
            // returned unchanged.
            if (string.IsNullOrEmpty(strVal))
            {
                width = maxWidth ?? 0;
                height = maxHeight ?? 0;
                return;
            }

            C1TextLayout textLayout = tmc.TextLayout;
            textLayout.Clear();

            // The layout works in pixels while the bounds are in twips, so convert both ways. A
            // null bound leaves that direction unconstrained.
            textLayout.MaxWidth = maxWidth == null ? default(double?) : tmc.ToPixelsX(maxWidth.Value, UnitTypeEnum.Twips);
            textLayout.MaxHeight = maxHeight == null ? default(double?) : tmc.ToPixelsY(maxHeight.Value, UnitTypeEnum.Twips);
            textLayout.GdiCompatible = false; // GdiCompatible=true doesn't measure properly
            textLayout.WordWrap = WordWrap;
            textLayout.RightToLeft = ActualRightToLeft;
            textLayout.NewParagraph = true;
            textLayout.JustifyLastLine = false;
            textLayout.LinesAlign = C1.Document.AlignVertEnum.Top;
            // LineSpacing is a percentage, so 100 gives a factor of 1.0.
            textLayout.LineSpacing = LineSpacing / 100.0;
            // Measurement always uses left, top alignment with no indent; only the extent matters
            // here, not where the text sits.
            textLayout.TextAlign = C1.Document.AlignHorzEnum.Left;
            textLayout.TextAngle = TextAngle;
            textLayout.TextIndent = 0;
            textLayout.WritingMode = WritingMode;
            textLayout.AddText(strVal, GetTextFormat(Font));

            textLayout.MeasureAutoSize();

            // In a direction that was given a bound, that bound is returned as is; only the free
            // direction comes from measurement.
            width = maxWidth ?? tmc.FromPixelsX(textLayout.Width, UnitTypeEnum.Twips);
            height = maxHeight ?? tmc.FromPixelsY(textLayout.Height, UnitTypeEnum.Twips);
        }

        /// <summary>
        /// Returns the auto height of the content based on the specified width.
        /// Content bounds are not affected by the Top, Left, Height and Width properties.
        /// </summary>
        /// <param name="width">The width of the content for which the height
        /// should be calculated.</param>
        /// <returns>The auto height of the content based on the specified width.</returns>
        protected override double GetContentAutoHeight(double width)
        {
            CalcAutoSize(width, null, out double autoWidth, out double autoHeight);
            return autoHeight;
        }

        /// <summary>
        /// Returns the auto width of the content based on the specified height.
        /// Content bounds are not affected by the Top, Left, Height and Width properties.
        /// </summary>
        /// <param name="height">The height of the content for which the width
        /// should be calculated.</param>
        /// <returns>The auto width of the content based on the specified height.</returns>
        protected override double GetContentAutoWidth(double height)
        {
            CalcAutoSize(null, height, out double autoWidth, out double autoHeight);
            return autoWidth;
        }

        /// <summary>
        /// Returns the auto size of the content.
        /// Content bounds are not affected by the Top, Left, Height and Width properties.
        /// </summary>
        /// <param name="autoWidth">The width of the content.</param>
        /// <param name="autoHeight">The height of the content.</param>
        protected override void GetContentAutoSize(out double autoWidth, out double autoHeight)
        {
            CalcAutoSize(null, null, out autoWidth, out autoHeight);
        }

        #endregion

        #region public

        /// <summary>
        /// Gets or sets a text or expression yelding the text displayed by the field.
        /// </summary>
        [C1Category("Data")]
        [C1Description("TextField.Text", "Text or expression yielding the text displayed by the field.")]
        public ScriptObjectValue Text
        {
            get { return _text; }
            set
            {
                // Assigning the same instance does nothing; otherwise values are copied into the
                // owned _text, and a change is raised only when SetProp reports one.
                if (_text == value) return;
                if (_text.SetProp(value)) OnPropertyChanged();
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Value
        {
            get { return _text.Value; }
            set { _text.Value = value; }
        }

        /// <summary>
        /// Gets or sets a formatting string defining how to display the field value.
        /// </summary>
        /// <remarks>
        /// The format string is used only if the text is a direct field reference
        /// (such as Fields!Total.Value).
        /// Otherwise, the text is concatenated or otherwise transformed and
        /// the expression is responsible for formatting the final result.
        /// Use Objects[&lt;XXX&gt;].Value.ToString() for report/document objects.
        /// </remarks>
        [DefaultValue((string)null)]
        [C1Category("Appearance")]
        [C1Description("TextField.Format", "The string used to format the field value.")]
        public string Format
        {
            get { return _format; }
            set
            {
                if (_format == value) return;
                _format = value;
                // Format affects the rendered style, so the cached style is reset.
                ResetStyle();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the text displayed by the field.
        /// </summary>
        /// <returns>The text displayed by the field.</returns>
        /// <remarks>
        /// The text is derived from <see cref="Text"/> and <see cref="Format"/> properties.
        /// </remarks>
        public override string GetText()
        {
            return _text?.ValueAsString;
        }
        #endregion

        #region overrides
        /// <summary>
        /// Assigns the properties' values from the specified report object
        /// to this instance.
        /// </summary>
        /// <param name="source">The source report object.</param>
        /// <param name="assignName">Indicates whether to assign the Name property.</param>
        public override void AssignFrom(ReportObject source, bool assignName)
        {
            base.AssignFrom(source, assignName);

            TextField tf = source as TextField;
            if (tf != null)
            {
                // Copy into the existing _text rather than sharing the source's instance, which
                // would keep its Owner.
                _text.SetProp(tf.Text);
                _format = tf._format;
            }
        }

        static CornerRadius ReadCornerRadius(XmlNodeWrapperBase node)
        {
            string text = Legacy.Utils.ReadString(node, "CornerRadius", null);
            if (string.IsNullOrEmpty(text))
            {
                return CornerRadius.Default;
            }
            // Strip the braces around the list, as in "{a=1, b=2}", before splitting on commas.
            text = text.TrimStart('{').TrimEnd('}');
            var parts = text.Split(',');
            var value = new int[parts.Length];
            for (int i = 0; i < value.Length; i++)
            {
                string strValue = parts[i].Trim();
                // Entries may be written as "Name=value"; only the part after '=' is parsed. An
                // entry with more than one '=' is parsed whole and so becomes 0.
                string[] strValues = strValue.Split('=');
                if (strValues.Length == 2)
                {
                    strValue = strValues[1];
                }
                int intValue = 0;
                // An unparsable entry leaves intValue at 0 rather than failing the import.
                int.TryParse(strValue, out intValue);
                value[i] = intValue;
            }
            // Only a list of exactly 11 entries is understood; entries 3 through 10 give the eight
            // radius values. Any other count yields default(CornerRadius), not
            // CornerRadius.Default.
            if (value.Length == 11)
            {
                return new CornerRadius(value[3], value[4], value[5], value[6], value[7], value[8], value[9], value[10]);
            }

            return default(CornerRadius);
        }

        static System.Numerics.Matrix3x2 ComputeMediaRotationForGradientBrush(C1.Interop.Rect bounds, int angle)
        {
            if (angle < 0)
            {
                // Bring the angle into the range 0 to 359 before picking a quadrant. C# % keeps
                // the sign of the dividend, so -90 % 360 is -90, and adding 360 gives 270. An
                // exact multiple such as -360 gives 0 + 360 = 360, which the last branch still
                // covers.
                angle = angle % 360 + 360;
            }
            else
            {
                angle %= 360;
            }
            double cos = Math.Cos(angle * Math.PI / 180);
            double sin = Math.Sin(angle * Math.PI / 180);
            double rotatedX = bounds.X * cos - bounds.Y * sin;
            double rotatedY = bounds.X * sin + bounds.Y * cos;
            // Matrix3x2.CreateRotation takes radians, so it is passed the converted angle, as are
            // cos and sin above. Keep both in step when touching either.
            System.Numerics.Matrix3x2 matrix = System.Numerics.Matrix3x2.CreateRotation((float)(angle * Math.PI / 180));
            double scaleAngle = 0;
            C1.Interop.Point origin = C1.Document.Utils.ZeroPoint;
            // diagonal is the length of the bounds' diagonal, since Height / sin(atan2(H, W)) =
            // sqrt(W² + H²). For bounds of 100 x 100 that is about 141.4.
            double diagonalAngle = Math.Atan2(bounds.Height, bounds.Width);
            double diagonal = bounds.Height / Math.Sin(diagonalAngle);
            double radians = angle * Math.PI / 180;
            // Each quadrant picks the corner the gradient starts from and the angle between the
            // diagonal and the gradient direction. Left-top serves 0..90, right-top serves
            // 90..180, right-bottom serves 180..270, and left-bottom serves 270..360.
            if (angle >= 0 && angle <= 90)
            {
                scaleAngle = diagonalAngle - radians;
                origin = bounds.Location;
            }
            else if (angle > 90 && angle <= 180)
            {
                scaleAngle = Math.PI - diagonalAngle - radians;
                origin = new C1.Interop.Point(bounds.Right, bounds.Y);
            }
            else if (angle > 180 && angle <= 270)
            {
                scaleAngle = radians - Math.PI - diagonalAngle;
                origin = new C1.Interop.Point(bounds.Right, bounds.Bottom);
            }
            else if (angle > 270 && angle <= 360)
            {
                scaleAngle = 2 * Math.PI - diagonalAngle - radians;
                origin = new C1.Interop.Point(bounds.X, bounds.Bottom);
            }
            // Shift so that the rotated bounds location lands on the chosen corner.
            var offsetX = (float)(origin.X - rotatedX);
            var offsetY = (float)(origin.Y - rotatedY);
            matrix = System.Numerics.Matrix3x2.CreateTranslation(offsetX, offsetY) * matrix;
            // Scale the gradient line so its length is the diagonal projected on the gradient
            // direction, measured against the width. At angle 0, scaleAngle equals diagonalAngle,
            // so scale = diagonal * cos(diagonalAngle) / width = 1.
            var scale = (float)(diagonal * Math.Cos(scaleAngle) / bounds.Width);
            matrix = System.Numerics.Matrix3x2.CreateScale(scale, scale) * matrix;
            // Re-anchor after scaling so the origin corner stays fixed, since scaling alone would
            // move it by (1 - scale) * origin.
            matrix = System.Numerics.Matrix3x2.CreateTranslation((1 - scale) * (float)origin.X, (1 - scale) * (float)origin.Y) * matrix;
            return matrix;
        }

        internal void ImportBase(XmlNodeWrapperBase node)
        {
            base.Import(node);
        }


        /// <summary>
        /// Initialize this object according to the specified XML node.
        /// </summary>
        /// <param name="node">The XML node to read from.</param>
        protected internal override void Import(XmlNodeWrapperBase node)
        {
            base.Import(node);

            var customFieldNode = node.SelectSingleNode("CustomField");
            // Only layouts carrying a CustomField element get the legacy text, font, alignment,
            // border and gradient handling below. Other nodes are fully read by base.Import.
            if (customFieldNode == null)
            {
                return;
            }
            // When Calculated is true, Text holds an expression to evaluate; otherwise it is a
            // literal value.
            if (Legacy.Utils.ReadBool(node, "Calculated", false))
            {
                _text.Expression = Legacy.Utils.ReadString(node, "Text", null);
            }
            else
            {
                _text.Value = Legacy.Utils.ReadString(node, "Text", null);
            }

            Legacy.Utils.ReadFont(Font, node, "Font");
            {
                align = Legacy.Utils.ReadEnum<FieldAlignEnum>(node, "Align", FieldAlignEnum.General);
                foreColor = FlexReport.LegacyUtils.ReadColor(node, "ForeColor", DefaultForeColor);
            }
            {
                var borderWidth = Border.Width;
                var borderStyle = Border.Style;
                // A legacy border with a width and style 0 is turned into a rounded (circle-style)
                // border, and its radii are read from the CustomField node.
                if (borderWidth.HasValue && borderStyle.HasValue && borderStyle.Value == 0)
                {
                    Border.Style = DashStyle.Circle;
                    Border.CornerRadius = ReadCornerRadius(customFieldNode);
                }
            }
            {
                System.Drawing.Color colorFrom = FlexReport.LegacyUtils.ReadColor(customFieldNode, "ColorFrom", C1.Interop.C1Colors.Blue);
                var colorTo = FlexReport.LegacyUtils.ReadColor(customFieldNode, "ColorTo", C1.Interop.C1Colors.White);
                // A gradient background is built only if at least one end color is visible. When
                // ColorFrom and ColorTo are both missing, the defaults of blue and white apply, so
                // a background is still created.
                if (C1.Interop.C1Colors.IsVisible(colorFrom) || C1.Interop.C1Colors.IsVisible(colorTo))
                {
                    var angle = Legacy.Utils.ReadInt(customFieldNode, "Angle", 0);
                    var brush = new C1LinearBrush();
                    brush.StartColor = colorFrom;
                    brush.EndColor = colorTo;
                    // This uses Bounds as already read by base.Import, so the gradient follows the
                    // imported position and size.
                    System.Numerics.Matrix3x2 matrix3x2 = ComputeMediaRotationForGradientBrush(Bounds, angle);
                    System.Drawing.PointF[] points = new System.Drawing.PointF[]
                    {
                        new System.Drawing.PointF((float)Bounds.X, (float)Bounds.Y),
                        new System.Drawing.PointF((float)Bounds.Right, (float)Bounds.Y),
                    };
                    points[0] = matrix3x2.Transform(points[0]);
                    points[1] = matrix3x2.Transform(points[1]);
                    // Brush points are relative to the bounds, so 0 is the left or top edge and 1
                    // is the right or bottom edge. Zero-width or zero-height bounds give NaN or
                    // infinity here.
                    var x = (points[0].X - Bounds.X) / Bounds.Width;
                    var y = (points[0].Y - Bounds.Y) / Bounds.Height;
                    brush.StartPoint = new C1.Interop.Point(x, y);
                    var x1 = (points[1].X - Bounds.X) / Bounds.Width;
                    var y1 = (points[1].Y - Bounds.Y) / Bounds.Height;
                    brush.EndPoint = new C1.Interop.Point(x1, y1);
                    Background = brush;
                }
            }
        }

        #endregion

        #region private classes

        private static readonly TextFieldPropsTable _table = new TextFieldPropsTable();

        private class TextFieldPropsTable : TextFieldBase.TextFieldPropsTable<TextField>
        {
            private static readonly string propTextKey = "Text";
            private static readonly string propFormatKey = "Format";

            public TextFieldPropsTable()
            {
                RegisterProp(propTextKey,
                    (w, o) =>
                    {
                        // Text is written only when ShouldSerialize allows it; when reading,
                        // values go into the existing _text so its Owner is kept.
                        if (o._text.ShouldSerialize(null))
                            w.WriteObject(propTextKey, o._text, false, false);
                    },
                    (r, o) =>
                    {
                        r.ReadObject(o._text);
                    });

                RegisterProp(propFormatKey,
                    (w, o) => w.WriteIfNotNullOrEmpty(propFormatKey, o._format),
                    (r, o) => o._format = r.ReadString());
            }
        }

        internal new class TextStyleKey : TextFieldBase.TextStyleKey
        {
            public System.Drawing.Color StyleColor;
            public byte[] FontData;
            public C1.Util.Font StyleFont;

            public override void BuildStyle(Style s)
            {
                base.BuildStyle(s);
                s.ForeColor = StyleColor;
                StyleKeyBase.ApplyFont(StyleFont, s, FontData);
            }

            public override bool Equals(object o)
            {
                var osk = o as TextField.TextStyleKey;
                if (osk == null)
                    return false;
                // FontData is left out of equality and the hash, so two keys with the same font
                // and color match even if their embedded data differs.
                return base.Equals(o)
                    && C1.Interop.C1Colors.AreColorsEqual(StyleColor, osk.StyleColor)
                    && StyleFont.Equals(osk.StyleFont)
                    ;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode()
                    ^ StyleColor.ToArgb()
                    ^ StyleFont.GetHashCode()
                    ;
            }
        }

        private class DeferredPageNumber : DeferredAction
        {
            public TalleRen.ScriptEngine.Expression ScriptExpression;
            public RenderValueFragment TargetFragment;
            public string FormatString;

            public override void Execute(FlexReport report)
            {
                object value;
                // If evaluation fails, the fragment keeps the value from the first pass.
                if (!report.ScriptContext.Evaluate(ScriptExpression, null, out value))
                    return;
                string text = C1.Document.Utils.FormatValueTalleRen(TargetFragment.RenderObject.Format, report.ActualCulture, value);
                TargetFragment.RenderObject.SetValue(value, text, TargetFragment.RenderObject.Format);
                // Record the custom page format only when one was given, so the page number can be
                // shown in that format.
                if (!string.IsNullOrEmpty(FormatString))
                {
                    TargetFragment.RenderObject.SpecialInfo = new PageNumberingInfo() { FormatString = FormatString };
                }
            }
        }
        #endregion
    }
}
