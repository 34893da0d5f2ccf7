using C1.Document;

namespace TalleRen
{
	/// <summary>
	/// Collection of <see cref="ReportParameter"/> objects.
	/// </summary>
    public class ReportParameterCollection : ParameterCollection
	{
        /// <summary>
        /// A nesting count rather than a flag, so Lock and Unlock pairs can nest. Notifications
        /// stay off while it is above zero.
        /// </summary>
        int _disableInvalidate;

        // Gets whether parameters are on reset
        private bool _Resetting
        {
            get { return _disableInvalidate != 0; }
        }

        internal void OnParametersChanged()
        {
            // While locked, changes to the collection and to its items do not reach the report.
            if(_Resetting)
            {
                return;
            }

            if (this.Report != null)
            {
                this.Report.OnReportDefinitionChanged();
            }
        }
        internal void Lock()
        {
            // Every Lock must be matched by an Unlock, or notifications stay off for good.
            _disableInvalidate++;
        }
        internal void Unlock()
        {
            _disableInvalidate--;
        }
        internal void ClearWithoutNotify()
        {
            // Clear calls ClearItems, which would notify; the lock keeps this clear silent. The
            // lock is not released if Clear throws.
            this.Lock();
            this.Clear();
            this.Unlock();
        }

        /// <summary>
        /// Clear all items.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            this.OnParametersChanged();
        }
        /// <summary>
        /// Insert item.
        /// </summary>
        protected override void InsertItem(int index, Parameter item)
        {
            // Each insert, remove, set and clear tells the report its definition changed, unless
            // the collection is locked.
            base.InsertItem(index, item);
            this.OnParametersChanged();
        }
        /// <summary>
        /// Remove item.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.OnParametersChanged();
        }
        /// <summary>
        /// Set item.
        /// </summary>
        protected override void SetItem(int index, Parameter item)
        {
            base.SetItem(index, item);
            this.OnParametersChanged();
        }


        /// <summary>
        /// Owning FlexReport.
        /// </summary>
        public FlexReport Report
        {
            get
            {
                return Owner as FlexReport;
            }
        }

        /// <summary>
        /// Gets <see cref="ReportParameter"/> with specified index.
        /// </summary>
        public new ReportParameter this[int index]
		{
            // The cast throws when the item at that index is a Parameter that is not a
            // ReportParameter.
            get { return (ReportParameter)base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Gets <see cref="ReportParameter"/> with specified name.
        /// </summary>
        public new ReportParameter this[string name]
		{
            get { return (ReportParameter)base[name]; }
		}
	}
}
