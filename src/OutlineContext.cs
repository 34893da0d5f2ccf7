/*
 * Builds a tree of outline entries while bricks are walked, and ties each entry to a bookmark
 * anchor on a brick. BeginOutline and EndOutline move the CurrentEntry cursor down and back up the
 * tree, so they must be called in pairs. ProcessBrick first gives pending entries a target, then
 * descends into the brick's children. MasterReportContext only records targets, while RenderState
 * also turns labelled entries into document outline nodes. A field container brick carries its own
 * builder, whose top-level entries are grafted under the current entry.
 */
using C1.Document;
using TalleRen;
using TalleRen.Rendering;

internal abstract class OutlineBuilderBase
{
	public OutlineEntry RootEntry;

	public OutlineEntry CurrentEntry;

	protected abstract void ApplyLinkTarget(OutlineEntry entry, C1LinkTargetBase lt);

	protected abstract string CreateBookmarkName();

	public OutlineBuilderBase()
	{
		this.RootEntry = new OutlineEntry();
		this.CurrentEntry = this.RootEntry;
	}

	/// <summary>
	/// Reuses the render object's bookmark if it has one, or else creates one and stores it there,
	/// so repeated calls for one render object return the same anchor.
	/// </summary>
	private string GetBrickAnchor(BrickBase brick)
	{
		if (brick.RenderObject.Bookmark != null)
		{
			return brick.RenderObject.Bookmark;
		}
		string text = this.CreateBookmarkName();
		brick.RenderObject.Bookmark = text;
		return text;
	}

	/// <summary>
	/// Only the top level is reparented. Deeper entries keep their parents and just have their
	/// stored target applied again, which in RenderState creates their outline nodes.
	/// </summary>
	private void CreateOutline(OutlineEntry parent, OutlineEntryList entries, bool isBookmarks)
	{
		foreach (OutlineEntry entry in entries)
		{
			if (isBookmarks)
			{
				entry.Parent = parent;
				parent.Children.Add(entry);
			}
			this.ApplyLinkTarget(entry, entry.Target);
			if (entry.Children.Count > 0)
			{
				this.CreateOutline(entry, entry.Children, false);
			}
		}
	}

	/// <summary>
	/// The brick's own entry is opened before its children and closed after them, so the
	/// descendants' entries nest under it.
	/// </summary>
	private void CreateOutline(BrickBase brick)
	{
		if (brick.Outline != null)
		{
			this.BeginOutline(brick.Outline, new C1LinkTarget(null, this.GetBrickAnchor(brick)));
		}
		if (brick is FieldContainerBrick)
		{
			FieldContainerBrick fieldContainerBrick = (FieldContainerBrick)brick;
			// A container's outline comes from its nested builder, so its child bricks are not
			// walked.
			this.CreateOutline(this.CurrentEntry, fieldContainerBrick.MasterContext.RootEntry.Children, true);
			fieldContainerBrick.MasterContext = null;
		}
		else if (brick.HasChildren)
		{
			foreach (BrickBase child in brick.Children)
			{
				this.CreateOutline(child);
			}
		}
		if (brick.Outline != null)
		{
			this.EndOutline();
		}
	}
	/// <summary>
	/// Checks the entry itself, then its direct children from last to first, then its ancestors.
	/// With no match it returns the topmost entry, which has no Parent, so the new entry lands at
	/// the top level.
	/// </summary>
	protected OutlineEntry FindEntryByName(OutlineEntry entry, string name)
	{
		if (entry.Info != null && entry.Info.Name == name)
		{
			return entry;
		}
		for (int i = entry.Children.Count - 1; i >= 0; i--)
		{
			if (entry.Children[i].Info.Name == name)
			{
				return entry.Children[i];
			}
		}
		OutlineEntry parent;
		for (parent = entry; parent.Parent != null; parent = parent.Parent)
		{
			if (parent.Info.Name == name)
			{
				return parent;
			}
		}
		return parent;
	}


	public void BeginOutline(OutlineInfo outline, C1LinkTargetBase lt)
	{
		OutlineEntry parent;
		if (!string.IsNullOrEmpty(outline.ParentName))
		{
			parent = this.FindEntryByName(this.CurrentEntry, outline.ParentName);
		}
		else
		{
			parent = this.CurrentEntry;
		}
		OutlineEntry outlineInfoParent = new OutlineEntry();
		outlineInfoParent.Info = outline;
		outlineInfoParent.Parent = parent;
		parent.Children.Add(outlineInfoParent);
		this.ApplyLinkTarget(outlineInfoParent, lt);
		// PreviousCurrent holds the previous current entry, not the parent, so EndOutline returns there
		// even when the parent was found by name. Each Begin needs one End.
		outlineInfoParent.PreviousCurrent = this.CurrentEntry;
		this.CurrentEntry = outlineInfoParent;
	}

	public void EndOutline()
	{
		this.CurrentEntry = this.CurrentEntry.PreviousCurrent;
	}


	public void ProcessBrick(BrickBase brick)
	{
		if (this.CurrentEntry != this.RootEntry)
		{
			C1LinkTargetBase c1LinkTargetBase = null;
			// Every entry from the current one upward that has no target gets one shared anchor on
			// this brick, which is created only if needed. The walk stops at the first entry that
			// already has a target.
			for (OutlineEntry entry = this.CurrentEntry; entry != null; entry = entry.Parent)
			{
				if (entry.Target != null)
				{
					break;
				}
				if (c1LinkTargetBase == null)
				{
					c1LinkTargetBase = new C1LinkTarget(null, this.GetBrickAnchor(brick));
				}
				entry.Target = c1LinkTargetBase;
				if (entry.Node != null)
				{
					entry.Node.LinkTarget = c1LinkTargetBase;
				}
			}
		}
		this.CreateOutline(brick);
	}
}

internal class MasterReportContext : OutlineBuilderBase
{
	public FlexReport Report;

	public MasterReportContext(FlexReport report)
	{
		this.Report = report;
	}

	protected override string CreateBookmarkName()
	{
		return this.Report.CreateNewAnchor();
	}

	protected override void ApplyLinkTarget(OutlineEntry entry, C1LinkTargetBase lt)
	{
		entry.Target = lt;
	}
}

internal class RenderState : OutlineBuilderBase
{
	public FlexReport Report;

	protected override string CreateBookmarkName()
	{
		return this.Report.CreateNewAnchor();
	}

	protected override void ApplyLinkTarget(OutlineEntry entry, C1LinkTargetBase lt)
	{
		OutlineNode outlineNode = null;
		// Unlabelled entries get no node or target here and reuse the parent's node. Their
		// labelled descendants therefore attach to the nearest labelled ancestor's node, or to the
		// document's top-level outlines.
		if (entry.Info.Label != null)
		{
			outlineNode = new OutlineNode();
			outlineNode.Caption = entry.Info.Label;
			entry.Target = lt;
			outlineNode.LinkTarget = lt;
		}
		if (outlineNode != null)
		{
			entry.Node = outlineNode;
			if (entry.Parent.Node == null) {
				this.Report.RenderDocument.Outlines.Add(outlineNode);
			}
			else {
				entry.Parent.Node.Children.Add(outlineNode);
			}
		}
		else
		{
			entry.Node = entry.Parent.Node;
		}
	}
}
