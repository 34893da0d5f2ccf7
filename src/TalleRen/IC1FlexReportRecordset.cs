using System;

namespace TalleRen
{
	/// <summary>
	/// A cursor over records that a report can use as its data, set as <see cref="DataSource.Recordset"/>
	/// or returned by <see cref="IC1FlexReportExternalRecordset.GetRecordset"/>.
	/// </summary>
	public interface IC1FlexReportRecordset
	{
		/// <summary>
		/// Gets the names of the fields.
		/// </summary>
		string[] GetFieldNames();

		/// <summary>
		/// Gets the types of the fields, in the order of <see cref="GetFieldNames"/>.
		/// </summary>
		Type[] GetFieldTypes();

		/// <summary>
		/// Gets the value of a field in the current record.
		/// </summary>
		/// <param name="fieldIndex">Index of the field in <see cref="GetFieldNames"/>.</param>
		object GetFieldValue(int fieldIndex);

		/// <summary>
		/// Gets whether the cursor is before the first record.
		/// </summary>
		bool BOF();

		/// <summary>
		/// Gets whether the cursor is after the last record.
		/// </summary>
		bool EOF();

		/// <summary>
		/// Moves to the first record.
		/// </summary>
		void MoveFirst();

		/// <summary>
		/// Moves to the last record.
		/// </summary>
		void MoveLast();

		/// <summary>
		/// Moves to the next record.
		/// </summary>
		void MoveNext();

		/// <summary>
		/// Moves to the previous record.
		/// </summary>
		void MovePrevious();

		/// <summary>
		/// Gets the position of the current record.
		/// </summary>
		int GetBookmark();

		/// <summary>
		/// Moves to the record at a position returned by <see cref="GetBookmark"/>.
		/// </summary>
		void SetBookmark(int bookmark);

		/// <summary>
		/// Gets the number of records.
		/// </summary>
		int Count { get; }
	}

	/// <summary>
	/// A type in an external assembly that supplies a report's records (<see cref="DataProvider.ExternalObject"/>).
	/// The connection string names the assembly and the record source is "TypeName" or "TypeName;params".
	/// </summary>
	public interface IC1FlexReportExternalRecordset
	{
		/// <summary>
		/// Gets or sets the text after the first ';' of the record source.
		/// </summary>
		string Params { get; set; }

		/// <summary>
		/// Gets the records.
		/// </summary>
		IC1FlexReportRecordset GetRecordset();
	}
}
