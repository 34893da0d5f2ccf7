using System.ComponentModel;

namespace TalleRen.Design
{
	/// <summary>
	/// Type converter for the page coordinates and sizes of report objects (twips, held as
	/// double).
	/// </summary>
	internal class PageUnitConverter : DoubleConverter
	{
	}
}
