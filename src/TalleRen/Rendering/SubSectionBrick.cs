using System;
using System.Collections.Generic;
using System.Linq;
using C1.Document;

namespace TalleRen.Rendering
{
	/// <summary>
	/// Represents a <see cref="TalleRen.Rendering.BrickBase"/> created for rendering a single 
	/// instance of a <see cref="TalleRen.SubSection"/>.
	/// </summary>
	public class SubSectionBrick : ContainerBrickBase
	{
		private const int FLAG_PRINT_AT_PAGE_BOTTOM = 4;

		/// <summary>
		/// Instance of <see cref="TalleRen.SubSection"/> that this <see cref="TalleRen.Rendering.SubSectionBrick"/> represents.
		/// </summary>
		public SubSection SubSection;
		private BrickCollection<FieldBrickBase> _fields;
		
		/// <summary>
		/// Flag describing how page contents should be split at pagebreak position.
		/// </summary>
		public SplitBehavior SplitBehavior;

		/// <summary>
		/// Flag describing how page height should grow/shrink accordingly to its contents.
		/// </summary>
		public GrowShrinkModeEnum GrowShrinkMode;

		/// <summary>
		/// Initializes a new instance of <see cref="TalleRen.Rendering.SubSectionBrick"/> class.
		/// </summary>
		/// <param name="subSection"><see cref="TalleRen.SubSection"/> object that is represented by
		/// a created instance of <see cref="TalleRen.Rendering.SubSectionBrick"/>.</param>
		public SubSectionBrick(SubSection subSection)
		{
			SubSection = subSection;
		}

		/// <summary>
		/// Helper class representing a split position within a <see cref="TalleRen.Rendering.SubSectionBrick"/> object.
		/// </summary>
		public class SplitPosition : SplitPositionBase
		{
			/// <summary>
			/// List of <see cref="TalleRen.Rendering.FieldBrick"/> objects (being a part of a container)
			/// that intersect with a split position.
			/// </summary>
			public Dictionary<FieldBrickBase, FieldBrickBase.FieldSplitPositionBase> FieldSplitPositions;

			public bool SplitPositionIntersectsWithFields;
		}

