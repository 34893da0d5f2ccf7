using C1.Document;

namespace TalleRen.Rendering
{
	/// <summary>
	/// Represents outline information per bricks that can be added to document outline collection.
	/// </summary>
	public class OutlineInfo
	{
		/// <summary>
		/// Outline item name.
		/// </summary>
		public string Name;
		/// <summary>
		/// Outline item parent name.
		/// </summary>
		public string ParentName;
		/// <summary>
		/// Outline item label.
		/// </summary>
		public string Label;

		/// <summary>
		/// Returns null when there is neither a label nor a parent name, so such bricks add no
		/// outline entry. A parent name without a label still yields an entry, whose Label is null.
		/// </summary>
		public static OutlineInfo Build(ScriptStringValue labelExpression, string name, string parentName)
		{
			string label = null;
			if (labelExpression != null)
			{
				label = labelExpression.Value;
			}
			if (label == null && string.IsNullOrEmpty(parentName))
				return null;
			OutlineInfo oi = new OutlineInfo()
			{
				Name = name,
				Label = label,
				ParentName = parentName
			};
			return oi;
		}
	}
}
