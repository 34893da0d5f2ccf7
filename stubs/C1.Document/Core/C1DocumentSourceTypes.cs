// Stand-in for the outside document library's document-source support types (C1.Document): busy states, features, exception, execution context, async handle, log.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace C1.Document
{
    /// <summary>
    /// What a document source is busy with. The stand-in has one busy state, set while it generates, exports or runs an
    /// action (each of which may build pages); the report code tests it under several names, so all of them name it.
    /// </summary>
    public enum C1DocumentSourceBusyState
    {
        None = 0,
        Generating = 1,
        Refreshing = Generating,
        Executing = Generating,
        Rendering = Generating,
        RenderingToMetafile = Generating,
    }

    /// <summary>What a document source supports; the base supports nothing, derived sources say what they do.</summary>
    public class C1DocumentSourceFeatures
    {
        public virtual bool SupportsPaginated { get { return false; } }
        public virtual bool SupportsNonPaginated { get { return false; } }
        public virtual bool SupportsTextSearchInPaginatedMode { get { return false; } }
        public virtual bool SupportsTextSelectionInPaginatedMode { get { return false; } }
    }

    /// <summary>An error of a document source.</summary>
    public class C1DocumentSourceException : Exception
    {
        public C1DocumentSourceException(string message) : base(message) { }
    }

    /// <summary>The context a long operation runs in: it reports progress and learns whether it should stop.</summary>
    public interface IExecutionContext
    {
        /// <summary>Reports progress (0..1); returns false when the operation should stop.</summary>
        bool OnLongOperation(double progress, bool canCancel);

        CancellationToken CancellationToken { get; }
    }

    /// <summary>Extensions of <see cref="IExecutionContext"/>.</summary>
    public static class IExecutionContextExt
    {
        /// <summary>Reports progress and throws <see cref="OperationCanceledException"/> when the operation should stop. A null context does nothing.</summary>
        public static void LongOperationThrowIfCancelled(this IExecutionContext context, double progress)
        {
            if (context == null)
                return;
            context.CancellationToken.ThrowIfCancellationRequested();
            if (!context.OnLongOperation(progress, true))
                throw new OperationCanceledException();
        }
    }

    /// <summary>A running asynchronous action.</summary>
    public interface IAsyncActionWithProgress<TProgress>
    {
        /// <summary>The task that completes with the action.</summary>
        Task AsTask();
    }

    /// <summary>How serious a log entry is.</summary>
    public enum LogEntrySeverity
    {
        Info,
        Warning,
        Error,
    }
}
