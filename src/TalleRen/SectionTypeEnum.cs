namespace TalleRen
{
	/// <summary>
	/// Type of a report <see cref="Section"/>. The value is also the position of the section in
	/// <see cref="SectionCollection"/>: five fixed sections, then a header and a footer for each
	/// group (group level n has its header at 5 + 2n and its footer at 6 + 2n).
	/// </summary>
	public enum SectionTypeEnum
	{
		/// <summary>The section belongs to no position in the collection.</summary>
		Undefined = -1,
		/// <summary>The detail section, rendered once per record.</summary>
		Detail = 0,
		/// <summary>The report header.</summary>
		Header = 1,
		/// <summary>The report footer.</summary>
		Footer = 2,
		/// <summary>The page header.</summary>
		PageHeader = 3,
		/// <summary>The page footer.</summary>
		PageFooter = 4,
		/// <summary>The header of the first (outermost) group.</summary>
		GroupHeader1 = 5,
		/// <summary>The footer of the first (outermost) group.</summary>
		GroupFooter1 = 6,
		/// <summary>The header of the second group.</summary>
		GroupHeader2 = 7,
		/// <summary>The footer of the second group.</summary>
		GroupFooter2 = 8,
		/// <summary>The header of the third group.</summary>
		GroupHeader3 = 9,
		/// <summary>The footer of the third group.</summary>
		GroupFooter3 = 10,
		/// <summary>The header of the fourth group.</summary>
		GroupHeader4 = 11,
		/// <summary>The footer of the fourth group.</summary>
		GroupFooter4 = 12,
		/// <summary>The header of the fifth group.</summary>
		GroupHeader5 = 13,
		/// <summary>The footer of the fifth group.</summary>
		GroupFooter5 = 14,
		/// <summary>The header of the sixth group.</summary>
		GroupHeader6 = 15,
		/// <summary>The footer of the sixth group.</summary>
		GroupFooter6 = 16,
		/// <summary>The header of the seventh group.</summary>
		GroupHeader7 = 17,
		/// <summary>The footer of the seventh group.</summary>
		GroupFooter7 = 18,
		/// <summary>The header of the eighth group.</summary>
		GroupHeader8 = 19,
		/// <summary>The footer of the eighth group.</summary>
		GroupFooter8 = 20,
	}
}
