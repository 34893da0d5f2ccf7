using System.ComponentModel;

namespace TalleRen
{
    /// <summary>
    /// A chart field of the older definition format. The old chart settings cannot be converted;
    /// the field keeps its position, frame and text like the legacy <see cref="Field"/>.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ChartField : Field
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartField"/> class.
        /// </summary>
        public ChartField()
        {
        }
    }
}
