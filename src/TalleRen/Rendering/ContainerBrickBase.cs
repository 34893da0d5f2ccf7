using C1.Document;

namespace TalleRen.Rendering
{
    /// <summary>
    /// Represents the base class for bricks that contain other bricks.
    /// </summary>
    public abstract class ContainerBrickBase : BrickBase
    {
        /// <summary>
        /// Gets or sets the render area of this brick.
        /// </summary>
        public new RenderArea RenderObject
        {
            // The cast assumes the render object assigned to a container is always a RenderArea.
            get { return (RenderArea)base.RenderObject; }
            set { base.RenderObject = value; }
        }

        /// <summary>
        /// Gets or sets the area fragment of this brick.
        /// </summary>
        public new RenderAreaFragment RenderFragment
        {
            get { return (RenderAreaFragment)base.RenderFragment; }
            set { base.RenderFragment = value; }
        }
    }
}
