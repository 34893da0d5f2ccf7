// Stand-in for the outside document library's C1.Document.C1DocumentSource: export dispatch.
using System;
using System.Threading;
using System.Threading.Tasks;
using C1.Document.Export;

namespace C1.Document
{
    public abstract partial class C1DocumentSource
    {
        /// <summary>The export formats the source can be exported to.</summary>
        public abstract ExportProvider[] SupportedExportProviders { get; }

        #region export

        /// <summary>Prepares <paramref name="exporter"/> before the export; the base has nothing to set.</summary>
        protected virtual void InternalSetupExporter(ExportFilter exporter)
        {
        }

        /// <summary>Hands the document to <paramref name="exporter"/> and runs it.</summary>
        protected abstract void InternalExport(ExportFilter exporter, IExecutionContext context);

        /// <summary>Exports the document through <paramref name="filter"/>; the source is busy meanwhile.</summary>
        public void Export(ExportFilter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");
            EnterBusy();
            try
            {
                RunExport(filter, new ExecutionContext(this));
            }
            finally
            {
                LeaveBusy();
            }
        }

        public Task ExportAsync(ExportFilter filter)
        {
            return ExportAsyncEx(filter).AsTask();
        }

        public IAsyncActionWithProgress<double> ExportAsyncEx(ExportFilter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");
            return StartAsync(ctx => RunExport(filter, ctx), false);
        }

        private void RunExport(ExportFilter filter, IExecutionContext context)
        {
            InternalSetupExporter(filter);
            InternalExport(filter, context);
        }

        #endregion
    }
}
