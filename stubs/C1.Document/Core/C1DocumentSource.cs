// Stand-in for the outside document library's C1.Document.C1DocumentSource: the base of document sources (parameters, busy state, page count, generate/export dispatch).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace C1.Document
{
    /// <summary>
    /// Base of a source of documents. Its constructor calls <see cref="Init"/>, where a derived source makes its members
    /// (the base makes <see cref="Parameters"/> through <see cref="CreateParametersCollection"/>). Generate builds the
    /// pages (<see cref="BeginGenerate"/>, then InternalGenerate), Export hands them to an export filter
    /// (InternalSetupExporter, then InternalExport); while either runs the source is busy.
    /// </summary>
    public abstract partial class C1DocumentSource : IDisposable
    {
        private ParameterCollection _parameters;
        private bool _paginated = true;
        private int _busy;
        private C1DocumentSourceBusyState _busyState;

        protected C1DocumentSource()
        {
            Init();
        }

        /// <summary>Makes the members of the source; called by the constructor. Overrides call the base first.</summary>
        protected virtual void Init()
        {
            _parameters = CreateParametersCollection();
        }

        /// <summary>Makes the parameter collection; its owner should be this source.</summary>
        protected virtual ParameterCollection CreateParametersCollection()
        {
            return new ParameterCollection { Owner = this };
        }

        /// <summary>The parameters of the document.</summary>
        public ParameterCollection Parameters
        {
            get { return _parameters; }
        }

        /// <summary>Whether the document is built as pages (true, the default) or as one flow.</summary>
        public bool Paginated
        {
            get { return _paginated; }
            set
            {
                if (_paginated == value)
                    return;
                _paginated = value;
                Dirty = true;
            }
        }

        /// <summary>The number of pages generated so far.</summary>
        public int PageCount { get; protected set; }

        /// <summary>What the source is busy with.</summary>
        public C1DocumentSourceBusyState BusyState
        {
            get { return _busyState; }
        }

        public bool IsBusy
        {
            get { return _busyState != C1DocumentSourceBusyState.None; }
        }

        /// <summary>Whether the definition changed since the document was last generated.</summary>
        public bool Dirty { get; protected set; }

        /// <summary>Credentials used to reach data and resources.</summary>
        public virtual NetworkCredential Credential { get; set; }

        /// <summary>What the source supports.</summary>
        public abstract C1DocumentSourceFeatures Features { get; }

        /// <summary>The name of the document.</summary>
        public abstract string DocumentName { get; }

        /// <summary>Raised when an asynchronous generation ends (with its error, or cancelled).</summary>
        public event EventHandler<AsyncCompletedEventArgs> GenerateCompleted;

        /// <summary>Logs a message of the build; nothing reads the log here, so the messages are not kept.</summary>
        public void AddToLog(LogEntrySeverity severity, string message, params object[] args)
        {
        }

        protected void FirePageCountChanged()
        {
            OnPageCountChanged();
        }

        /// <summary>Tells that <see cref="PageCount"/> changed; the stand-in has no one to tell.</summary>
        protected virtual void OnPageCountChanged()
        {
        }

        /// <summary>Tells that pages were added; the stand-in has no one to tell.</summary>
        protected virtual void OnPagesLoaded(int firstPageIndex, int pageCount)
        {
        }

        /// <summary>Sets the page count back to zero (and tells so, when it was not zero).</summary>
        protected void ResetPageCount()
        {
            if (PageCount == 0)
                return;
            PageCount = 0;
            FirePageCountChanged();
        }

        /// <summary>
        /// Called as a long operation goes on (<paramref name="complete"/> from 0 to 1); returns false when it should stop.
        /// The base never asks to stop.
        /// </summary>
        public virtual bool OnLongOperation(double complete, bool canCancel)
        {
            return true;
        }

        #region generate

        /// <summary>Prepares a generation; called before the pages are built. Overrides call the base first.</summary>
        public virtual void BeginGenerate()
        {
        }

        /// <summary>Builds the pages.</summary>
        protected abstract void InternalGenerate(IExecutionContext context);

        /// <summary>Builds the document. A cancelled generation ends quietly with the pages built so far.</summary>
        public void Generate()
        {
            EnterBusy();
            try
            {
                RunGenerate(new ExecutionContext(this));
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                LeaveBusy();
            }
        }

        /// <summary>Builds the document on a worker thread; <see cref="GenerateCompleted"/> is raised at the end.</summary>
        public Task GenerateAsync()
        {
            return GenerateAsyncEx().AsTask();
        }

        /// <summary>Builds the document on a worker thread, reporting progress; it can be cancelled.</summary>
        public IAsyncActionWithProgress<double> GenerateAsyncEx()
        {
            return StartAsync(ctx => RunGenerate(ctx), true);
        }

        private void RunGenerate(IExecutionContext context)
        {
            BeginGenerate();
            ResetPageCount();
            InternalGenerate(context);
            Dirty = false;
        }

        #endregion

        #region parameters and actions

        /// <summary>Checks the parameter values; every problem is added to <paramref name="errors"/>.</summary>
        protected abstract void InternalValidateParameters(List<ParameterValidationError> errors, IExecutionContext context);

        /// <summary>Removes the generated content.</summary>
        protected abstract void InternalClearContent();

        #endregion

        #region busy state and async

        private void EnterBusy()
        {
            if (Interlocked.CompareExchange(ref _busy, 1, 0) != 0)
                throw new InvalidOperationException(Strings.DocumentSourceIsBusy);
            _busyState = C1DocumentSourceBusyState.Generating;
        }

        private void LeaveBusy()
        {
            _busyState = C1DocumentSourceBusyState.None;
            Interlocked.Exchange(ref _busy, 0);
        }

        private IAsyncActionWithProgress<double> StartAsync(Action<IExecutionContext> work, bool raiseGenerateCompleted)
        {
            EnterBusy();
            var action = new AsyncAction();
            var ctx = new ExecutionContext(this);
            action.Task = Task.Run(() =>
            {
                Exception error = null;
                bool cancelled = false;
                try
                {
                    work(ctx);
                }
                catch (OperationCanceledException)
                {
                    cancelled = true;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    LeaveBusy();
                }
                if (raiseGenerateCompleted)
                {
                    EventHandler<AsyncCompletedEventArgs> h = GenerateCompleted;
                    if (h != null)
                        h(this, new AsyncCompletedEventArgs(error, cancelled, null));
                }
                if (error != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            });
            return action;
        }

        /// <summary>The context of an operation of this source: progress goes to <see cref="OnLongOperation"/>.</summary>
        private sealed class ExecutionContext : IExecutionContext
        {
            private readonly C1DocumentSource _source;

            public ExecutionContext(C1DocumentSource source)
            {
                _source = source;
            }

            public bool OnLongOperation(double progress, bool canCancel)
            {
                return _source.OnLongOperation(progress, canCancel);
            }

            public CancellationToken CancellationToken
            {
                get { return CancellationToken.None; }
            }
        }

        private sealed class AsyncAction : IAsyncActionWithProgress<double>
        {
            public Task Task;

            public Task AsTask()
            {
                return Task;
            }
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
