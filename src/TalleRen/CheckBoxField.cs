/*
 * Renders a report field that draws a check mark beside caption text. The check state comes from
 * converting Value to a number: non-zero is checked, zero is unchecked, and a value that does not
 * convert is indeterminate when ThreeState is on and unchecked otherwise. CheckMark.Style selects
 * either a bitmap, resolved and cached by GetCheckMarkImage, or a font symbol from
 * GetCheckMarkSymbol. Auto-sizing (GetContentSize) and layout (GetBounds) both combine the mark
 * size, the measured caption and c_Spacing according to CheckAlign. BeforeRender must run before
 * any brick is built because it creates the style caches, and AfterRender drops them along with
 * the per-render image caches.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using GrapeCity.Documents.Drawing;
using SC = System.ComponentModel;
using C1.Util;
using C1.Interop;
using C1.Document;
using C1.Document.Util;
using C1.Document.Serialization;
using TalleRen.Rendering;

namespace TalleRen
{
	public class CheckBoxField : TextFieldBase
	{
		/// <summary>
		/// A single shared table serves every instance, because the registered read and write
		/// delegates take the field as a parameter rather than capturing it.
		/// </summary>
		private static readonly CheckBoxPropsTable PropsTable = new CheckBoxPropsTable();

		/// <exclude/>
		[SC::EditorBrowsable(SC::EditorBrowsableState.Never)]
		public const double c_Spacing = 36;

		private const string DefaultCheckMarkColor = "Black";
		/// <summary>
		/// Symbol strings for the built-in symbol styles. They are drawn with CheckMark.Font and
		/// picked per state in GetCheckMarkSymbol.
		/// </summary>
		private const string CheckBoxCheckedSymbol = "\xF0fe";
		private const string CrossBoxCheckedSymbol = "\xF0fd";
		private const string EmptyBoxSymbol = "\xF0a8";
		private const string RadioCheckedSymbol = "\xF0A4";
		private const string RadioUncheckedSymbol = "\xF0A1";

		/// <exclude/>
		[SC::EditorBrowsable(SC::EditorBrowsableState.Never)]
		public const int CHECKSTATE_INDETERMINATE = -1;

		/// <summary>
		/// The other two results of CheckState. Any non-zero numeric Value becomes CheckedState,
		/// not only 1.
		/// </summary>
		internal const int UncheckedState = 0;
		internal const int CheckedState = 1;

		private const bool DefaultThreeState = false;
		private const PictureAlignEnum DefaultCheckAlign = PictureAlignEnum.LeftMiddle;

		/// <summary>
		/// Built once, when the type is first used, from embedded resources. These are shared by
		/// all instances and are used when CheckMark.Style is Standard.
		/// </summary>
		private static ResImage StandardCheckedImage = CreateStandardImage("CheckBoxChecked.png");
		private static ResImage StandardUncheckedImage = CreateStandardImage("CheckBoxUnchecked.png");
		private static ResImage StandardIndeterminateImage = CreateStandardImage("CheckBoxIndeterminate.png");

		/// <summary>
		/// Script values evaluated at render time. ResetState resets them and AfterRender
		/// deinitializes them.
		/// </summary>
		private ScriptObjectValue m_Value;
		private bool m_ThreeState;
		private ScriptStringValue m_Text;
		private CheckMark m_CheckMark;
		private PictureAlignEnum m_CheckAlign;

		/// <summary>
		/// Both caches exist only between BeforeRender and AfterRender. While they exist, a style
		/// is built once per cache and reused for every brick until ResetStyle clears it.
		/// </summary>
		private TalleRen.Rendering.StyleCache m_CheckMarkStyleCache = null;
		private TalleRen.Rendering.StyleCache m_TextStyleCache = null;

		/// <summary>
		/// Per-render cache of the resolved image for each check state. GetCheckMarkImage fills
		/// these through a ref parameter, and AfterRender or the Reset*ImageCache methods clear
		/// them.
		/// </summary>
		private ResImage m_CheckedImage = null;
		private ResImage m_UncheckedImage = null;
		private ResImage m_IndeterminateImage = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckBoxField"/> class.
		/// </summary>
		public CheckBoxField()
		{
			// Owner is set so that changes to the script values can be traced back to this field.
			m_Value = new ScriptObjectValue() { Owner = this };
			m_ThreeState = DefaultThreeState;
			m_Text = new ScriptStringValue() { Owner = this };
			m_CheckMark = new CheckMark(this);
			m_CheckAlign = DefaultCheckAlign;
		}

		private static ResImage CreateStandardImage(string name)
		{
			// The image's measured size and its resource name are stored with it. The name later
			// serves as the key in the render document's image dictionary.
			IImage img = Utils.GetImageEmbeddedResource(name);
			return new ResImage() { Image = img, Size = Utils.GetImageSize(img), ImageName = name };
		}

		#region ** class ResImage

		/// <exclude/>
		[SC::EditorBrowsable(SC::EditorBrowsableState.Never)]
		public class ResImage
		{
			/// <exclude/>
			public Size Size
			{
				get;
				set;
			}

			/// <exclude/>
			public string ImageName
			{
				get;
				set;
			}

			/// <exclude/>
			public IImage Image
			{
				get;
				set;
			}
		}
		#endregion ** class ResImage

		#region ** object model

		/// <summary>
		/// Script expression or expression enclosed in curly brackets yielding checked value of this checkbox.
		/// </summary>
		[C1Category("Data")]
		[C1Description("CheckBoxField.Value", "Text or expression yielding the checked value of the checkbox.")]
		public ScriptObjectValue Value
		{
			get { return m_Value; }
			set
			{
				// SetProp reports whether anything changed, so change notification fires only on a
				// real change.
				if (m_Value.SetProp(value))
				{
					OnPropertyChanged();
				}
			}
		}

		/// <exclude/>
		private bool ShouldSerializeValue()
		{
			// The default passed to ShouldSerialize is null for Value but string.Empty for Text.
			return (Value.ShouldSerialize(null));
		}

		/// <exclude/>
		private void ResetValue()
		{
			Value.Clear();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the checkbox allows three check states rather than two.
		/// </summary>
		/// <value>
		/// <c>true</c> indicates that the checkbox will allow three check states; <c>false</c> (default)- that it will allow only two.
		/// </value>
		[System.ComponentModel.DefaultValue(DefaultThreeState)]
		[C1Category("Behavior")]
		[C1Description("CheckBoxField.ThreeState", "Indicates whether the checkbox will allow three check states rather than two.")]
		public bool ThreeState
		{
			get { return m_ThreeState; }
			set
			{
				// The early return avoids a change notification when the value is unchanged.
				if (m_ThreeState == value) return;
				m_ThreeState = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Text or expression yielding the text shown in the field.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		[C1Category("Data")]
		[C1Description("CheckBoxField.Text", "Text or expression yielding the text shown in the field.")]
		public ScriptStringValue Text
		{
			get { return m_Text; }
			set
			{
				if (m_Text.SetProp(value))
				{
					OnPropertyChanged();
				}
			}
		}

		/// <exclude/>
		private bool ShouldSerializeText()
		{
			return Text.ShouldSerialize(string.Empty);
		}

		/// <summary>
		/// Resets the text of the field to default.
		/// </summary>
		public void ResetText()
		{
			m_Text.Clear();
		}

		/// <summary>
		/// Determines the look of the check mark.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("CheckBoxField.CheckMark", "Determines the look of the check mark.")]
		public CheckMark CheckMark
		{
			// Read-only property: the CheckMark object is created once in the constructor and is
			// then modified in place, reset with ResetCheckMark, or copied in AssignFrom.
			get { return m_CheckMark; }
		}

		/// <exclude/>
		private bool ShouldSerializeCheckMark()
		{
			return m_CheckMark.ShouldSerialize();
		}

		/// <summary>
		/// Resets all the properties of check mark to default.
		/// </summary>
		public void ResetCheckMark()
		{
			m_CheckMark.Reset();
		}

		/// <summary>
		/// Gets or sets the horizntal and vertical alignment of the check mark within the field area.
		/// </summary>
		[System.ComponentModel.DefaultValue(DefaultCheckAlign)]
		[C1Category("Appearance")]
		[C1Description("CheckBoxField.CheckAlign", "The horizntal and vertical alignment of the check mark within the field area.")]
		public PictureAlignEnum CheckAlign
		{
			get { return m_CheckAlign; }
			set
			{
				if (m_CheckAlign == value) return;
				m_CheckAlign = value;
				// The check mark's style depends on the alignment (see ImageStyleKey and
				// CheckMarkStyleKey), so the cached styles are cleared in order to rebuild them
				// with the new value.
				ResetStyle();
				OnPropertyChanged();
			}
		}

		#endregion ** object model

		#region ** serialization

		/// <exclude/>
		protected override IC1PropsTable GetPropsTable()
		{
			return PropsTable;
		}
		#endregion ** serialization

		#region ** custom image handling

		/// <exclude/>
		[SC::EditorBrowsable(SC::EditorBrowsableState.Never)]
		public ResImage GetCheckMarkImage(ResImage standardImage, PictureHolder customImagePictureHolder, C1.Document.Dictionary dictionary, ref ResImage image)
		{
			// The ref slot is a lazy cache. Once it holds an image, that image is returned
			// unchanged. If it is still null afterwards, for example when the style is a symbol
			// style or no custom picture holder is given, the next call tries again.
			if (image == null)
			{
				if (m_CheckMark.Style == CheckMarkStyle.Standard)
				{
					image = standardImage;
					// The standard image is added to the dictionary only when its name is not yet
					// present, so repeated calls and several fields share a single entry.
					if (dictionary != null && dictionary[standardImage.ImageName] == null)
					{
						dictionary.Add(new DictionaryImage(standardImage.ImageName, standardImage.Image));
					}
				}
				else if (m_CheckMark.Style == CheckMarkStyle.CustomImage && customImagePictureHolder != null)
				{
					// The holder is evaluated against the report before its Image and ImageName
					// are read. The resulting size is measured from that evaluated image.
					customImagePictureHolder.CalculateValue(this.ParentReport, dictionary);
					image = new ResImage()
					{
						ImageName = customImagePictureHolder.ImageName,
						Image = customImagePictureHolder.Image,
						Size = Utils.GetImageSize(customImagePictureHolder.Image)
					};
				}
			}
			return image;
		}

		#endregion ** custom image handling

		#region ** rendering

		/// <exclude/>
		protected internal override void BeforeRender()
		{
			base.BeforeRender();

			// Both caches build their styles as children of the render document's style
			// collection. This is why bricks can be built only after BeforeRender.
			m_CheckMarkStyleCache = new TalleRen.Rendering.StyleCache(ParentReport.RenderDocument.Style.Children);
			m_TextStyleCache = new TalleRen.Rendering.StyleCache(ParentReport.RenderDocument.Style.Children);
		}

		/// <exclude/>
		protected internal override void AfterRender()
		{
			base.AfterRender();

			m_CheckMarkStyleCache = null;
			m_TextStyleCache = null;
			// Clears the style caches, the images loaded for the custom check marks (ResetState
			// loads them again), the per-state image caches, and the evaluated script values. This
			// way nothing resolved during one render carries over to the next.
			m_CheckMark.ReleaseImages();

			m_CheckedImage = null;
			m_UncheckedImage = null;
			m_IndeterminateImage = null;

			m_Text.Deinit();
			m_Value.Deinit();
		}

		/// <exclude/>
		protected internal override void ResetStyle()
		{
			base.ResetStyle();
			ResetCheckMarkStyleCache();

			// The text cache is null outside a render, so it is checked before being reset.
			// ResetCheckMarkStyleCache applies the same check.
			if (m_TextStyleCache != null)
			{
				m_TextStyleCache.ResetStyle();
			}
		}

		/// <exclude/>
		internal void ResetCheckedImageCache()
		{
			m_CheckedImage = null;
		}

		/// <exclude/>
		internal void ResetUncheckedImageCache()
		{
			m_UncheckedImage = null;
		}

		/// <exclude/>
		internal void ResetIndeterminateImageCache()
		{
			m_IndeterminateImage = null;
		}

		/// <exclude/>
		internal void ResetCheckMarkStyleCache()
		{
			if (m_CheckMarkStyleCache != null)
			{
				m_CheckMarkStyleCache.ResetStyle();
			}
		}

		/// <exclude/>
		protected override SplitBehavior GetDefSplitHorzBehavior()
		{
			// A check box field is never split across pages, in either direction.
			// InternalBuildBrick also forces this on every brick it creates.
			return SplitBehavior.Never;
		}

		/// <exclude/>
		protected override SplitBehavior GetDefSplitVertBehavior()
		{
			return SplitBehavior.Never;
		}

		/// <exclude/>
		private void CalculateBoxStyle()
		{
			// The key gathers everything that affects the outer box style: background, border,
			// margins and direction. m_StyleCache can then return a style already built for an
			// equal key.
			StyleKey key = new StyleKey();
			key.Background = Background;
			key.Border = Border;
			key.MarginLeft = MarginLeft;
			key.MarginTop = MarginTop;
			key.MarginRight = MarginRight;
			key.MarginBottom = MarginBottom;
			key.RightToLeft = ActualRightToLeft;
			m_StyleCache.BuildStyle(key);
		}

		/// <exclude/>
		protected override FieldBrickBase InternalBuildBrick(SubSectionBrick subSectionBrick)
		{
			// Build a group that contains the check mark and the caption text
			AreaFieldBrick root = new AreaFieldBrick(this);
			// The root area is attached to the parent subsection's render object and fragment
			// before its children are built, so the caption and the mark nest under it.
			root.RenderObject = new RenderArea();
			root.RenderFragment = new RenderAreaFragment(root.RenderObject);
			subSectionBrick.RenderObject.ChildObjects.Add(root.RenderObject);
			subSectionBrick.RenderFragment.ChildFragments.Add(root.RenderFragment);

			root.SplitHorzBehavior = SplitBehavior.Never;
			root.SplitVertBehavior = SplitBehavior.Never;

			// Style for box
			if (m_StyleCache.Style == null)
			{
				CalculateBoxStyle();
			}
			// The box style is computed once and then reused until ResetStyle clears m_StyleCache.
			root.RenderObject.Style.Parents = m_StyleCache.Style;
			root.Bounds = m_RenderBounds;

			// Get overall check mark field size
			Size checkSize = C1.Document.Utils.ZeroSize;
			// Measures the mark at its natural size (no width or height limit) for the current
			// check state. GetBounds then clamps that size to the inner area.
			GetCheckMarkSize(ParentReport.MeasureContext, CheckState, null, null, ParentReport.RenderDocument.Dictionary, ref checkSize);

			double outerSpacing = c_Spacing;
			Rect checkMarkBounds = new Rect(), textBounds = new Rect();

			var boundsInside = m_RenderBounds;
			// Shrinks the field bounds by half of each border's width plus the margin on that
			// side. Only the resulting width and height are used below, because child bounds are
			// placed from (0, 0), relative to the root.
			boundsInside.Inflate(-(Border.Left.ActualWidth / 2) - MarginLeft,
				-(Border.Top.ActualWidth / 2) - MarginTop,
				-(Border.Right.ActualWidth / 2) - MarginRight,
				-(Border.Bottom.ActualWidth / 2) - MarginBottom);

			// Determine bounds of check mark and caption
			GetBounds(checkSize, new Rect(0, 0, boundsInside.Width, boundsInside.Height), outerSpacing, ref checkMarkBounds, ref textBounds);

			TextBrick caption = GetText(root);
			caption.Bounds = textBounds;
			root.Children.Add(caption);

			// GetCheckMarkImage assigns the field bounds to the image brick, and this line
			// replaces them with the computed mark bounds.
			BrickBase cm = GetCheckMark(root);
			cm.Bounds = checkMarkBounds;
			root.Children.Add(cm);

			return root;
		}

		/// <exclude/>
		private TextBrick GetText(AreaFieldBrick root)
		{
			TextBrick caption = new TextBrick(this);
			caption.RenderObject = new RenderValue();
			caption.RenderFragment = new RenderValueFragment(caption.RenderObject);
			root.RenderObject.ChildObjects.Add(caption.RenderObject);
			root.RenderFragment.ChildFragments.Add(caption.RenderFragment);

			// The caption style is built once per render from the field's text properties.
			// ResetStyle, or a new render, clears it.
			if (m_TextStyleCache.Style == null)
			{
				var textStyle = new TextStyleKey();
				textStyle.Align = Align;
				textStyle.ForeColor = ForeColor;
				textStyle.FontSpec = Font.Font;
				// Font data is assigned for the caption text before it is read from Font. Without
				// a parent report, no data is assigned and FontData may be null.
				ParentReport?.AssignFontData(Font, GetText());
				textStyle.FontData = Font._fontData?.Data;
				textStyle.TextAngle = TextAngle;
				textStyle.LineSpacing = LineSpacing;
				textStyle.WordWrap = WordWrap;
				textStyle.WritingDirection = WritingMode;
				textStyle.FitMode = TextFitMode;
				m_TextStyleCache.BuildStyle(textStyle);
			}
			caption.RenderObject.Style.Parents = m_TextStyleCache.Style;

			caption.SplitHorzBehavior = SplitBehavior.Never;
			caption.SplitVertBehavior = SplitBehavior.Never;

			// The evaluated Text value becomes the displayed content, with an empty format string.
			caption.RenderObject.SetValue(null, Text.Value, string.Empty);

			return caption;
		}

		/// <exclude/>
		private BrickBase GetCheckMark(AreaFieldBrick root)
		{
			// Image styles (Standard, CustomImage) produce an ImageBrick, and symbol styles
			// produce a TextBrick. Any other style returns null, and InternalBuildBrick then sets
			// Bounds on that null result.
			switch (m_CheckMark.Style)
			{
				case CheckMarkStyle.Standard:
				case CheckMarkStyle.CustomImage:
					return GetCheckMarkImage(root);
				case CheckMarkStyle.CheckBox:
				case CheckMarkStyle.CrossBox:
				case CheckMarkStyle.RadioButton:
				case CheckMarkStyle.CustomSymbol:
					return GetCheckMarkSymbol(root);
				default:
					return null;
			}
		}

		private class CheckBoxPropsTable : TextFieldPropsTable<CheckBoxField>
		{
			private const string PropValue = "Value";
			private const string PropThreeState = "ThreeState";
			private const string PropText = "Text";
			private const string PropCheckMark = "CheckMark";
			private const string PropCheckAlign = "CheckAlign";

			public CheckBoxPropsTable()
			{
				// Each property is registered by name with a writer and a reader. The script
				// values and the CheckMark object are written only when ShouldSerialize says so,
				// while the bool and enum writers receive their defaults.
				base.RegisterProp(PropValue, (C1WriterBase w, CheckBoxField o) =>
					{
						if (o.ShouldSerializeValue()) w.WriteObject(CheckBoxField.CheckBoxPropsTable.PropValue, o.m_Value, false, false);
					},
					(C1ReaderBase r, CheckBoxField o) =>
					{
						r.ReadObject(o.m_Value);
					});
				base.RegisterProp(PropText, (C1WriterBase w, CheckBoxField o) =>
					{
						if (o.ShouldSerializeText()) w.WriteObject(CheckBoxField.CheckBoxPropsTable.PropText, o.m_Text, false, false);
					},
					(C1ReaderBase r, CheckBoxField o) =>
					{
						r.ReadObject(o.m_Text);
					});
				base.RegisterProp(PropThreeState, (C1WriterBase w, CheckBoxField o) =>
					{
						w.WriteBool(CheckBoxField.CheckBoxPropsTable.PropThreeState, o.m_ThreeState, DefaultThreeState);
					},
					(C1ReaderBase r, CheckBoxField o) =>
					{
						// The readers assign fields directly, so loading does not raise change
						// notifications and does not reset styles.
						o.m_ThreeState = r.ReadBool();
					});
				base.RegisterProp(PropCheckMark, (C1WriterBase w, CheckBoxField o) =>
					{
						if (o.m_CheckMark.ShouldSerialize()) { w.WriteObject(CheckBoxField.CheckBoxPropsTable.PropCheckMark, o.m_CheckMark, false, false); }
					},
					(C1ReaderBase r, CheckBoxField o) =>
					{
						r.ReadObject(o.m_CheckMark);
					});
				base.RegisterProp(PropCheckAlign, (C1WriterBase w, CheckBoxField o) =>
					{
						w.WriteEnum(CheckBoxField.CheckBoxPropsTable.PropCheckAlign, o.m_CheckAlign, CheckBoxField.DefaultCheckAlign);
					},
					(C1ReaderBase r, CheckBoxField o) =>
					{
						o.m_CheckAlign = r.ReadEnum<PictureAlignEnum>();
					});
			}
		}

		/// <summary>
		/// Cache key for the caption style. Equal keys let a StyleCache reuse a style, so every
		/// field that BuildStyle applies, except the font data, also takes part in Equals.
		/// </summary>
		private class TextStyleKey : StyleKeyBase
		{
			public FieldAlignEnum Align;
			public float TextAngle;
			public double LineSpacing;
			public bool WordWrap;
			public WritingMode WritingDirection;
			public TextFitMode FitMode;
			public System.Drawing.Color ForeColor;
			public byte[] FontData;
			public C1.Util.Font FontSpec;

			public override void BuildStyle(C1.Document.Style style)
			{
				AlignHorzEnum alignHorz;
				AlignVertEnum alignVert;
				Utils.FieldAlignEnumToDocAlign(Align, null, out alignHorz, out alignVert);
				style.TextAlignHorz = alignHorz;
				style.TextAlignVert = alignVert;
				style.TextAngle = TextAngle;
				// LineSpacing is narrowed from double to float when it is copied onto the style.
				style.LineSpacing = (float)LineSpacing;
				style.WordWrap = WordWrap;
				style.WritingMode = WritingDirection;
				style.TextFitMode = FitMode;
				style.ForeColor = ForeColor;
				StyleKeyBase.ApplyFont(FontSpec, style, FontData);
			}

			public override bool Equals(object obj)
			{
				TextStyleKey other = obj as TextStyleKey;
				if (other == null)
				{
					return false;
				}
				return base.Equals(obj)
					&& Align == other.Align
					&& TextAngle == other.TextAngle
					&& LineSpacing == other.LineSpacing
					&& WordWrap == other.WordWrap
					&& WritingDirection == other.WritingDirection
					&& FitMode == other.FitMode
					&& C1Colors.AreColorsEqual(ForeColor, other.ForeColor)
					&& FontSpec.Equals(other.FontSpec);
			}

			public override int GetHashCode()
			{
				// XOR of the compared fields. Equal keys produce equal hashes because every field
				// used here is also compared in Equals. TextAngle and LineSpacing are truncated to
				// int, so keys that differ only in fractions collide but still compare unequal.
				return (int)Align ^ (int)TextAngle ^ (int)LineSpacing ^ (WordWrap ? 1 : 0) ^ (int)WritingDirection ^ (int)FitMode ^ ForeColor.ToArgb() ^ FontSpec.GetHashCode();
			}
		}

		private class CheckMarkStyleKey : StyleKeyBase
		{
			public PictureAlignEnum CheckAlign;
			public System.Drawing.Color ForeColor;
			public byte[] FontData;
			public C1.Util.Font FontSpec;

			public override void BuildStyle(C1.Document.Style style)
			{
				// Left/Top is the fallback for any CheckAlign value not listed in the switch.
				AlignHorzEnum alignHorz = AlignHorzEnum.Left;
				AlignVertEnum alignVert = AlignVertEnum.Top;
				// Maps the nine picture alignments onto text alignment, because symbol marks are
				// drawn as text. For example, RightMiddle becomes horizontal Right and vertical
				// Center.
				switch (CheckAlign)
				{
					case PictureAlignEnum.CenterBottom:
						alignHorz = AlignHorzEnum.Center;
						alignVert = AlignVertEnum.Bottom;
						break;
					case PictureAlignEnum.CenterMiddle:
						alignHorz = AlignHorzEnum.Center;
						alignVert = AlignVertEnum.Center;
						break;
					case PictureAlignEnum.CenterTop:
						alignHorz = AlignHorzEnum.Center;
						alignVert = AlignVertEnum.Top;
						break;
					case PictureAlignEnum.LeftBottom:
						alignHorz = AlignHorzEnum.Left;
						alignVert = AlignVertEnum.Bottom;
						break;
					case PictureAlignEnum.LeftMiddle:
						alignHorz = AlignHorzEnum.Left;
						alignVert = AlignVertEnum.Center;
						break;
					case PictureAlignEnum.LeftTop:
						alignHorz = AlignHorzEnum.Left;
						alignVert = AlignVertEnum.Top;
						break;
					case PictureAlignEnum.RightBottom:
						alignHorz = AlignHorzEnum.Right;
						alignVert = AlignVertEnum.Bottom;
						break;
					case PictureAlignEnum.RightMiddle:
						alignHorz = AlignHorzEnum.Right;
						alignVert = AlignVertEnum.Center;
						break;
					case PictureAlignEnum.RightTop:
						alignHorz = AlignHorzEnum.Right;
						alignVert = AlignVertEnum.Top;
						break;
				}
				style.TextAlignHorz = alignHorz;
				style.TextAlignVert = alignVert;
				style.ForeColor = ForeColor;
				StyleKeyBase.ApplyFont(FontSpec, style, FontData);
			}

			public override bool Equals(object obj)
			{
				CheckMarkStyleKey other = obj as CheckMarkStyleKey;
				if (other == null)
				{
					return false;
				}
				return base.Equals(obj)
					&& CheckAlign == other.CheckAlign
					&& C1Colors.AreColorsEqual(ForeColor, other.ForeColor)
					&& FontSpec.Equals(other.FontSpec);
			}

			public override int GetHashCode()
			{
				return (int)CheckAlign ^ ForeColor.ToArgb() ^ FontSpec.GetHashCode();
			}
		}

		private class ImageStyleKey : StyleKeyBase
		{
			public PictureAlignEnum CheckAlign;

			public override void BuildStyle(C1.Document.Style style)
			{
				// The image is placed with Clip scaling, so it keeps its own size and is only
				// positioned by CheckAlign.
				ImageAlign imageAlign = Utils.PicturePropsToImageAlign(PictureScaleEnum.Clip, CheckAlign);
				style.ImageAlign = imageAlign;
			}

			public override bool Equals(object obj)
			{
				ImageStyleKey other = obj as ImageStyleKey;
				if (other == null)
				{
					return false;
				}
				return base.Equals(obj) && CheckAlign == other.CheckAlign;
			}

			public override int GetHashCode()
			{
				// Only CheckAlign is compared in Equals, so hashing that value alone keeps equal
				// keys on equal hashes.
				return (int)CheckAlign;
			}
		}

		/// <exclude/>
		internal int CheckState
		{
			get
			{
				// check value parse if it is bool, integer or this.ThreeState
				int checkState = DefaultThreeState ? -1 : 0;
				double outValue;
				// Examples: a Value that converts to 2 gives 1 (checked) and 0 gives 0. A text
				// that does not convert gives -1 when ThreeState is on, or 0 otherwise. The
				// initial value from DefaultThreeState is always overwritten.
				if (!ParentReport.ScriptContext.TryToDbl(Value.Value, false, out outValue))
				{
					checkState = ThreeState ? -1 : 0;
				}
				else
				{
					checkState = outValue != 0 ? 1 : 0;
				}
				return checkState;
			}
		}

		private void GetContentSize(double? maxWidth, double? maxHeight, out double width, out double height)
		{
			// Uses the same measurement context, check state and dictionary as InternalBuildBrick,
			// so the auto-size matches what is later laid out.
			var ctx = ParentReport.MeasureContext;
			Size size = C1.Document.Utils.ZeroSize;

			var checkState = CheckState;
			GetCheckMarkSize(ctx, checkState, maxWidth, maxHeight, ParentReport.RenderDocument.Dictionary, ref size);

			Size TextSize = C1.Document.Utils.ZeroSize;
			GetTextSize(ctx, maxWidth, maxHeight, ref TextSize, TextAngle, LineSpacing);

			Size TotalSize = C1.Document.Utils.ZeroSize;
			// Side placements put the mark and caption in a row. Example: a 200×200 mark and
			// 1000×300 text give 200+1000+36 = 1236 wide and max(200,300) = 300 high. CenterTop
			// and CenterBottom stack them vertically, and CenterMiddle overlaps them, taking the
			// larger value in each dimension.
			switch (m_CheckAlign)
			{
				case PictureAlignEnum.LeftBottom:
				case PictureAlignEnum.LeftMiddle:
				case PictureAlignEnum.LeftTop:
				case PictureAlignEnum.RightBottom:
				case PictureAlignEnum.RightMiddle:
				case PictureAlignEnum.RightTop:
					TotalSize.Width = size.Width + TextSize.Width + c_Spacing;
					TotalSize.Height = Math.Max(size.Height, TextSize.Height);
					break;
				case PictureAlignEnum.CenterBottom:
				case PictureAlignEnum.CenterTop:
					TotalSize.Width = Math.Max(size.Width, TextSize.Width);
					TotalSize.Height = size.Height + TextSize.Height + c_Spacing;
					break;
				case PictureAlignEnum.CenterMiddle:
					TotalSize.Width = Math.Max(size.Width, TextSize.Width);
					TotalSize.Height = Math.Max(size.Height, TextSize.Height);
					break;
			}

			// A fixed dimension passed by the caller is returned unchanged. Only the free
			// dimension comes from the computed total.
			width = maxWidth ?? TotalSize.Width;
			height = maxHeight ?? TotalSize.Height;
		}

		/// <exclude/>
		private void GetTextSize(IC1TextMeasurementContext ctx, string text, FontHolder font, double? maxWidth, double? maxHeight, ref Size size, float angle, double lineSpacing)
		{
			var layout = ctx.TextLayout;

			layout.Clear();
			// Limits are converted from twips to pixels for the layout engine, and the measured
			// result is converted back from pixels to twips.
			layout.MaxWidth = maxWidth.HasValue ? ctx.ToPixelsX(maxWidth.Value, UnitTypeEnum.Twips) : (double?)null;
			layout.MaxHeight = maxHeight.HasValue ? ctx.ToPixelsY(maxHeight.Value, UnitTypeEnum.Twips) : (double?)null;

			layout.GdiCompatible = false;
			layout.WordWrap = WordWrap;
			layout.RightToLeft = ActualRightToLeft;
			layout.NewParagraph = true;
			layout.JustifyLastLine = false;
			layout.LinesAlign = AlignVertEnum.Top;
			// The percent value is turned into a factor: 100 becomes 1.0, meaning normal spacing.
			layout.LineSpacing = lineSpacing / 100d;
			layout.TextAlign = AlignHorzEnum.Left;
			layout.TextAngle = angle;
			layout.TextIndent = 0d;
			layout.WritingMode = WritingMode;
			// GetTextFormat builds the run format from the given font, so the same method can
			// measure both the caption and a check mark symbol.
			layout.AddText(text, GetTextFormat(font));

			layout.MeasureAutoSize();
			// As with content size, a given limit is returned unchanged instead of the measured
			// value.
			size.Width = maxWidth ?? ctx.FromPixelsX(layout.Width, UnitTypeEnum.Twips);
			size.Height = maxHeight ?? ctx.FromPixelsY(layout.Height, UnitTypeEnum.Twips);
		}

		private void GetTextSize(IC1TextMeasurementContext ctx, double? maxWidth, double? maxHeight, ref Size size, float angle, double lineSpacing)
		{
			GetTextSize(ctx, Text.Value, Font, maxWidth, maxHeight, ref size, angle, lineSpacing);
		}

		private void GetCheckMarkSymbolSize(IC1TextMeasurementContext ctx, int checkState, double? maxWidth, double? maxHeight, ref Size size)
		{
			string symbol = GetCheckMarkSymbol(checkState);
			// Symbols are measured unrotated and at 100 percent line spacing, whatever the
			// caption's TextAngle and LineSpacing are.
			GetTextSize(ctx, symbol, m_CheckMark.Font, maxWidth, maxHeight, ref size, 0f, 100d);
		}

		private void GetCheckMarkImageSize(int checkState, double? maxWidth, double? maxHeight, C1.Document.Dictionary dictionary, ref Size size)
		{
			// Resolving the image here also fills the per-state cache and, for standard images,
			// registers the image in the dictionary, so measuring has the same side effects as
			// rendering.
			ResImage image = GetCheckMarkImage(checkState, dictionary);
			Size imageSize = C1.Document.Utils.ZeroSize;
			if (image != null)
			{
				imageSize = image.Size;
			}
			size.Width = maxWidth ?? imageSize.Width;
			size.Height = maxHeight ?? imageSize.Height;
		}

		/// <exclude/>
		[SC::EditorBrowsable(SC::EditorBrowsableState.Never)]
		public void GetCheckMarkSize(IC1TextMeasurementContext measurementContext, int checkState, double? width, double? height, Dictionary dictionary, ref Size size)
		{
			// The result is reset first, so a style with no mark returns a zero size.
			size = C1.Document.Utils.ZeroSize;

			switch (m_CheckMark.Style)
			{
				case CheckMarkStyle.CheckBox:
				case CheckMarkStyle.CrossBox:
				case CheckMarkStyle.RadioButton:
				case CheckMarkStyle.CustomSymbol:
					GetCheckMarkSymbolSize(measurementContext, checkState, width, height, ref size);
					break;
				case CheckMarkStyle.Standard:
				case CheckMarkStyle.CustomImage:
					GetCheckMarkImageSize(checkState, width, height, dictionary, ref size);
					break;
				default:
					return;
			}
		}

		/// <exclude/>
		[SC::EditorBrowsable(SC::EditorBrowsableState.Never)]
		public ResImage GetCheckMarkImage(int checkState, Dictionary dictionary)
		{
			// Any state other than 1, 0 or -1 yields null. Each state has its own ref cache slot,
			// so the three images are resolved independently.
			switch (checkState)
			{
				case CheckedState:
					return GetCheckMarkImage(StandardCheckedImage, m_CheckMark.CheckedImage as PictureHolder, dictionary, ref m_CheckedImage);
				case UncheckedState:
					return GetCheckMarkImage(StandardUncheckedImage, m_CheckMark.UncheckedImage as PictureHolder, dictionary, ref m_UncheckedImage);
				case CHECKSTATE_INDETERMINATE:
					return GetCheckMarkImage(StandardIndeterminateImage, m_CheckMark.IndeterminateImage as PictureHolder, dictionary, ref m_IndeterminateImage);
				default:
					return null;
			}
		}

		/// <exclude/>
		private ImageBrick GetCheckMarkImage(AreaFieldBrick root)
		{
			ImageBrick check = new ImageBrick(this);
			check.RenderObject = new RenderImage();
			check.RenderFragment = new RenderImageFragment(check.RenderObject);
			root.RenderObject.ChildObjects.Add(check.RenderObject);
			root.RenderFragment.ChildFragments.Add(check.RenderFragment);

			check.SplitHorzBehavior = SplitBehavior.Never;
			check.SplitVertBehavior = SplitBehavior.Never;

			// Style for checkmark
			if (m_CheckMarkStyleCache.Style == null)
			{
				ImageStyleKey imageStyle = new ImageStyleKey();
				imageStyle.CheckAlign = CheckAlign;
				m_CheckMarkStyleCache.BuildStyle(imageStyle);
			}
			check.RenderObject.Style.Parents = m_CheckMarkStyleCache.Style;

			// Determine image render data
			ResImage image = GetCheckMarkImage(CheckState, ParentReport.RenderDocument.Dictionary);
			if (image != null)
			{
				// Registers the image under its name if it is absent, so the RenderImage can refer
				// to it by ImageName alone.
				if (ParentReport.RenderDocument.Dictionary[image.ImageName] == null)
				{
					ParentReport.RenderDocument.Dictionary.Add(new DictionaryImage(image.ImageName, image.Image));
				}
				check.RenderObject.ImageName = image.ImageName;
			}

			// Set the check mark field's own bounds to display image
			check.Bounds = m_RenderBounds;

			return check;
		}

		/// <exclude/>
		[SC::EditorBrowsable(SC::EditorBrowsableState.Never)]
		public string GetCheckMarkSymbol(int checkState)
		{
			// Stays empty for image styles and for custom symbols whose character for this state
			// is zero.
			string checkSymbol = string.Empty;
			switch (m_CheckMark.Style)
			{
				case CheckMarkStyle.CheckBox:
					// For the box and radio styles only CheckedState selects the checked symbol,
					// so unchecked and indeterminate share the unchecked symbol.
					checkSymbol = checkState == CheckedState ? CheckBoxCheckedSymbol : EmptyBoxSymbol;
					break;
				case CheckMarkStyle.CrossBox:
					checkSymbol = checkState == CheckedState ? CrossBoxCheckedSymbol : EmptyBoxSymbol;
					break;
				case CheckMarkStyle.RadioButton:
					checkSymbol = checkState == CheckedState ? RadioCheckedSymbol : RadioUncheckedSymbol;
					break;
				case CheckMarkStyle.CustomSymbol:
					char cs = (char)0;
					if (checkState == CHECKSTATE_INDETERMINATE)
					{
						cs = m_CheckMark.IndeterminateSymbol;
					}
					else if (checkState == UncheckedState)
					{
						cs = m_CheckMark.UncheckedSymbol;

					}
					else if (checkState == CheckedState)
					{
						cs = m_CheckMark.CheckedSymbol;
					}

					if (cs != (char)0)
					{
						checkSymbol = cs.ToString();
					}
					break;
			}

			return checkSymbol;
		}

		/// <exclude/>
		private TextBrick GetCheckMarkSymbol(AreaFieldBrick root)
		{
			TextBrick symbol = new TextBrick(this);
			symbol.RenderObject = new RenderValue();
			symbol.RenderFragment = new RenderValueFragment(symbol.RenderObject);
			root.RenderObject.ChildObjects.Add(symbol.RenderObject);
			root.RenderFragment.ChildFragments.Add(symbol.RenderFragment);

			// The mark cache holds either this symbol style or the image style, built by whichever
			// runs first in the render. CheckMark.Style does not change during a render, so only
			// one kind is built.
			if (m_CheckMarkStyleCache.Style == null)
			{
				var textStyle = new CheckMarkStyleKey();
				textStyle.CheckAlign = CheckAlign;
				textStyle.ForeColor = ForeColor;
				textStyle.FontSpec = CheckMark.Font.Font;
				// Font data for the check mark font is assigned with the symbol for the current
				// state before it is read back.
				ParentReport?.AssignFontData(CheckMark.Font, GetCheckMarkSymbol(CheckState));
				textStyle.FontData = CheckMark.Font._fontData?.Data;
				m_CheckMarkStyleCache.BuildStyle(textStyle);
			}
			symbol.RenderObject.Style.Parents = m_CheckMarkStyleCache.Style;

			symbol.SplitHorzBehavior = SplitBehavior.Never;
			symbol.SplitVertBehavior = SplitBehavior.Never;

			string checkMarkDingbat = GetCheckMarkSymbol(CheckState);
			symbol.RenderObject.SetValue(null, checkMarkDingbat, string.Empty);

			return symbol;
		}

		/// <exclude/>
		[SC::EditorBrowsable(SC::EditorBrowsableState.Never)]
		public void GetBounds(Size checkMarkSize, Rect bounds, double spacing, ref Rect checkMarkBounds, ref Rect textBounds)
		{
			// The mark is clamped so it never exceeds the area. Example: a 300×600 mark in a
			// 2000×500 area becomes 300×500.
			checkMarkSize = new Size(Math.Min(checkMarkSize.Width, bounds.Width), Math.Min(checkMarkSize.Height, bounds.Height));
			checkMarkBounds = C1.Document.Utils.ZeroRect;
			textBounds = C1.Document.Utils.ZeroRect;

			var alignment = m_CheckAlign;
			// In right-to-left layout the Left and Right alignments swap, so the mark moves to the
			// reading-start side. Center alignments are not changed.
			if (ActualRightToLeft)
			{
				switch (alignment)
				{
					case PictureAlignEnum.LeftTop:
						alignment = PictureAlignEnum.RightTop;
						break;
					case PictureAlignEnum.LeftMiddle:
						alignment = PictureAlignEnum.RightMiddle;
						break;
					case PictureAlignEnum.LeftBottom:
						alignment = PictureAlignEnum.RightBottom;
						break;
					case PictureAlignEnum.RightTop:
						alignment = PictureAlignEnum.LeftTop;
						break;
					case PictureAlignEnum.RightMiddle:
						alignment = PictureAlignEnum.LeftMiddle;
						break;
					case PictureAlignEnum.RightBottom:
						alignment = PictureAlignEnum.LeftBottom;
						break;
				}
			}

			double captionMaxWidth = 0;
			double captionMaxHeight = 0;
			switch (alignment)
			{
				case PictureAlignEnum.LeftTop:
					{
						// For left alignments the mark takes a full-height column at the left, and
						// its vertical position comes from the mark style's alignment. Example: in
						// a 2000×500 area with a 300-wide mark and spacing 36, the text starts at
						// x=336 with width 1664.
						checkMarkBounds.X = bounds.X;
						checkMarkBounds.Y = bounds.Y;
						checkMarkBounds.Width = checkMarkSize.Width;
						checkMarkBounds.Height = bounds.Height;
						textBounds.X = bounds.X + checkMarkSize.Width + spacing;
						textBounds.Y = bounds.Y;
						captionMaxWidth = bounds.Width - checkMarkSize.Width - spacing;
						captionMaxHeight = bounds.Height;
					}
					break;
				case PictureAlignEnum.LeftBottom:
					{
						checkMarkBounds.X = bounds.X;
						checkMarkBounds.Y = bounds.Y;
						checkMarkBounds.Width = checkMarkSize.Width;
						checkMarkBounds.Height = bounds.Height;
						textBounds.X = bounds.X + checkMarkSize.Width + spacing;
						textBounds.Y = bounds.Y;
						captionMaxWidth = bounds.Width - checkMarkSize.Width - spacing;
						captionMaxHeight = bounds.Height;
					}
					break;
				case PictureAlignEnum.LeftMiddle:
					{
						checkMarkBounds.X = bounds.X;
						checkMarkBounds.Y = bounds.Y;
						checkMarkBounds.Width = checkMarkSize.Width;
						checkMarkBounds.Height = bounds.Height;
						textBounds.X = bounds.X + checkMarkSize.Width + spacing;
						textBounds.Y = bounds.Y;
						captionMaxWidth = bounds.Width - checkMarkSize.Width - spacing;
						captionMaxHeight = bounds.Height;
					}
					break;
				case PictureAlignEnum.CenterTop:
					{
						// The mark takes a full-width strip at the top, and the caption starts
						// below it after the spacing.
						checkMarkBounds.X = bounds.X;
						checkMarkBounds.Y = bounds.Y;
						checkMarkBounds.Width = bounds.Width;
						checkMarkBounds.Height = checkMarkSize.Height;
						textBounds.X = bounds.X;
						textBounds.Y = bounds.Y + checkMarkSize.Height + spacing;
						captionMaxWidth = bounds.Width;
						captionMaxHeight = bounds.Height - checkMarkSize.Height - spacing;
					}
					break;
				case PictureAlignEnum.CenterMiddle:
					{
						// With CenterMiddle the mark and caption share the whole area and overlap.
						checkMarkBounds = textBounds = bounds;
						captionMaxWidth = bounds.Width;
						captionMaxHeight = bounds.Height;
					}
					break;
				case PictureAlignEnum.CenterBottom:
					{
						checkMarkBounds.X = bounds.X;
						// The mark sits at the bottom of the area, and the caption starts at the
						// top with its height reduced by the mark and the spacing.
						checkMarkBounds.Y = bounds.Bottom - checkMarkSize.Height;
						checkMarkBounds.Width = bounds.Width;
						checkMarkBounds.Height = checkMarkSize.Height;
						textBounds.X = bounds.X;
						textBounds.Y = bounds.Y;
						captionMaxWidth = bounds.Width;
						captionMaxHeight = bounds.Height - checkMarkSize.Height - spacing;
					}
					break;
				case PictureAlignEnum.RightTop:
					{
						// The mark's column is at the right edge, and the caption starts at the
						// left with its width reduced by the mark and the spacing.
						checkMarkBounds.X = bounds.Right - checkMarkSize.Width;
						checkMarkBounds.Y = bounds.Y;
						checkMarkBounds.Width = checkMarkSize.Width;
						checkMarkBounds.Height = bounds.Height;
						textBounds.X = bounds.X;
						textBounds.Y = bounds.Y;
						captionMaxWidth = bounds.Width - checkMarkSize.Width - spacing;
						captionMaxHeight = bounds.Height;
					}
					break;
				case PictureAlignEnum.RightBottom:
					{
						checkMarkBounds.X = bounds.Right - checkMarkSize.Width;
						checkMarkBounds.Y = bounds.Y;
						checkMarkBounds.Width = checkMarkSize.Width;
						checkMarkBounds.Height = bounds.Height;
						textBounds.X = bounds.X;
						textBounds.Y = bounds.Y;
						captionMaxWidth = bounds.Width - checkMarkSize.Width - spacing;
						captionMaxHeight = bounds.Height;
					}
					break;
				case PictureAlignEnum.RightMiddle:
					{
						checkMarkBounds.X = bounds.Right - checkMarkSize.Width;
						checkMarkBounds.Y = bounds.Y;
						checkMarkBounds.Width = checkMarkSize.Width;
						checkMarkBounds.Height = bounds.Height;
						textBounds.X = bounds.X;
						textBounds.Y = bounds.Y;
						captionMaxWidth = bounds.Width - checkMarkSize.Width - spacing;
						captionMaxHeight = bounds.Height;
					}
					break;
			}
			// The caption size is clamped at zero, because a mark plus spacing wider or taller
			// than the area would otherwise give a negative size.
			textBounds.Width = captionMaxWidth < 0 ? 0 : captionMaxWidth;
			textBounds.Height = captionMaxHeight < 0 ? 0 : captionMaxHeight;
		}

		/// <exclude/>
		protected override void InternalRefreshBrick(FieldBrickBase brick)
		{
			// Rebuilds the box style only when it was cleared, for example by ResetStyle, and
			// reattaches it to the existing brick.
			if (m_StyleCache.Style == null)
			{
				CalculateBoxStyle();
				brick.RenderObject.Style.Parents = m_StyleCache.Style;
			}
		}

		/// <exclude/>
		protected internal override void ResetState()
		{
			base.ResetState();

			Text.ResetValue();
			Value.ResetValue();
			// Custom check mark images are loaded here for each run. AfterRender releases them
			// with ReleaseImages.
			m_CheckMark.LoadImages();
		}

		/// <exclude/>
		protected override double GetContentAutoHeight(double width)
		{
			double autoWidth = 0, autoHeight = 0;
			GetContentSize(width, null, out autoWidth, out autoHeight);
			// Passing the width as a fixed limit returns it unchanged, and only the height is
			// computed.
			return autoHeight;
		}

		/// <exclude/>
		protected override double GetContentAutoWidth(double height)
		{
			double autoWidth = 0, autoHeight = 0;
			GetContentSize(null, height, out autoWidth, out autoHeight);
			return autoWidth;
		}

		/// <exclude/>
		protected override void GetContentAutoSize(out double autoWidth, out double autoHeight)
		{
			GetContentSize(null, null, out autoWidth, out autoHeight);
		}

		/// <exclude/>
		public override string GetText()
		{
			// Null-conditional access, so a field without a Text value object returns null instead
			// of throwing.
			return m_Text?.ValueAsString;
		}
		#endregion ** rendering

		/// <exclude/>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);

			CheckBoxField src = source as CheckBoxField;
			if (src == null)
				return;

			// The values are copied into the existing objects, and ThreeState and CheckAlign are
			// written to their fields directly, so the property setters' notifications do not run.
			Value.AssignFrom(src.m_Value);
			m_ThreeState = src.m_ThreeState;
			Text.AssignFrom(src.m_Text);
			CheckMark.AssignFrom(src.m_CheckMark);
			m_CheckAlign = src.m_CheckAlign;
		}
	}
}
