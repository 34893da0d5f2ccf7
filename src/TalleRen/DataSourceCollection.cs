using System;

namespace TalleRen
{
    /// <summary>
    /// A typed ReportObjectNamedList implementation that stores DataSource objects.
    /// </summary>
    /// <remarks>
    /// Instances of this class are typically accessed through the <see cref="FlexReport.DataSources"/> property.
    /// </remarks>
    public class DataSourceCollection : ReportObjectNamedList<DataSource>
    {
        private FlexReport _flexReport;

        internal DataSourceCollection(FlexReport flexReport)
        {
            _flexReport = flexReport;
        }

        internal override void ClearItems()
        {
            // Owners are unlinked before the list is emptied so cleared sources can be added to
            // another report afterwards.
            foreach (DataSource t in Items)
            {
                t.ParentReport = null;
            }
            Items.Clear();
        }

        internal override void AddItem(DataSource newItem)
        {
            // Linking happens here rather than in AddAndNotify so that every insertion path through
            // the base list sets the owner.
            newItem.ParentReport = _flexReport;
            Items.Add(newItem);
        }

        internal override void RemoveItemAt(int index)
        {
            // Unlinking before removal lets the removed source be added to a report again;
            // RemoveAt throws on an index out of range.
            if (Items[index].ParentReport != null)
                Items[index].ParentReport = null;
            Items.RemoveAt(index);
        }

        internal override void AddAndNotify(DataSource newItem)
        {
            // A source already linked to any report, including this one, is refused, so a source
            // can belong to at most one report and cannot be added twice.
            if (newItem.ParentReport != null)
                throw new Exception(C1.Document.Strings.ItemAlreadyHasOwner);

            base.AddAndNotify(newItem);
        }

        internal override void MoveItem(int index, int count)
        {
            ShiftItem(index, count);
        }

        /// <summary>
        /// Adds a DataSource.
        /// </summary>
        /// <param name="dataSource">The DataSource object to add.</param>
        /// <remarks>
        /// Unlike other collections the item doesn't need to be added after <see cref="FlexReport.BeginInit"/> but before <see cref="FlexReport.EndInit"/>.
        /// </remarks>
        public void Add(DataSource dataSource)
        {
            AddAndNotify(dataSource);
        }

        /// <summary>
        /// Removes the DataSource at the specified index.
        /// </summary>
        /// <param name="index">The index of the DataSource to remove.</param>
        public void RemoveAt(int index)
        {
            RemoveAtAndNotify(index);
        }

        /// <summary>
        /// Gets the <see cref="FlexReport"/> that contains this <see cref="DataSourceCollection"/>.
        /// </summary>
        public override FlexReport Report
        {
            get { return _flexReport; }
        }
    }
}
