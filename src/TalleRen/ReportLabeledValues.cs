using C1.Document;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Holds a collection of <see cref="ReportLabeledValue"/>, which makes available labeled values
	/// that can be used as parameter allowed values.
	/// </summary>
	public class ReportLabeledValues : ReportOwnedCollection<ReportLabeledValue>
	{
		/// <summary>
		/// Internal; only one instance is created per AllowedValuesDefinition, and it is owned by
		/// that definition.
		/// </summary>
		internal ReportLabeledValues(AllowedValuesDefinition owner)
		{
			((IOwnedObject)this).Owner = owner;
		}

		/// <summary>
		/// Gets the collection owner.
		/// </summary>
		public AllowedValuesDefinition Owner
		{
			get { return (AllowedValuesDefinition)((IOwnedObject)this).Owner; }
		}
		/// <summary>
		/// Gets the report that owns this collection.
		/// </summary>
		public override FlexReport Report
		{
			get 
			{
				// Walks from the definition to the parameter to the report. A missing definition
				// yields null.
				return Owner == null ? null : Owner.Owner.ParentReport; 
			}
		}
	}
}
