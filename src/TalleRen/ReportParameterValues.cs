namespace TalleRen
{
	/// <summary>
	/// Collection of <see cref="ReportParameterValue"/> objects.
	/// </summary>
	public class ReportParameterValues : ReportNamedCollection<ReportParameterValue>
	{
        internal void DeinitAll()
        {
            foreach (var pv in this)
            {
                // Drops cached results and parsed expressions so they are worked out again on the
                // next run.
                pv.Value.Deinit();
            }
        }
        internal void ResetAllValues()
        {
            foreach (var pv in this)
            {
                // Only expression values are affected; constants keep their value.
                pv.Value.ResetValue();
            }
        }
        /// <summary>
        /// Returns parent instance that owns this collection.
        /// </summary>
        public IReportParameterValuesOwner Owner
        {
            get
            {
                return (IReportParameterValuesOwner)base.Owner;
            }
            internal set
            {
                base.Owner = value;
            }
        }

        /// <summary>
        /// Gets report.
        /// </summary>
        public override FlexReport Report
        {
            // Throws when no owner has been set.
            get { return this.Owner.Report; }
        }
    }
}
