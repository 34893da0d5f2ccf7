/*
 * Wraps a render area in a field brick that keeps its own collection of child bricks.
 * VFindSplitPositionContent returns null, and VSplitContent throws. The child collection is
 * created on first access to Children. AssignFrom clones the collection when the source is also an
 * area brick. Area and AreaFragment are typed casts over the base RenderObject and RenderFragment.
 */
using System;
using System.Collections.Generic;
using TalleRen;
using TalleRen.Rendering;
using C1.Document;

internal class AreaFieldBrick : FieldBrickBase
{
	public AreaFieldBrick(FieldBase field) : base(field) {}

	protected internal override FieldSplitPositionBase VFindSplitPositionContent(double position, RequestedSplitPosition rsp, SplitContext splitContext)
	{
		return null;
	}

	protected internal override FieldBrickBase VSplitContent(FieldSplitPositionBase splitPos)
	{
		throw new InvalidOperationException();
	}

	public override BrickBase CreateSame()
	{
		return new AreaFieldBrick(this.Field);
	}

	public override void AssignFrom(TalleRen.Rendering.BrickBase source)
	{
		base.AssignFrom(source);
		AreaFieldBrick src = source as AreaFieldBrick;
		if (src != null)
		{
			// A null source collection stays null; otherwise the clone takes this brick as its
			// owner.
			this.m_children = src.m_children == null ? null : src.m_children.Clone(this);
		}
	}

	public RenderArea Area
	{
		// The cast throws InvalidCastException if RenderObject holds something other than a
		// RenderArea.
		get { return (RenderArea)RenderObject; }
		set { RenderObject = value; }
	}

	public RenderAreaFragment AreaFragment
	{
		get { return (RenderAreaFragment)RenderFragment; }
		set { RenderFragment = value; }
	}

	public override bool HasChildren
	{
		// Checks the field directly so that asking does not allocate an empty collection.
		get { return m_children != null && m_children.Count > 0; }
	}

	public override IList<BrickBase> Children
	{
		get
		{
			if (m_children == null)
			{
				m_children = new BrickCollection<FieldBrickBase>();
			}
			return m_children;
		}
	}

	private BrickCollection<FieldBrickBase> m_children = null;
}