		private SplitPositionBase PrepareSplitPositionVH(RequestedSplitPosition rsp, SplitContext splitContext, BrickLayoutStrategy layout)
		{
			double location;
			double size;
			// If the base preparation rejects the request, no split is offered and the brick is
			// not cut at this break.
			if (!PrepareSplit(rsp, splitContext, layout.GetSplitBehavior(this), layout.GetBordersSplitMode(this), layout.GetSize(this), layout.GetNearOffset(this), layout.GetFarOffset(this), out location, out size))
				return null;

			double topBorderSize = layout.GetNearOffset(this);
			double bottomBorderSize = layout.GetFarOffset(this);
			BordersSplitMode bordersSplitMode = layout.GetBordersSplitMode(this);

			bool intersectsWithFields = false;
			Dictionary<FieldBrickBase, FieldBrickBase.FieldSplitPositionBase> fieldSplitPositions = null;
			double fixConst = 0;
			double minDeltaPos = size;
			if (HasFields)
			{
				bool onAllFields = false;
				fieldSplitPositions = new Dictionary<FieldBrickBase, FieldBrickBase.FieldSplitPositionBase>();
				fieldSplitPositions.Clear();

				double? newFragmentSize = null;

				double? minPosSplitIsNotAllowed = size;
				intersectsWithFields = false;
				foreach (var field in Fields)
				{
					double top = layout.GetNearEdge(field);
					double bottom = layout.GetFarEdge(field);

					double deltaPos;
					// Tracks the field edge that lies above the split and closest to it, as a
					// fallback split point. For example, with size 100 and field edges at 80 and
					// 95, minDeltaPos becomes 5 and the fallback becomes 95.
					deltaPos = size - bottom;
					if (deltaPos > 0 && deltaPos < minDeltaPos)
					{
						minDeltaPos = deltaPos;
						minPosSplitIsNotAllowed = bottom;
					}

					deltaPos = size - top;
					if (deltaPos > 0 && deltaPos < minDeltaPos)
					{
						minDeltaPos = deltaPos;
						minPosSplitIsNotAllowed = top;
					}


					// A field that ends at or above the split stays whole in the first piece. It
					// also counts as content for the first piece.
					if (FloatComparison.GreaterOrEqual(size, bottom))
					{
						onAllFields = true;
						continue;
					}

					// A field that starts at or below the split moves whole to the next piece, so
					// it needs no split position.
					if (FloatComparison.LessOrEqual(size, top))
					{
						continue;
					}

					// From here on the field crosses the split. Its own requested position is
					// measured from the field's top.
					intersectsWithFields = true;
					RequestedSplitPosition fieldRsp = new RequestedSplitPosition
					{
						Position = size - top,
						Break = rsp.Break,
						AfterPosition = rsp.AfterPosition
					};
					// When borders are split, the bottom border size is taken off the field's
					// allowed space after the split.
					if (bordersSplitMode != BordersSplitMode.None)
						fieldRsp.AfterPosition -= bottomBorderSize;

					// Only one entry is recorded per field; the dictionary throws if a field is
					// added twice.
					if (layout.ComputeSplitPosition(field, fieldRsp, splitContext) is FieldBrickBase.FieldSplitPositionBase splitPosition)
					{
						onAllFields = true;
						fieldSplitPositions.Add(field, splitPosition);
						if (newFragmentSize != null)
							newFragmentSize = Math.Max(newFragmentSize.Value, top + splitPosition.NewFragmentSize);
						else
							newFragmentSize = top + splitPosition.NewFragmentSize;

						continue;
					}

					// This field refused to split, so the fallback may drop to its top to push the
					// whole field to the next piece.
					if (minPosSplitIsNotAllowed != null)
						minPosSplitIsNotAllowed = Math.Min(minPosSplitIsNotAllowed.Value, top);
					else
						minPosSplitIsNotAllowed = top;
				}

				// No crossing field could be split, so the split moves to the fallback edge.
				if (fieldSplitPositions.Count == 0)
				{
					if (minPosSplitIsNotAllowed != null)
					{
						// A forced break keeps the requested position even though fields cross it.
						if (rsp.Break != null)
							return new SplitPosition { Position = rsp.Position, FieldSplitPositions = fieldSplitPositions, SplitPositionIntersectsWithFields = intersectsWithFields };

						// A fallback at zero or above would leave an empty first piece, so no
						// split is offered.
						if (FloatComparison.LessOrEqual(minPosSplitIsNotAllowed.Value, 0))
							return null;

						// With split borders, a fallback inside the bottom border area would leave
						// no content, so no split is offered.
						if (bordersSplitMode != BordersSplitMode.None && FloatComparison.LessOrEqual(minPosSplitIsNotAllowed.Value, bottomBorderSize))
							return null;

						size = minPosSplitIsNotAllowed.Value;
					}
				}

				// For the horizontal strategy, the first piece must hold at least one field or
				// field fragment, otherwise no split is offered.
				if (ReferenceEquals(layout, BrickLayoutStrategy.Horizontal) && !onAllFields)
					return null;

				if (newFragmentSize != null)
				{
					// The split is pulled up to the deepest fragment end, but never above the
					// bottom of a field that stays whole. For example, with size 100, fragments
					// ending at 90 and a whole field ending at 95, the size becomes 95.
					if (FloatComparison.LessThan(newFragmentSize.Value, size))
					{
						foreach (var field in Fields)
						{
							double bottom = layout.GetFarEdge(field);

							if (FloatComparison.GreaterOrEqual(size, bottom))
							{
								if (FloatComparison.LessThan(newFragmentSize.Value, bottom))
								{
									// A forced break cannot accept moving the split to a whole
									// field's bottom, so no split is offered.
									if (rsp.Break != null)
										return null;

									newFragmentSize = bottom;
								}
							}
						}

						size = newFragmentSize.Value;
					}
				}
			}

			if (intersectsWithFields)
			{
				var changed = false;
				foreach (var field in Fields)
				{
					double top = layout.GetNearEdge(field);
					double bottom = layout.GetFarEdge(field);

					if (FloatComparison.LessOrEqual(size, bottom))
					{
						if (field.SplitVertBehavior != SplitBehavior.KeepTogether || splitContext.IsKeepTogetherIgnored(field.RenderObject))
							field.Y += fixConst;
					}
				}

				if (changed)
				{
					Height += fixConst;
				}
			}

			// The returned position includes the leading space again, because size was measured
			// from the content start.
			var newPosition = size + topBorderSize;
			return createSplitPosition(newPosition, fieldSplitPositions, intersectsWithFields);
		}

		/// <summary>
		/// Helper structure describing a distance between 2 <see cref="TalleRen.Rendering.FieldBrickBase"/> objects.
		/// </summary>
		private struct FieldOffset
		{
			public FieldBrickBase Field;
			public double Offset;
		}

