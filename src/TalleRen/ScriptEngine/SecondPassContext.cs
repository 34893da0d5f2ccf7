using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// What the first pass keeps for an expression that is evaluated again in the second pass:
    /// the fragment that shows the value and the page current when it was rendered.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SecondPassContext
    {
        /// <summary>
        /// Creates the context.
        /// </summary>
        public SecondPassContext(object fragment, object state)
        {
            Fragment = fragment as C1.Document.RenderFragment;
        }

        internal C1.Document.RenderFragment Fragment { get; private set; }

        /// <summary>
        /// The page number current when the fragment was rendered.
        /// </summary>
        public int Page { get; internal set; }

        /// <summary>
        /// The number of the page the fragment was placed on; the page current when it was rendered
        /// while it is not placed yet.
        /// </summary>
        internal int PlacedPage
        {
            get
            {
                C1.Document.C1Page page = Fragment != null ? Fragment.Page : null;
                return page != null && page.PageNo > 0 ? page.PageNo : Page;
            }
        }
    }
}
