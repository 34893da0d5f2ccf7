/*
 * Builds the serialization table for FlexReport: a generic props table whose constructor pairs
 * each stored property name with a writer lambda, which emits the report's value through a
 * C1WriterBase, and a reader lambda, which restores it from a C1ReaderBase. Scalar values are
 * assigned from what the reader returns, while nested objects and collections are read into
 * instances the report already holds. Many writers emit nothing when a string is empty, a
 * collection has no items, or a ShouldSerialize check returns false.
 */
using C1.Document;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Represents a control that creates banded reports and provides 
	/// previewing, printing and exporting functionalities.
	/// </summary>
	public partial class FlexReport : C1DocumentSource, IC1Serializable, GroupOrSection
	{
		#region Serialization

		internal partial class FlexReportPropsTable<T0> : C1PropsTable<T0> where T0 : FlexReport
		{
			/// <summary>
			/// The same name string keys both lambdas, so renaming one side would make saved
			/// reports unreadable under the new name.
			/// </summary>
			public FlexReportPropsTable()
			{
				// The name is written only when it is neither null nor empty, so the reader may
				// never run and the field then keeps its current value.
				RegisterProp("Name", (C1WriterBase w, T0 rep) => w.WriteIfNotNullOrEmpty("Name", rep.ReportNameValue),
							 (C1ReaderBase r, T0 rep) => rep.ReportNameValue = r.ReadString());
				// Unlike Name, the data source name goes through WriteString with no emptiness
				// check.
				RegisterProp("DataSourceName", (w, rep) => w.WriteString("DataSourceName", rep.DataSourceNameValue),
							 (r, rep) => rep.DataSourceNameValue = r.ReadString());
				RegisterProp("MaxPages", (w, rep) => w.WriteInt("MaxPages", rep.MaxPagesValue, 0),
							 (r, rep) => rep.MaxPagesValue = r.ReadInt());
				// This reader assigns the ignoreScriptErrors field directly instead of a
				// Value-suffixed member like its neighbours.
				RegisterProp("IgnoreScriptErrors", (w, rep) => w.WriteBool("IgnoreScriptErrors", rep.ignoreScriptErrors, true),
							 (r, rep) => rep.ignoreScriptErrors = r.ReadBool());
				RegisterProp("ExposeScriptObjects", (w, rep) => w.WriteBool("ExposeScriptObjects", rep.ExposeScriptObjectsValue, false),
							 (r, rep) => rep.ExposeScriptObjectsValue = r.ReadBool());
				RegisterProp("OnClose", (w, rep) => w.WriteIfNotNullOrEmpty("OnClose", rep.OnCloseValue),
							 (r, rep) => rep.OnCloseValue = r.ReadString());
				RegisterProp("OnError", (w, rep) => w.WriteIfNotNullOrEmpty("OnError", rep.OnErrorValue),
							 (r, rep) => rep.OnErrorValue = r.ReadString());
				RegisterProp("OnNoData", (w, rep) => w.WriteIfNotNullOrEmpty("OnNoData", rep.OnNoDataValue),
							 (r, rep) => rep.OnNoDataValue = r.ReadString());
				RegisterProp("OnOpen", (w, rep) => w.WriteIfNotNullOrEmpty("OnOpen", rep.OnOpenValue),
							 (r, rep) => rep.OnOpenValue = r.ReadString());
				RegisterProp("OnPage", (w, rep) => w.WriteIfNotNullOrEmpty("OnPage", rep.OnPageValue),
							 (r, rep) => rep.OnPageValue = r.ReadString());
				RegisterProp("GlobalScripts", (w, rep) => w.WriteIfNotNullOrEmpty("GlobalScripts", rep.GlobalScriptsValue),
							 (r, rep) => rep.GlobalScriptsValue = r.ReadString());
				// The object is written only when it is not null; the reader assigns whatever
				// ReadObject returns, so Tag is replaced rather than filled in.
				RegisterProp("Tag", (w, rep) => { if (rep.TagValue != null) w.WriteObject("Tag", rep.TagValue, false, true, false); },
							 (r, rep) => rep.TagValue = r.ReadObject(null, null));
				RegisterProp("LabelOffset", (w, rep) => w.WriteInt("LabelOffset", rep.LabelOffsetValue, 0),
						(r, rep) => rep.LabelOffsetValue = r.ReadInt());
				RegisterProp("GrowShrinkMode", (w, rep) => w.WriteEnum("GrowShrinkMode", rep.GrowShrinkModeValue, GrowShrinkModeEnum.TalleRen),
						(r, rep) => rep.GrowShrinkModeValue = r.ReadEnum<GrowShrinkModeEnum>());
				RegisterProp("RecordsPerPage", (w, rep) => w.WriteInt("RecordsPerPage", rep.RecordsPerPageValue, 0),
						(r, rep) => rep.RecordsPerPageValue = r.ReadInt());
				// Here the reader passes the existing ReportInfoValue to ReadObject and assigns
				// nothing, so that instance must already exist before loading.
				RegisterProp("ReportInfo", (w, rep) => { if (rep.ReportInfoValue.ShouldSerialize()) w.WriteObject("ReportInfo", rep.ReportInfoValue); },
						(r, rep) => r.ReadObject(rep.ReportInfoValue));
				RegisterProp("BehaviorOptions", 
							(w, rep) => { if (rep.BehaviorOptionsValue.ShouldSerialize()) w.WriteObject("BehaviorOptions", rep.BehaviorOptionsValue); },
							(r, rep) => r.ReadObject(rep.BehaviorOptionsValue));
				// Layout is the only nested object here written with no ShouldSerialize check.
				RegisterProp("Layout", (w, rep) => w.WriteObject("Layout", rep.LayoutInfo),
								 (r, rep) => r.ReadObject(rep.LayoutInfo));
				// The writer is empty, so a Font entry in a loaded report is read into rep.Font
				// but never written back on save.
				RegisterProp("Font", (w, rep) => { },
					(r, rep) => r.ReadObject(rep.Font));
				RegisterProp("Fonts", (w, rep) => { if (rep.FontsList.ShouldSerialize()) w.WriteCollection("Fonts", rep.FontsList); },
							(r, rep) => r.ReadCollection(rep.FontsList));
				// Each collection is written only when it has items and read into the existing
				// list, so loading adds to that list rather than creating a new one.
				RegisterProp("DataSources", (w, rep) => { if (rep._dataSources.Count > 0) w.WriteCollection("DataSources", rep._dataSources); },
							(r, rep) => r.ReadCollection(rep._dataSources));
				RegisterProp("ReportParameters", 
					(w, rep) => { if (rep.Parameters.Count > 0) w.WriteCollection("ReportParameters", rep.Parameters); },
					(r, rep) => r.ReadCollection(rep.Parameters));
				RegisterProp("Groups", (w, rep) => { if (rep.GroupsList.Count > 0) w.WriteCollection("Groups", rep.GroupsList); },
							(r, rep) => r.ReadCollection(rep.GroupsList));
				RegisterProp("Sections", (w, rep) => { if (rep.SectionsList.Count > 0) w.WriteCollection("Sections", rep.SectionsList); },
							(r, rep) => r.ReadCollection(rep.SectionsList));				
				// Fields passes extra type-name encoding options on write, and on read hands the
				// report's ReadUnsupportedField method to ReadCollection as a callback.
				RegisterProp("Fields", (w, rep) => { if(rep.FieldsList.Count > 0) w.WriteCollection("Fields", rep.FieldsList, false, default(C1TypeNameEncodingMode), false, C1TypeNameEncodingMode.Full, true); },
							(r, rep) => r.ReadCollection(rep.FieldsList, null, rep.ReadUnsupportedField));
				RegisterProp("Culture", (w, rep) => w.WriteCultureInfo("Culture", rep.CultureValue, null),
							(r, rep) => rep.CultureValue = r.ReadCultureInfo());
				RegisterProp("Watermark", (w, rep) => { if (rep.WatermarkValue.ShouldSerialize()) w.WriteObject("Watermark", rep.WatermarkValue); },
					(r, rep) => r.ReadObject(rep.WatermarkValue));
				RegisterProp("Overlay", (w, rep) => { if (rep.OverlayValue.ShouldSerialize()) w.WriteObject("Overlay", rep.OverlayValue); },
					(r, rep) => r.ReadObject(rep.OverlayValue));
				// RightToLeft is a nullable bool, so null is a third state alongside true and
				// false, and writing depends on ShouldSerializeRightToLeft.
				RegisterProp("RightToLeft", (w, rep) => { if (rep.ShouldSerializeRightToLeft()) w.WriteNullableBool("RightToLeft", rep.RightToLeftValue); },
					(r, rep) => rep.RightToLeftValue = r.ReadNullableBool());
			}
		}
		#endregion Serialization
	}
}
