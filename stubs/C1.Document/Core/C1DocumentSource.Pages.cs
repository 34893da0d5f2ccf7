// Stand-in for the outside document library's C1.Document.C1DocumentSource: the members that deal in pages, links and actions.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace C1.Document
{
    public abstract partial class C1DocumentSource
    {
        /// <summary>The generated document.</summary>
        public abstract C1Document Document { get; }

        /// <summary>The generated pages.</summary>
        protected abstract List<C1Page> Pages { get; }

        /// <summary>The page settings of the document.</summary>
        public abstract C1PageSettings PageSettings { get; set; }

        /// <summary>Makes an empty document for the source to fill.</summary>
        protected virtual C1Document CreateDocument()
        {
            return new C1Document();
        }

        /// <summary>A page already generated, or null.</summary>
        public abstract C1Page GetLoadedPage(int pageIndex);

        protected abstract C1Page InternalGetPage(int pageIndex, IExecutionContext context);

        /// <summary>Where a link goes (page and bounds), or null when the target is not found.</summary>
        public C1BookmarkPosition GetLinkTargetPosition(C1LinkTargetBase linkTarget)
        {
            return InternalGetLinkTargetPosition(linkTarget, new ExecutionContext(this));
        }

        protected abstract C1BookmarkPosition InternalGetLinkTargetPosition(C1LinkTargetBase linkTarget, IExecutionContext context);

        /// <summary>Runs an action of the document (e.g. a drill-through); the source is busy meanwhile. Returns where to go, or null.</summary>
        public C1BookmarkPosition ExecuteAction(C1DocumentAction action)
        {
            EnterBusy();
            try
            {
                return InternalExecuteAction(action, new ExecutionContext(this));
            }
            finally
            {
                LeaveBusy();
            }
        }

        protected abstract C1BookmarkPosition InternalExecuteAction(C1DocumentAction action, IExecutionContext context);
    }
}
