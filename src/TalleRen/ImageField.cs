/*
 * ImageField is a report field that shows one picture, held in a PictureHolder built from whatever
 * object is assigned to Picture. At render time InternalBuildBrick creates an ImageBrick with a
 * RenderImage and its fragment and hangs both under the subsection. It gives them a style that the
 * field's cache builds from the base style key plus PictureAlign and PictureScale. It then
 * evaluates the holder to fill in an image name or an image. AfterRender resets the holder's
 * parsed image, auto-sizing evaluates the same holder to measure the picture, and the shared
 * ImagePropsTable reads and writes the three picture properties.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using C1.Document;
using C1.Document.Serialization;
using C1.Document.Util;

namespace TalleRen
{
#pragma warning disable 1591

	/// <summary>
	/// The field class that can be used to display image(s).
	/// </summary>
	public class ImageField : FieldBase
	{
		/// <summary>
		/// One table serves every ImageField; GetPropsTable returns this instance rather than
		/// building one per field.
		/// </summary>
		private static readonly ImagePropsTable s_Props = new ImagePropsTable();
		private const PictureAlignEnum s_defPictureAlign = PictureAlignEnum.LeftTop;
		private const PictureScaleEnum s_defPictureScale = PictureScaleEnum.Clip;
		/// <summary>
		/// Stays null until a picture is assigned or read; with no picture the brick gets no image
		/// and auto-size measures zero.
		/// </summary>
		private PictureHolder m_Picture;
		private PictureAlignEnum m_PictureAlign;
		private PictureScaleEnum m_PictureScale;

		/// <summary>
		/// The key holds the base field style settings plus Align and Scale, so fields that differ
		/// only in picture alignment or scaling get different styles from m_StyleCache.
		/// </summary>
		private void BuildStyle()
		{
			ImageStyleKey styleKey = new ImageStyleKey();
			BuildStyleKey(styleKey);
			styleKey.Align = PictureAlign;
			styleKey.Scale = PictureScale;
			m_StyleCache.BuildStyle(styleKey);
		}

		protected PictureHolder PictureHolder
		{
			get
			{
				return m_Picture;
			}
			set
			{
				m_Picture = value;
			}
		}

		protected internal override void AfterRender()
		{
			base.AfterRender();

			if (m_Picture != null)
			{
				m_Picture.ResetParsedImage();
			}
		}

		/// <summary>
		/// The render object and fragment are added to the subsection's child lists before the
		/// style is set. The style is built only when the cache holds none, which the align and
		/// scale setters bring about through ResetStyle.
		/// </summary>
		protected override Rendering.FieldBrickBase InternalBuildBrick(Rendering.SubSectionBrick subSectionBrick)
		{
			Rendering.ImageBrick brick = new Rendering.ImageBrick(this);

			brick.RenderObject = new RenderImage();
			brick.RenderFragment = new RenderImageFragment(brick.RenderObject);

			subSectionBrick.RenderObject.ChildObjects.Add(brick.RenderObject);
			subSectionBrick.RenderFragment.ChildFragments.Add(brick.RenderFragment);

			brick.SplitHorzBehavior = SplitHorzBehavior;
			brick.SplitVertBehavior = SplitVertBehavior;

			if (m_StyleCache.Style == null)
				BuildStyle();
			brick.RenderObject.Style.Parents = m_StyleCache.Style;

			// With PictureScale set to Hide the holder is not evaluated and the brick carries no
			// image at all.
			if (m_Picture != null && PictureScale != PictureScaleEnum.Hide)
			{
				// The holder is evaluated again for every brick, using the report and its render
				// document dictionary, so ParentReport and its RenderDocument must be set.
				m_Picture.CalculateValue(ParentReport, ParentReport.RenderDocument.Dictionary);

				// A non-empty ImageName wins; Image is used only when there is no name.
				if (!string.IsNullOrEmpty(m_Picture.ImageName))
				{
					brick.RenderObject.ImageName = m_Picture.ImageName;
				}
				else if (m_Picture.Image != null)
				{
					brick.RenderObject.Image = m_Picture.Image;
				}
			}

			brick.Bounds = m_RenderBounds;

			return brick;
		}

		protected override void InternalRefreshBrick(Rendering.FieldBrickBase brick)
		{
			// A refresh does nothing unless the cached style has been cleared since the brick was
			// built.
			if (m_StyleCache.Style == null)
			{
				BuildStyle();
				brick.RenderObject.Style.Parents = m_StyleCache.Style;
			}
		}

		protected override double GetContentAutoHeight(double width)
		{
			double dWidth;
			double dHeight;

			DoGetAutoSize(width, null, out dWidth, out dHeight);

			return dHeight;
		}

		protected override double GetContentAutoWidth(double height)
		{
			double dWidth;
			double dHeight;

			DoGetAutoSize(null, height, out dWidth, out dHeight);

			return dWidth;
		}

		protected override void GetContentAutoSize(out double autoWidth, out double autoHeight)
		{
			DoGetAutoSize(null, null, out autoWidth, out autoHeight);
		}

		/// <summary>
		/// A dimension that is passed in is returned as it is, and the picture is evaluated only
		/// when at least one dimension is null. For example, width 200, height null and a 50x80
		/// image give 200 by 80, because the image is not scaled to fit. With no picture, or with
		/// no Image after evaluation, the missing dimensions are zero.
		/// </summary>
		private void DoGetAutoSize(double? width, double? height,
			out double autoWidth, out double autoHeight)
		{
			C1.Interop.Size imageSize = C1.Document.Utils.ZeroSize;

			if (!width.HasValue || !height.HasValue)
			{
				if (m_Picture != null)
				{
					m_Picture.CalculateValue(ParentReport, ParentReport.RenderDocument.Dictionary);

					if (m_Picture.Image != null)
					{
						imageSize = Utils.GetImageSize(m_Picture.Image);
					}
				}
			}

			autoWidth = width.HasValue ? width.Value : imageSize.Width;
			autoHeight = height.HasValue ? height.Value : imageSize.Height;
		}

		private bool ShouldSerializePicture()
		{
			return m_Picture != null && m_Picture.ShouldSerialize();
		}

		private void Reset()
		{
			m_Picture = null;
		}

		protected override IC1PropsTable GetPropsTable()
		{
			return s_Props;
		}

		/// <summary>
		/// Gets or sets the picture to display in the field. 
		/// </summary>
		[C1Category("Image")]
		[C1Description("ImageField.Picture", "The static or databound picture to display in the field.")]
		public virtual object Picture
		{
			get
			{
				return m_Picture;
			}
			set
			{
				// Assigning a value the holder already represents raises no change notification.
				// The getter then returns the holder, not the object that was passed in.
				if (PictureHolder.IsSameAs(m_Picture, value))
				{
					return;
				}
				// The report's actual base path is handed to FromObject along with the new value.
				m_Picture = PictureHolder.FromObject(value, FlexReport.GetActualBasePath(ParentReport));
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how to align picture in the field.
		/// </summary>
		[C1Category("Image")]
		[C1Description("ImageField.PictureAlign", "Determines how image is aligned within the field.")]
		[DefaultValue(s_defPictureAlign)]
		public PictureAlignEnum PictureAlign
		{
			get
			{ 
				return m_PictureAlign; 
			}
			set
			{
				// Align and scale feed the style key, so a change calls ResetStyle before
				// notifying.
				if (m_PictureAlign == value)
				{
					return;
				}
				m_PictureAlign = value;
				ResetStyle();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how to scale picture in the field.
		/// </summary>
		[C1Category("Image")]
		[C1Description("ImageField.PictureScale", "Determines how image is scaled within the field.")]
		[DefaultValue(s_defPictureScale)]
		public PictureScaleEnum PictureScale
		{
			get
			{ 
				return m_PictureScale;
			}
			set
			{
				if (m_PictureScale == value)
				{
					return;
				}
				m_PictureScale = value;
				ResetStyle();
				OnPropertyChanged();
			}
		}

		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);

			ImageField src = source as ImageField;

			// Align and scale are copied into the fields directly, so the setters' ResetStyle and
			// OnPropertyChanged do not run here.
			PictureHolder.Assign(ref m_Picture, src.m_Picture);
			m_PictureAlign = src.m_PictureAlign;
			m_PictureScale = src.m_PictureScale;
		}

		private class ImagePropsTable : PropsTable<ImageField>
		{
			private const string c_sPicture = "Picture";
			private const string c_sPictureAlign = "PictureAlign";
			private const string c_sPictureScale = "PictureScale";

			/// <summary>
			/// Align and scale are written with their defaults through WriteEnum. The picture is
			/// written only when ShouldSerializePicture holds, and reading it always replaces
			/// m_Picture with a new holder.
			/// </summary>
			public ImagePropsTable()
			{
				RegisterProp(c_sPictureAlign,
					(w, o) =>
					{
						w.WriteEnum(c_sPictureAlign, o.m_PictureAlign, s_defPictureAlign);
					},
					(r, o) =>
					{
						o.m_PictureAlign = r.ReadEnum<PictureAlignEnum>();
					}
				);

				RegisterProp(c_sPictureScale,
					(w, o) =>
					{
						w.WriteEnum(c_sPictureScale, o.m_PictureScale, s_defPictureScale);
					},
					(r, o) =>
					{
						o.m_PictureScale = r.ReadEnum<PictureScaleEnum>();
					}
				);

				RegisterProp(c_sPicture,
					(w, o) =>
					{
						if (o.ShouldSerializePicture())
						{
							w.WriteObject(c_sPicture, o.m_Picture);
						}
					},
					(r, o) =>
					{
						o.m_Picture = new PictureHolder();
						r.ReadObject(o.m_Picture);
					}
				);
			}
		}

		internal class ImageStyleKey : FieldBase.StyleKey
		{
			public PictureAlignEnum Align;
			public PictureScaleEnum Scale;
			public override void BuildStyle(Style obj)
			{
				base.BuildStyle(obj);

				// Scale and Align are merged into the single ImageAlign value that the style
				// carries.
				ImageAlign align = Utils.PicturePropsToImageAlign(Scale, Align);
				obj.ImageAlign = align;
			}

			public override bool Equals(object obj)
			{
				ImageStyleKey key = obj as ImageStyleKey;
				if (key == null)
				{ 
					return false;
				}
				return base.Equals(obj)
					&& Align == key.Align
					&& Scale == key.Scale;
			}

			/// <summary>
			/// The enum values are XORed into the base hash; keys that are equal by Equals have the
			/// same fields and so the same hash.
			/// </summary>
			public override int GetHashCode()
			{
				return base.GetHashCode()
					^ (int)Align
					^ (int)Scale;
			}
		}
	}

#pragma warning restore 1591
}