		private void performPreRest(List<FieldBrickBase> preRestFields, BrickLayoutStrategy layout)
		{
			foreach (var field in preRestFields)
			{
				var alignment = layout.GetFieldAnchor(field);
				if (alignment == AnchorEnum.Bottom)
				{
					// A bottom-anchored field is placed so that it ends at the parent's extent
					// less its field height and spacing.
					layout.SetPosition(field, layout.GetClientSize(field.Parent) - layout.GetFieldBottomAnchorOffset(field) -
											 layout.GetSize(field));
				}
				else if (alignment == AnchorEnum.TopAndBottom)
				{
					layout.SetSize(field, layout.GetClientSize(field.Parent) - layout.GetFieldBottomAnchorOffset(field) - layout.GetNearEdge(field));
				}
			}
		}

		private BrickBase PerformSplit(SplitPositionBase splitPositionBase, BrickLayoutStrategy layout)
		{
			// This cast assumes the position came from PrepareSplitPositionVH on this brick type.
			var sp = (SplitPosition)splitPositionBase;

			// The new brick becomes the first piece and this brick keeps the remainder. It copies
			// the layout settings but starts with no fields.
			var brick = new SubSectionBrick(SubSection)
			{
				RenderObject = RenderObject,
				RenderFragment = new RenderAreaFragment(RenderObject),
				GrowShrinkMode = this.GrowShrinkMode,
				SplitBehavior = this.SplitBehavior,
				PrintAtPageBottom = PrintAtPageBottom,
				ForcePageBreak = ForcePageBreak
			};
			layout.SetFirstPieceVisible(brick, layout.IsFirstPieceVisible(this));
			layout.SetLastPieceVisible(brick, layout.IsLastPieceVisible(this));

			brick.Bounds = layout.GetSplitBounds(this, splitPositionBase);

			// With no crossing fields, this brick's extent is set directly from the split height.
			// Otherwise it is recomputed later from the field gaps.
			if (!sp.SplitPositionIntersectsWithFields)
				layout.SetSize(this, layout.GetRemainderSize(this, splitPositionBase));

			if (HasFields)
			{
				// preRespect LeftRight/TopBottom attributes 
				var preRestFields = new List<FieldBrickBase>();

				Dictionary<FieldBrickBase, List<FieldOffset>> distances = null;
				List<FieldOffset> rightFieldsDistances = null;
				if (sp.SplitPositionIntersectsWithFields)
				{
					// Gaps are recorded before any field moves, so the spacing can be restored in
					// the remainder.
					double height = layout.GetClientSize(this);

					distances = new Dictionary<FieldBrickBase, List<FieldOffset>>();
					rightFieldsDistances = new List<FieldOffset>();

					for (int i = 0; i < Fields.Count; i++)
					{
						var upperField = Fields[i];
						var distancesOfUpperField = new List<FieldOffset>();
						distances.Add(upperField, distancesOfUpperField);

						for (int j = 0; j < Fields.Count; j++)
						{
							var lowerField = Fields[j];
							if (ReferenceEquals(upperField, lowerField))
								continue;

							double upperFieldH = layout.GetFarEdge(lowerField);
							double lowerFieldH = layout.GetNearEdge(upperField);
							// This keeps pairs where the other field ends at or above this field's
							// top. Offset is the gap between them.
							if (!FloatComparison.GreaterThan(upperFieldH, lowerFieldH))
							{
								if (GrowShrinkMode != GrowShrinkModeEnum.None || layout.Peer.CanMergeWith(upperField, lowerField))
								{
									// Gaps are only kept if the section can grow or shrink, or if
									// the peer allows merging.
									distancesOfUpperField.Add(new FieldOffset { Field = lowerField, Offset = lowerFieldH - upperFieldH });
								}
							}
						}

						double currentFieldH = layout.GetFarEdge(upperField);
						// This records the gap from the field's bottom to the brick's extent, so
						// trailing space is kept.
						rightFieldsDistances.Add(new FieldOffset { Field = upperField, Offset = height - currentFieldH });
					}
				}

				//and split the fields
				var splitPos = sp.Position - layout.GetNearOffset(this);

				for (int i = 0; i < _fields.Count; )
				{
					var field = _fields[i];
					double bottomField = layout.GetFarEdge(field);
					double topField = layout.GetNearEdge(field);

					// Fields that end before the split move to the first piece, together with
					// their render fragments.
					if (FloatComparison.LessOrEqual(bottomField, splitPos))
					{
						// The index is not advanced after a removal, because the next field has
						// shifted into slot i.
						_fields.RemoveAt(i);
						field.RenderFragment.ParentFragment.ChildFragments.Remove(field.RenderFragment);
						brick.Fields.Add(field);
						field.Parent = brick;
						brick.RenderFragment.ChildFragments.Add(field.RenderFragment);
						continue;
					}

					if (FloatComparison.GreaterOrEqual(topField, splitPos))
					{
						// Fields that lie wholly after the split shift up by splitPos. For
						// example, a top of 120 with splitPos 100 gives 20.
						var newBottom = topField - splitPos;
						layout.SetPosition(field, newBottom);
						++i;
						continue;
					}

					FieldBrickBase.FieldSplitPositionBase sizePos = null;
					//For each field the split result could be checked: some of the fields could split to [1,3] while another to [2,Int.Max]
					if (sp.FieldSplitPositions != null && sp.FieldSplitPositions.TryGetValue(field, out sizePos))
					{
						// The split-off part goes to the first piece at the field's old top. The
						// remainder starts at 0 in this brick.
						var newFieldPart = (FieldBrickBase)layout.SplitBrickAt(field, sizePos);
						brick.Fields.Add(newFieldPart);
						newFieldPart.Parent = brick;
						brick.RenderFragment.ChildFragments.Add(newFieldPart.RenderFragment);

						layout.SetPosition(newFieldPart, topField);
						layout.SetPosition(field, 0);
						// Anchored fields are repositioned only after the remainder's extent is
						// final.
						if (layout.GetFieldAnchor(field) != AnchorEnum.None)
						{
							preRestFields.Add(field);
							preRestFields.Add(newFieldPart);
						}

						++i;
					}
					else
					{
						//this field does not create any fragment and should be added
						//to the next page, so it's position should be zeroed
						layout.SetPosition(field, 0);
						++i;
					}
				}

				if (sp.SplitPositionIntersectsWithFields)
				{
					// Each remaining field is pushed down to keep its recorded gap below the
					// fields above it that also remained here.
					foreach (var field in Fields)
					{
						List<FieldOffset> distancesOfUpperField;
						if (distances.TryGetValue(field, out distancesOfUpperField))
						{
							double? growDistanceH = null;
							foreach (var pair in distancesOfUpperField)
							{
								if (ReferenceEquals(pair.Field.Parent, this))
								{
									var hNew = layout.GetFarEdge(pair.Field) + pair.Offset;
									if (growDistanceH != null)
										growDistanceH = Math.Max(growDistanceH.Value, hNew);
									else
										growDistanceH = hNew;
								}
							}

							if (growDistanceH != null)
							{
								layout.SetPosition(field, growDistanceH.Value);
							}
						}
					}

					// The remainder's extent is the largest remaining field bottom plus that
					// field's recorded trailing gap.
					double? growDistance = null;
					foreach (var pair in rightFieldsDistances)
					{
						if (ReferenceEquals(pair.Field.Parent, this))
						{
							var hNew = layout.GetFarEdge(pair.Field) + pair.Offset;
							if (growDistance != null)
								growDistance = Math.Max(growDistance.Value, hNew);
							else
								growDistance = hNew;
						}
					}

					layout.SetSize(this, growDistance.Value);

					// Anchors run last, because they depend on the parent extent that was just
					// set.
					performPreRest(preRestFields, layout);
				}

				// The two pieces are joined at the cut, so the first piece's end and the
				// remainder's start are marked as not visible.
				layout.SetLastPieceVisible(brick, false);
				layout.SetFirstPieceVisible(this, false);
			}

			return brick;
		}
		/// <summary>
		/// Performs a vertical split of <see cref="TalleRen.Rendering.SubSectionBrick"/> object.
		/// Created split piece is returned as a result value.
		/// </summary>
		/// <param name="sp">Split position.</param>
		/// <returns>Created split piece as a <see cref="TalleRen.Rendering.BrickBase"/> object. </returns>
		protected override BrickBase VSplitInt(SplitPositionBase sp)
		{
			// Vertical splits use the flow strategy and horizontal splits use the section
			// strategy. The same code serves both.
			return PerformSplit(sp, BrickLayoutStrategy.Vertical);

		}

