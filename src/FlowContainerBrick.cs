using TalleRen;
using TalleRen.Rendering;

internal abstract partial class FlowContainerBrick : ContainerBrickBase
{
    /// <summary>
    /// Gets how this container may be split between pages.
    /// </summary>
    public abstract SplitBehavior SplitBehavior { get; }
}
