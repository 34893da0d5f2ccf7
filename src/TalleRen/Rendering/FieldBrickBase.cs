using System.Collections.Generic;
using C1.Document;
using C1.Interop;
using TalleRen;

namespace TalleRen.Rendering
{
    /// <summary>
    /// Represents a base class for bricks that should be split in both
    /// directions.
    /// </summary>
    public abstract partial class FieldBrickBase : BrickBase
    {
        /// <summary>
        /// Represents base class for positions information from inner splits.
        /// </summary>
        public class FieldSplitPositionBase : SplitPositionBase
        {
            /// <summary>
            /// split position relative to content
            /// </summary>
            public double ContentSplitPosition;
            /// <summary>
            /// size available to render this portion
            /// </summary>
            public double NewFragmentSize;
        }

        /// <summary>
        /// Field to be rendered
        /// </summary>
        public FieldBase Field;

        /// <summary>
        /// Horizontal split behavior.
        /// </summary>
        /// <remarks>
        /// <para><see cref="SplitHorzBehavior"/> determines how to split horizontally: forced page
        /// break, splitting inner content as needed or move complete brick to the next "page" otherwise.</para>
        /// </remarks>
        public SplitBehavior SplitHorzBehavior;

        /// <summary>
        /// Vertical split behavior.
        /// </summary>
        /// <remarks>
        /// <para><see cref="SplitVertBehavior"/> determines how to split vertically: forced page break,
        /// splitting inner content as needed or move complete brick to the next "page" otherwise.</para>
        /// </remarks>
        public SplitBehavior SplitVertBehavior;

        /// <summary>
        /// How this brick should be anchored.
        /// </summary>
        public AnchorEnum Anchor;
        /// <summary>
        /// At which offset from the top border is this brick anchored. NaN when anchored at the bottom.
        /// </summary>
        public double TopAnchorOffset;
        /// <summary>
        /// At which offset from the bottom border is this brick anchored, NaN when anchored at the top.
        /// </summary>
        public double BottomAnchorOffset;

        /// <summary>
        /// Initializes a new instance of <see cref="FieldBrickBase"/>.
        /// </summary>
        /// <param name="field">field to initialize <see cref="Field"/> with</param>
        public FieldBrickBase(FieldBase field)
        {
            // Field bricks are leaves: HasChildren is always false and Children is null.
            this.Field = field;
        }

        /// <summary>
        /// Gets a value indicating whether this brick has children (always false).
        /// </summary>
        public override bool HasChildren => false;

        /// <summary>
        /// Gets the children of this brick (always null).
        /// </summary>
        public override IList<BrickBase> Children => null;
    }
}
