namespace TalleRen
{
	/// <summary>
	/// Something whose footer can be printed at the page bottom: an open group (its footer and
	/// its data scope) or the report itself (the report footer and the report scope).
	/// </summary>
	internal interface GroupOrSection
	{
		Section FooterSection { get; }

		DataScope ReportScope { get; }
	}
}