		protected override BrickBase HSplitInt(SplitPositionBase sp)
		{
			return PerformSplit(sp, BrickLayoutStrategy.Horizontal);

		}

		/// <summary>
		/// Creates a copy of a given <see cref="TalleRen.Rendering.SubSectionBrick"/> object.
		/// </summary>
		/// <returns>Created copy.</returns>
		public override BrickBase CreateSame()
		{
			return new SubSectionBrick(SubSection);
		}
		/// <summary>
		/// Copies properties from the source object.
		/// </summary>
		/// <param name="source">Source object.</param>
		public override void AssignFrom(BrickBase source)
		{
			base.AssignFrom(source);
			var ssb = source as SubSectionBrick;
			if (ssb != null)
			{
				// The field collection is cloned for this brick, so copies do not share one list.
				_fields = ssb._fields != null ? ssb._fields.Clone(this) : null;
				SplitBehavior = ssb.SplitBehavior;
				GrowShrinkMode = ssb.GrowShrinkMode;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="TalleRen.Rendering.SubSectionBrick"/> has any fields.
		/// </summary>
		public bool HasFields { get { return _fields != null && _fields.Count > 0; } }
		/// <summary>
		/// Gets the collection of <see cref="TalleRen.Rendering.FieldBrick"/> objects contained within this <see cref="TalleRen.Rendering.SubSectionBrick"/>.
		/// </summary>
		public BrickCollection<FieldBrickBase> Fields
		{
			get
			{
				// The collection is created on first access. HasFields checks the field directly
				// to avoid creating it.
				if (_fields == null) _fields = new BrickCollection<FieldBrickBase>();
				return _fields;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this brick has children, i.e. <c>Children</c> property contains at least one item.
		/// </summary>
		public override bool HasChildren { get { return HasFields; } }
		
		/// <summary>
		/// Gets all direct <see cref="BrickBase"/> children of this brick.
		/// </summary>
		public override IList<BrickBase> Children
		{
			get
			{
				return Fields;
			}
		}

		// overrides

		/// <summary>
		/// Responsible for building of breaks for this <see cref="TalleRen.Rendering.BrickBase"/> object.
		/// </summary>
		/// <param name="report">Report containing this <see cref="TalleRen.Rendering.BrickBase"/>.</param>
		/// <param name="breaks"><see cref="TalleRen.Rendering.Breaks"/> collection to be filled with break positions.</param>
		/// <param name="topParentHeight">Height of a parent element.</param>
		/// <param name="offset">Height offset of this <see cref="TalleRen.Rendering.BrickBase"/>
		/// from the parent <see cref="TalleRen.Rendering.BrickBase"/>.</param>
		/// <param name="parentTopBound">Top border of the parent element.</param>
		/// <param name="parentBottomBound">Bottom border of the parent element.</param>
		public override void VBuildBreaks(FlexReport report, Breaks breaks, double topParentHeight, double offset, double parentTopBound, double parentBottomBound)
		{
			if (ForcePageBreak != ForcePageBreakEnum.None)
				breaks.AddForcePageBreak(ForcePageBreak, topParentHeight, offset, parentTopBound, parentBottomBound, Height);

			if (HasFields)
				foreach (var field in Fields)
					field.VBuildBreaks(report, breaks, topParentHeight, offset + TopOffset + field.Y, parentTopBound + TopOffset, parentBottomBound - BottomOffset);
		}
		/// <summary>
		/// Finds a vertical split position for a <see cref="TalleRen.Rendering.SubSectionBrick"/> object
		/// within a given split context.
		/// </summary>
		/// <param name="rsp">Requested split position.</param>
		/// <param name="splitContext">Break coordinates context.</param>
		/// <returns><see cref="TalleRen.Rendering.SplitPositionBase"/> object as a result of a calculation.</returns>
		public override SplitPositionBase VFindSplitPosition(RequestedSplitPosition rsp, SplitContext splitContext)
		{
			return PrepareSplitPositionVH(rsp, splitContext, BrickLayoutStrategy.Vertical);
		}

		public override SplitPositionBase HFindSplitPosition(RequestedSplitPosition rsp, SplitContext splitContext)
		{
			return PrepareSplitPositionVH(rsp,  splitContext, BrickLayoutStrategy.Horizontal);
		}

		// private

		private SplitPosition createSplitPosition(double position, Dictionary<FieldBrickBase, FieldBrickBase.FieldSplitPositionBase> fieldSplitPositions, bool intersectsWithFields)
		{
			return new SplitPosition()
			{
				Position = position,
				FieldSplitPositions = fieldSplitPositions,
				SplitPositionIntersectsWithFields = intersectsWithFields,
			};
		}

		/// <summary>
		/// Gets or sets a value indicating whether to print the page at the bottom of a report.
		/// </summary>
		public bool PrintAtPageBottom
		{
			get { return GetFlag(FLAG_PRINT_AT_PAGE_BOTTOM); }
			set { SetFlag(FLAG_PRINT_AT_PAGE_BOTTOM, value); }
		}
	}
}
