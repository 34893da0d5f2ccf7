using C1.Document;
using TalleRen;

/// <summary>
/// Per-group information structure used when rendering the report.
/// </summary>
internal class GroupRenderNode
{
  /// <summary>
  /// The Group represented by this node.
  /// </summary>
  public Group group;

  /// <summary>
  /// The node of the enclosing group, or null if this is the node for the outermost group.
  /// </summary>
  public GroupRenderNode outer;

  /// <summary>
  /// The fragment corresponding to the current group header.
  /// </summary>
  public RenderAreaFragment firstFragment;

  /// <summary>
  /// The fragment corresponding to the current group footer.
  /// </summary>
  public RenderAreaFragment lastFragment;

  /// <summary>
  /// Walks out from this node toward the enclosing groups, comparing by reference. It returns null
  /// if no node holds grp.
  /// </summary>
  public GroupRenderNode FindByGroup(Group grp)
  {
    GroupRenderNode node = this;
    while (node != null && node.group != grp)
      node = node.outer;
    return node;
  }

  public GroupRenderNode FindByName(string grpName)
  {
    GroupRenderNode node = this;
    // The name comparison ignores case. A node with a null group would throw here.
    while (node != null && string.Compare(node.group.Name, grpName, true) != 0)
      node = node.outer;
    return node;
  }

  public int GetPageOffset(RenderFragment section)
  {
    // A one-based page number within the group. For example, a header on page index 4 and a
    // section on index 6 give 6 - 4 + 1 = 3. This requires firstFragment to be set.
    return section.Page.PageIndex - firstFragment.Page.PageIndex + 1;
  }

  public int GetPageSpan(RenderFragment section)
  {
    // The section argument is not used. The span counts the pages from the header to the footer:
    // indexes 4 and 6 give 3. It requires both fragments.
    return lastFragment.Page.PageIndex - firstFragment.Page.PageIndex + 1;
  }
}
