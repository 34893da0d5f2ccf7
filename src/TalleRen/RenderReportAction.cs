using C1.Document;
using C1.Document.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRen
{
	/// <summary>
	/// Renders a <see cref="FlexReport"/> from a report template and parameter values.
	/// </summary>
	public class RenderReportAction : C1DocumentAction
	{
		#region constructors + C1DocumentAction overrides

		static RenderReportAction()
		{
			// The tag and number must differ from other registered actions, such as 100 used by
			// ExecuteScriptAction.
			RegisterType(typeof(RenderReportAction), "FRRRA", 101);
		}

		internal RenderReportAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderReportAction"/> class.
		/// </summary>
		public RenderReportAction(Byte[] reportTemplate, Dictionary<string, object> parameterValues)
		{
			_reportTemplate = reportTemplate;
			_parameterValues = parameterValues;
		}

		/// <summary>
		/// Gets the serialization properties table. This should be the very first statement
		/// in serialization methods. <see cref="PropsTable"/> and <see cref="C1EncodedValueStorage"/> for details.
		/// </summary>
		public override IC1PropsTable GetPropsTable()
		{
			return _serializableProps;
		}
		
		/// <summary>
		/// Indicates whether two <see cref="RenderReportAction"/> objects are equal.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>True if both argument have the same value; otherwise, false</returns>
		public override bool Equals(object obj)
		{
			var viewer = obj as RenderReportAction;
			if (viewer == null) return false;
			// A null template counts as length 0, so a null template and an empty array are
			// treated as equal.
			var thisReportTemplateLength = _reportTemplate == null ? 0 : _reportTemplate.Length;
			var reportTemplateLength = viewer._reportTemplate == null ? 0 : viewer._reportTemplate.Length;
			if (thisReportTemplateLength != reportTemplateLength) return false;
			// Contents are compared byte by byte only when both arrays exist; the length check
			// above already covers the null and empty cases.
			if (_reportTemplate != null && viewer._reportTemplate != null &&
			    !_reportTemplate.SequenceEqual(viewer._reportTemplate))
				return false;

			// A null dictionary counts as having no entries, so it equals an empty one.
			var thisParameterValuesCount = _parameterValues == null ? 0 : _parameterValues.Count;
			var parameterValuesCount = viewer._parameterValues == null ? 0 : viewer._parameterValues.Count;

			if (thisParameterValuesCount != parameterValuesCount) return false;
			if (_parameterValues != null && viewer._parameterValues != null)
			{
				// Equal counts plus every key found with an equal value means the two dictionaries
				// hold the same pairs. Key lookup uses the other dictionary's comparer.
				foreach (var kvp in _parameterValues)
				{
					object vv;
					if (!viewer._parameterValues.TryGetValue(kvp.Key, out vv)) return false;
					if (!C1.Document.Utils.AreObjectsEqual(kvp.Value, vv)) return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the hash code for this object.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			// Combines the entry count of the dictionary and the contents of the array,
			// so two actions that Equals calls equal hash the same.
			int hc = 0;
			if (_parameterValues != null)
				hc ^= _parameterValues.Count;
			if (_reportTemplate != null)
				foreach (var b in _reportTemplate)
					hc = unchecked(hc * 31 + b);
			return hc;
		}

		#endregion constructors + C1DocumentAction overrides

		#region properties

		/// <summary>
		/// Gets the report template represented by this action.
		/// </summary>
		public Byte[] ReportTemplate { get { return _reportTemplate; } }

		/// <summary>
		/// Gets the parameter values that are used when the report is rendered.
		/// </summary>
		public Dictionary<string, object> ParameterValues { get { return _parameterValues; } }

		#endregion properties

		#region local fields

		private Byte[] _reportTemplate;
		private Dictionary<string, object> _parameterValues;

		#endregion local fields

		#region serialization

		private static readonly RenderReportActionPropsTable _serializableProps = new RenderReportActionPropsTable();

		private class RenderReportActionPropsTable : C1DocumentAction.PropsTable<RenderReportAction>
		{
			private const string _reportTemplateProp = "RT";
			private const string _parameterValuesProp = "PV";

			public RenderReportActionPropsTable()
			{
				RegisterProp(_reportTemplateProp,
					(w, o) => w.WriteBytesIfNotEmpty(_reportTemplateProp, o._reportTemplate),
					(r, o) => o._reportTemplate = r.ReadBytes());

				RegisterProp(_parameterValuesProp,
					(w, o) => w.WriteDictionary(_parameterValuesProp, o._parameterValues, false, C1TypeNameEncodingMode.Never, false, C1TypeNameEncodingMode.Always, false),
					(r, o) => o._parameterValues = (Dictionary<string, object>)r.ReadDictionary(o._parameterValues, typeof(Dictionary<string, object>), null));
			}
		}

		#endregion serialization
	}
}
