using TalleRen.ScriptEngine;

namespace TalleRen
{
	/// <summary>
	/// Describes a report group.
	/// </summary>
	public class GroupDef
	{
		/// <summary>
		/// Gets or sets source of data passed to the group at runtime.
		/// </summary>
		public object Source;

		/// <summary>
		/// Gets or sets group name.
		/// </summary>
		public string GroupName;

		/// <summary>
		/// Gets or sets group binding expression.
		/// </summary>
		public string Expression;

		/// <summary>
		/// Gets or sets group sorting type.
		/// </summary>
		public SortEnum Sorting;

		/// <summary>
		/// Gets or sets expression to filter matching items.
		/// </summary>
		public string FilterExpression;

		/// <summary>
		/// Gets or sets expression by which matching items are sorted.
		/// </summary>
		public string SortExpression;

		/// <summary>
		/// Gets or sets value that will be passed to the group if there are no matching items.
		/// </summary>
		public object FilterOutValue;

		/// <summary>
		/// Gets or sets instance of compiled <see cref="Expression"/>.
		/// </summary>
		public ExpressionInfo ExpressionInfo;

		/// <summary>
		/// Gets or sets instance of compiled <see cref="FilterExpression"/>.
		/// </summary>
		public ExpressionInfo FilterExpressionInfo;

		/// <summary>
		/// Gets or sets instance of compiled <see cref="SortExpression"/>.
		/// </summary>
		public ExpressionInfo SortExpressionInfo;
	}
}
