/*
 * Two abstract collection bases, one for named items and one for owned items, report every
 * structural change to the owning FlexReport by calling its OnReportDefinitionChanged. Each clear,
 * insert, remove and set override lets the base collection change its contents first and then
 * calls NotifyReportDefinitionChanged. A per-collection counter mutes those calls while it is
 * non-zero. AssignFrom raises that counter around the bulk copy so the item-by-item changes send
 * no notice. The Report property is left to subclasses, and when it returns null, changes are not
 * reported.
 */
using C1.Document;

namespace TalleRen {
	/// <include file='.\Doc\ReportNamedCollection.xml' path='ReportNamedCollection/class/*' />
	public abstract class ReportNamedCollection<TItem> : NamedCollection<TItem> where TItem : INamedObject, IOwnedObject, ICloneableObject {
		#region protected

		/// <summary>
		/// Counts open SuspendNotifications calls, so suspensions nest: two suspends and one resume
		/// leave it at 1, and notices stay muted.
		/// </summary>
		private int m_SuspendRaise;

		#endregion protected

		#region internal

		internal void SuspendNotifications() {
			++this.m_SuspendRaise;
		}

		internal void ResumeNotifications() {
			--this.m_SuspendRaise;
		}

		/// <summary>
		/// Returns early when suspended, or when the collection has no report yet, so a detached
		/// collection can change without raising anything.
		/// </summary>
		internal void NotifyReportDefinitionChanged() {
			if (this.IsSuspended)
				return;

			FlexReport r = this.Report;
			if (r != null) {
				r.OnReportDefinitionChanged();
			}
		}
		#endregion internal

		#region Properties

		/// <summary>
		/// Tested against zero, so notices come back on only after every Suspend call has been
		/// matched by a Resume call.
		/// </summary>
		internal bool IsSuspended {
			get { return this.m_SuspendRaise != 0; }
		}

		/// <include file='.\Doc\ReportNamedCollection.xml' path='ReportNamedCollection/Report/*' />
		public abstract FlexReport Report {
			get;
		}
		#endregion Properties

		#region Overrides

		/// <include file='.\Doc\ReportNamedCollection.xml' path='ReportNamedCollection/Clear/*' />
		protected override void ClearItems() {
			base.ClearItems();
			this.NotifyReportDefinitionChanged();
		}

		/// <include file='.\Doc\ReportNamedCollection.xml' path='ReportNamedCollection/Insert/*' />
		protected override void InsertItem(int index, TItem item) {
			// The notice follows the base insert, so a handler that reads the collection already
			// sees the new item.
			base.InsertItem(index, item);
			this.NotifyReportDefinitionChanged();
		}

		/// <include file='.\Doc\ReportNamedCollection.xml' path='ReportNamedCollection/Remove/*' />
		protected override void RemoveItem(int index) {
			base.RemoveItem(index);
			this.NotifyReportDefinitionChanged();
		}

		/// <include file='.\Doc\ReportNamedCollection.xml' path='ReportNamedCollection/Set/*' />
		protected override void SetItem(int index, TItem item) {
			base.SetItem(index, item);
			this.NotifyReportDefinitionChanged();
		}

		/// <include file='.\Doc\ReportNamedCollection.xml' path='ReportNamedCollection/DeepAssign/*' />
		public override void AssignFrom(OwnedCollection<TItem> source) {
			// Muted so that each item the base copy inserts or clears sends no notice, and this
			// method sends none itself after resuming.
			this.SuspendNotifications();
			base.AssignFrom(source);
			this.ResumeNotifications();
		}
		#endregion Overrides
	}

	/// <include file='.\Doc\ReportOwnedCollection.xml' path='ReportOwnedCollection/class/*' />
	public abstract class ReportOwnedCollection<TItem> : OwnedCollection<TItem> where TItem : IOwnedObject, ICloneableObject {
		#region protected

		/// <summary>
		/// Same nesting counter as in the named collection. The two classes carry identical
		/// notification logic, so a change to one belongs in the other.
		/// </summary>
		private int m_SuspendRaise;

		#endregion protected

		#region internal

		internal void SuspendNotifications() {
			++this.m_SuspendRaise;
		}

		internal void ResumeNotifications() {
			--this.m_SuspendRaise;
		}

		internal void NotifyReportDefinitionChanged() {
			if (this.IsSuspended)
				return;

			FlexReport r = this.Report;
			if (r != null) {
				r.OnReportDefinitionChanged();
			}
		}
		#endregion internal

		#region Properties

		internal bool IsSuspended {
			get { return this.m_SuspendRaise != 0; }
		}

		/// <include file='.\Doc\ReportOwnedCollection.xml' path='ReportOwnedCollection/Report/*' />
		public abstract FlexReport Report {
			get;
		}
		#endregion Properties

		#region Overrides

		/// <include file='.\Doc\ReportOwnedCollection.xml' path='ReportOwnedCollection/Clear/*' />
		protected override void ClearItems() {
			base.ClearItems();
			this.NotifyReportDefinitionChanged();
		}

		/// <include file='.\Doc\ReportOwnedCollection.xml' path='ReportOwnedCollection/Insert/*' />
		protected override void InsertItem(int index, TItem item) {
			base.InsertItem(index, item);
			this.NotifyReportDefinitionChanged();
		}

		/// <include file='.\Doc\ReportOwnedCollection.xml' path='ReportOwnedCollection/Remove/*' />
		protected override void RemoveItem(int index) {
			base.RemoveItem(index);
			this.NotifyReportDefinitionChanged();
		}

		/// <include file='.\Doc\ReportOwnedCollection.xml' path='ReportOwnedCollection/Set/*' />
		protected override void SetItem(int index, TItem item) {
			base.SetItem(index, item);
			this.NotifyReportDefinitionChanged();
		}

		/// <include file='.\Doc\ReportOwnedCollection.xml' path='ReportOwnedCollection/DeepAssign/*' />
		public override void AssignFrom(OwnedCollection<TItem> source) {
			this.SuspendNotifications();
			base.AssignFrom(source);
			this.ResumeNotifications();
		}
		#endregion Overrides
	}
}
