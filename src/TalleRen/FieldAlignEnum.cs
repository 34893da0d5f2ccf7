namespace TalleRen
{
	/// <summary>
	/// Alignment of a field's content.
	/// </summary>
	public enum FieldAlignEnum
	{
		/// <summary>Left, top.</summary>
		LeftTop = 0,
		/// <summary>Left, middle.</summary>
		LeftMiddle = 1,
		/// <summary>Left, bottom.</summary>
		LeftBottom = 2,
		/// <summary>Center, top.</summary>
		CenterTop = 3,
		/// <summary>Center, middle.</summary>
		CenterMiddle = 4,
		/// <summary>Center, bottom.</summary>
		CenterBottom = 5,
		/// <summary>Right, top.</summary>
		RightTop = 6,
		/// <summary>Right, middle.</summary>
		RightMiddle = 7,
		/// <summary>Right, bottom.</summary>
		RightBottom = 8,
		/// <summary>Text to the left, numbers to the right, at the top.</summary>
		General = 9,
		/// <summary>Justified, top.</summary>
		JustTop = 10,
		/// <summary>Justified, middle.</summary>
		JustMiddle = 11,
		/// <summary>Justified, bottom.</summary>
		JustBottom = 12,
	}
}
