using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data;
using TalleRen.Serialization;
using System.Text.RegularExpressions;
using C1.Interop;
using C1.Document.Serialization;
using TalleRen.ScriptEngine;
using TalleRen.Rendering;
using System.Threading;
using C1.Document;

namespace TalleRen
{
	/// <summary>
	/// The FlexReport class provides General report definition and data functionality.
	/// </summary>
	public partial class FlexReport : C1DocumentSource, IC1Serializable, GroupOrSection
	{
		internal partial class FlexReportPropsTable<T0> : C1.Document.Serialization.C1PropsTable<T0> where T0 : FlexReport
		{
			internal sealed partial class DelegateCache
			{
				internal void WriteGroups(C1.Document.Serialization.C1WriterBase w, T0 rep)
				{
					// An empty group list writes nothing, and reading such data leaves GroupsList
					// untouched.
					if (rep.GroupsList.Count > 0)
						w.WriteCollection("Groups", rep.GroupsList, false, false, false, true);
				}

				internal void ReadGroups(C1.Document.Serialization.C1ReaderBase r, T0 rep)
				{
					r.ReadCollection(rep.GroupsList, null);
				}

				internal void WriteSections(C1.Document.Serialization.C1WriterBase w, T0 rep)
				{
					if (rep.SectionsList.Count > 0)
						w.WriteCollection("Sections", rep.SectionsList, false, false, false, true);
				}

				internal void ReadSections(C1.Document.Serialization.C1ReaderBase r, T0 rep)
				{
					r.ReadCollection(rep.SectionsList, null);
				}

				internal void WriteFields(C1.Document.Serialization.C1WriterBase w, T0 rep)
				{
					// Field objects are written with full type names so that derived field types
					// can be recreated on load.
					if (rep.FieldsList.Count > 0)
						w.WriteCollection("Fields", rep.FieldsList, false, C1.Document.Serialization.C1TypeNameEncodingMode.Fast, false, C1.Document.Serialization.C1TypeNameEncodingMode.Full, true);
				}

				internal void ReadFields(C1.Document.Serialization.C1ReaderBase r, T0 rep)
				{
					// Entries whose type cannot be resolved are passed to ReadUnsupportedField
					// instead of failing the whole read.
					r.ReadCollection(rep.FieldsList, null, new C1.Document.Serialization.ReadUnknownObjectDelegate(rep.ReadUnsupportedField));
				}

				internal void WriteCulture(C1.Document.Serialization.C1WriterBase w, T0 rep)
				{
					// Culture is always written, unlike the other properties here, which are
					// skipped when at default.
					w.WriteCultureInfo("Culture", rep.CultureValue, null);
				}

				internal void ReadCulture(C1.Document.Serialization.C1ReaderBase r, T0 rep)
				{
					rep.CultureValue = r.ReadCultureInfo();
				}

				internal void WriteWatermark(C1.Document.Serialization.C1WriterBase w, T0 rep)
				{
					if (rep.WatermarkValue.ShouldSerialize())
						w.WriteObject("Watermark", rep.WatermarkValue, false, false);
				}

				internal void ReadWatermark(C1.Document.Serialization.C1ReaderBase r, T0 rep)
				{
					// Reads into the existing watermark object rather than replacing it, so
					// references to WatermarkValue stay valid.
					r.ReadObject(rep.WatermarkValue, null);
				}

				internal void WriteOverlay(C1.Document.Serialization.C1WriterBase w, T0 rep)
				{
					if (rep.OverlayValue.ShouldSerialize())
						w.WriteObject("Overlay", rep.OverlayValue, false, false);
				}

				internal void ReadOverlay(C1.Document.Serialization.C1ReaderBase r, T0 rep)
				{
					r.ReadObject(rep.OverlayValue, null);
				}

				internal void WriteRightToLeft(C1.Document.Serialization.C1WriterBase w, T0 rep)
				{
					if (rep.ShouldSerializeRightToLeft())
						w.WriteNullableBool("RightToLeft", rep.RightToLeftValue);
				}

				internal void ReadRightToLeft(C1.Document.Serialization.C1ReaderBase r, T0 rep)
				{
					rep.RightToLeftValue = r.ReadNullableBool();
				}
			}
		}

		/// <summary>
		/// Orders fields for layout by section, subsection, overlap and z-order, then top, anchor,
		/// background transparency and left.
		/// </summary>
		private class SectionFieldComparer : IComparer<FieldBase>
		{
			public int Compare(FieldBase a, FieldBase b)
			{
				if (a == b)
					return 0;

				// Fields sort first by section, then by subsection, so fields from different
				// sections never interleave whatever their positions.
				int dif = (int)a._section - (int)b._section;
				if (dif != 0)
					return dif;

				dif = a._subSectionIndex - b._subSectionIndex;
				if (dif != 0)
					return dif;

				// Fields whose tops fall within each other's vertical span are treated as one row
				// and ordered by ZOrder first; fields without such overlap skip straight to the
				// top comparison.
				if (a.Top >= b.Top && a.Top <= b.Top + b.Height ||
					b.Top >= a.Top && b.Top <= a.Top + a.Height)
				{
					dif = a.ZOrder - b.ZOrder;
					if (dif != 0)
						return dif;
				}

				// Tops are scaled by 100 before truncation so fractional differences of at least
				// 0.01 still order the fields; closer tops compare equal here. For example, tops
				// 10.005 and 10.0 give (int)0.5 = 0 and fall through to the next key.
				dif = (int)(a.Top * 100 - b.Top * 100);
				if (dif != 0)
					return dif;

				dif = (int)a.Anchor - (int)b.Anchor;
				if (dif != 0)
					return dif;

				// Among overlapping fields with different back colors, a field with a transparent
				// background sorts after the opaque one. This lets it draw on top instead of being
				// hidden.
				if (!C1Colors.AreColorsEqual(a.BackColor, b.BackColor) &&
					a.Bounds.IntersectsWith(b.Bounds))
				{
					if (C1Colors.IsTransparent(a.BackColor))
						return 1;
					if (C1Colors.IsTransparent(b.BackColor))
						return -1;
				}

				// Left is the last key, scaled by 100 like Top. Two distinct fields matching on
				// every key compare as 0, so their relative order is left to the sort.
				return (int)(a.Left * 100 - b.Left * 100);
			}

			/// <summary>
			/// Shared stateless instance, so callers need not allocate a comparer per sort.
			/// </summary>
			public static readonly SectionFieldComparer Instance = new SectionFieldComparer();
		}

		private class FlexReportSourceException : C1DocumentSourceException
		{
			public FlexReportSourceException() : base((string)null) { }
		}

		private class RecordProgress
		{
			public int RecordsDone, RecordCount;
			public DataHandler Handler;
		}

		private class RenderState
		{
			public int Depth;
			public BrickCollection<SectionBrick> Bricks;
			public RenderStateNode CurrentNode;
			public DataHandler Handler;
			public readonly List<SectionEntry> Entries = new List<SectionEntry>();

			/// <summary>
			/// Pushes a node that records the current Depth as its bookmark and links to the
			/// previous node. Pop must be called once per Push.
			/// </summary>
			public RenderStateNode Push()
			{
				RenderStateNode retValue = new RenderStateNode() { Next = this.CurrentNode, Bookmark = Depth, };
				this.CurrentNode = retValue;
				return retValue;
			}

			public RenderStateNode Pop()
			{
				RenderStateNode retValue = this.CurrentNode;
				// Pop on an empty stack throws, because CurrentNode is null.
				this.CurrentNode = this.CurrentNode.Next;
				return retValue;
			}

			public class RenderStateNode
			{
				public RenderStateNode Next;
				public int Bookmark, Level;
			}

			public class SectionEntry
			{
				public SectionTypeEnum Kind = SectionTypeEnum.Undefined;
				public SectionBrick Brick;
				public int Index;
			}
		}

		private class PageSectionState
		{
			public int RecordsDone, RecordCount;
			public DataHandler Handler;
			public SectionTypeEnum Kind = SectionTypeEnum.Undefined;

			public List<SectionRenderInfo> Entries
			{
				get { return entries; }
			}
			private List<SectionRenderInfo> entries = new List<SectionRenderInfo>();

			public class SectionRenderInfo
			{
				public Section Section;
				public double Height;
				public bool Visible;
				public bool PrintAtBottom;
				public bool AnyPrintAtBottom;
				public bool SubSectionPrintAtBottom;
				public DataScope Scope;
				public DataHandler Handler;
				public int Bookmark;
				public GroupRenderNode Context;
				public int GroupDepth;
				public List<Tuple<FieldBase, object>> FieldValues;

				public SectionRenderInfo(FlexReport report, DataHandler handler,
					Section section, List<Tuple<FieldBase, object>> fieldValues)
				{
					Scope = report.ReportScriptContextValue.DataScope;
					Handler = handler;
					Bookmark = Handler.GetBookmark();
					Context = report.CurrentSectionStateValue;
					GroupDepth = report.GroupStackValue.Depth;
					FieldValues = fieldValues;

					Section = section;
					Visible = Section.Visible;
					if (Visible)
					{
						Height = Section.RenderHeight;
						PrintAtBottom = Section.PrintAtPageBottom;
						// AnyPrintAtBottom is true if any visible subsection prints at page
						// bottom. SubSectionPrintAtBottom keeps only the value of the last visible
						// subsection.
						for (int i = 0; i < section.SubSections.Count; i++)
						{
							if (section.SubSections[i].Visible)
							{
								SubSectionPrintAtBottom = section.SubSections[i].PrintAtPageBottom;
								this.AnyPrintAtBottom |= SubSectionPrintAtBottom;
							}
						}
					}
					else
						Height = 0;
				}
			}
		}

		private class ProgressExecutionContext : IExecutionContext
		{
			private IExecutionContext context;
			public double Start, End;
			public ProgressExecutionContext(IExecutionContext context)
			{
				this.context = context;
			}

			bool IExecutionContext.OnLongOperation(double progress, bool infinite)
			{
				// Maps a child operation's 0..1 progress into the Start..End slice of the outer
				// range. For example, with Start 0.2, End 0.6 and progress 0.5, it reports 0.4.
				// The caller's infinite flag is always dropped.
				return context.OnLongOperation(Start + (End - Start) * progress, false);
			}

			System.Threading.CancellationToken IExecutionContext.CancellationToken
			{
				get
				{
					return context.CancellationToken;
				}
			}
		}

		private class DocumentHolder
		{
			public C1.Document.C1Document Document;
			public List<C1.Document.C1Page> Pages;
			public bool IsStale;

			public DocumentHolder(C1.Document.C1Document doc)
			{
				Document = doc;
				Document.MeasurementUnits = UnitTypeEnum.Twips;
				Document.CompatibilityOptions.BordersMode = C1.Document.BordersModeEnum.Word;
				Pages = new List<C1.Document.C1Page>();
				IsStale = true;
			}

			/// <summary>
			/// Clearing the document may reset units and border mode, so both are set again exactly
			/// as in the constructor.
			/// </summary>
			public void Reset()
			{
				Document.Clear();
				Document.MeasurementUnits = UnitTypeEnum.Twips;
				Document.CompatibilityOptions.BordersMode = C1.Document.BordersModeEnum.Word;
				Pages.Clear();
				IsStale = true;
			}
		}

		private class ReportFeatures : C1DocumentSourceFeatures
		{
			public override bool SupportsPaginated
			{
				get
				{
					return true;
				}
			}

			public override bool SupportsNonPaginated
			{
				get
				{
					return true;
				}
			}

			public override bool SupportsTextSearchInPaginatedMode
			{
				get
				{
					return true;
				}
			}

			public override bool SupportsTextSelectionInPaginatedMode
			{
				get
				{
					return true;
				}
			}
		}

		internal class PageLayoutState
		{
			public int PageY;
			public double PageHeight, MarginTop, MarginBottom;
			public int Columns;
			public double ColumnWidth, BodyTop, FooterTop, BodyBottom;
			public bool ShowHeader, ShowFooter;
			public List<ColumnLayoutState> ColumnLayouts = new List<ColumnLayoutState>();

			public void LoadPageLayout(Layout layout)
			{
				PageHeight = layout.PageSize.Height;
				MarginTop = layout.MarginTop;
				MarginBottom = layout.MarginBottom;
				Columns = layout.Columns;
				ColumnWidth = layout.Width;
				BodyTop = MarginTop;
				// The body ends at the bottom margin, and the footer starts there until a footer
				// height moves it.
				BodyBottom = PageHeight - MarginBottom;
				FooterTop = BodyBottom;
			}

			/// <summary>
			/// Zero page height and margins make BodyBottom and FooterTop 0. Only the column count
			/// and width are kept from the layout.
			/// </summary>
			public void ResetPageLayout(Layout layout)
			{
				PageHeight = 0;
				MarginTop = 0;
				MarginBottom = 0;
				Columns = layout.Columns;
				ColumnWidth = layout.Width;
				BodyTop = MarginTop;
				BodyBottom = PageHeight - MarginBottom;
				FooterTop = BodyBottom;
			}
		}

		internal class ColumnLayoutState
		{
			public int PageX, PageNo;
			public int PageCount;
			public double PageWidth, MarginLeft, MarginRight;
			public List<SectionBrick> Bricks = new List<SectionBrick>();

			public void LoadColumnLayout(Layout layout)
			{
				PageWidth = layout.PageSize.Width;
				MarginLeft = layout.MarginLeft;
				MarginRight = layout.MarginRight;
			}

			public void ResetColumnLayout(Layout layout)
			{
				// PageWidth covers the page width minus the left margin, with both margins
				// zeroed.
				PageWidth = layout.PageSize.Width - layout.MarginLeft;
				MarginLeft = 0;
				MarginRight = 0;
			}
		}

		private class GroupEntry : GroupOrSection
		{
			public Group Group;
			public DataScope ItemScope;
			public GroupKind Kind;
			public double FooterHeight;
			public bool IsActive;

			Section GroupOrSection.FooterSection
			{
				get { return this.Group.SectionFooter; }
			}

			DataScope GroupOrSection.ReportScope
			{
				get { return this.ItemScope; }
			}
		}

		private class GroupEntryList : List<GroupEntry>
		{
			public int Depth;
		}

		private class ReportVersion
		{
			private int major, minor, year, build, revision;

			public static int ParseOrDefault(string s, int defaultValue)
			{
				int value;
				if (int.TryParse(s, out value))
					return value;
				return defaultValue;
			}

			public static ReportVersion Parse(string s)
			{
				string[] parts = s.Split('.');
				// The version is accepted only as four dot-separated parts whose third part has at
				// least five characters, four for the year followed by the build. Otherwise it
				// returns null. For example, "4.0.20151.123" gives year 2015 and build 1.
				// Non-numeric pieces become 0.
				if (parts.Length != 4 || parts[2].Length < 5)
					return null;
				return new ReportVersion()
				{
					major = ParseOrDefault(parts[0], 0),
					minor = ParseOrDefault(parts[1], 0),
					year = ParseOrDefault(parts[2].Substring(0, 4), 0),
					build = ParseOrDefault(parts[2].Substring(4), 0),
					revision = ParseOrDefault(parts[3], 0),
				};
			}

			/// <summary>
			/// Compares version parts in order from major to revision, returning the first nonzero
			/// difference. Both arguments must be non-null.
			/// </summary>
			public static int Compare(ReportVersion a, ReportVersion b)
			{
				int dif = a.major - b.major;
				if (dif != 0)
					return dif;
				dif = a.minor - b.minor;
				if (dif != 0)
					return dif;
				dif = a.year - b.year;
				if (dif != 0)
					return dif;
				dif = a.build - b.build;
				if (dif != 0)
					return dif;
				return a.revision - b.revision;
			}

			public override string ToString()
			{
				// Year and build are printed together without a separator, which rebuilds the
				// third part of the parsed form.
				return string.Format("{0}.{1}.{2}{3}.{4}", major, minor, year, build, revision);
			}

			public int Major { get { return major; } }
			public int Minor { get { return minor; } }
			public int Year { get { return year; } }
			public int Build { get { return build; } }
			public int Revision { get { return revision; } }
		}

		private enum GroupKind
		{
			Header = 0,
			Detail = 1,
			Footer = 2,
		}
	}
}

internal class FieldList : TalleRen.FieldCollection
{
	internal FieldList(TalleRen.FlexReport report)
	{
		_report = report;
	}

	internal override void AddUntyped(object obj)
	{
		TalleRen.FieldBase item = (TalleRen.FieldBase)obj;
		item.ParentReport = _report;
		_items.Add(item);
		// Only this add path raises the serialize-added notification. AddItem only sets the parent.
		item.NotifySerializeAdded();
	}

	internal override void AddItem(TalleRen.FieldBase item)
	{
		item.ParentReport = Report;
		_items.Add(item);
	}

	/// <summary>
	/// Detaches the item's parent report before removing it, so a removed field no longer refers to
	/// the report.
	/// </summary>
	internal override void RemoveItemAt(int index)
	{
		_items[index].ParentReport = null;
		_items.RemoveAt(index);
	}

	internal override void ClearItems()
	{
		foreach (TalleRen.FieldBase item in _items)
		{
			item.ParentReport = null;
		}
		_items.Clear();
	}

	internal List<TalleRen.FieldBase> ItemList
	{
		get { return _items; }
	}

	public override TalleRen.FieldBase this[int index]
	{
		get { return _items[index]; }
	}

	public override int Count
	{
		get { return _items.Count; }
	}

	public override TalleRen.FlexReport Report
	{
		get { return _report; }
	}

	private TalleRen.FlexReport _report;
	private List<TalleRen.FieldBase> _items = new List<TalleRen.FieldBase>();
}

namespace TalleRen
{
	/// <summary>
	/// Represents a calculated field in <see cref="DataSource"/>.
	/// </summary>
	public class CalculatedField : C1.Document.NamedObject, C1.Document.Serialization.IC1Serializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CalculatedField"/> class.
		/// </summary>
		public CalculatedField() : this(null, typeof(string), null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="CalculatedField"/> class.
		/// </summary>
		public CalculatedField(string name, Type type, string expression)
		{
			Name = name;
			_type = type;
			_expression = expression;
		}

		private Type _type;

		private bool ShouldSerializeType()
		{
			return _type != typeof(string);
		}

		private void ResetType()
		{
			Type = typeof(string);
		}

		private string _expression;

		private void NotifyDefinitionChanged()
		{
			FlexReport rep = ParentReport;
			if (rep != null)
				rep.OnReportDefinitionChanged();
		}

		/// <summary>
		/// Sets the name of the field.
		/// </summary>
		protected override void SetName(string value)
		{
			base.SetName(value);
			NotifyDefinitionChanged();
		}


		/// <summary>
		/// Creates another object with exactly the same settings as the object that the method is called from.
		/// </summary>
		public override object CreateSame()
		{
			// Returns a blank field. AssignFrom has to be called afterwards to copy the settings.
			return new CalculatedField();
		}

		/// <summary>
		/// Assigns settings from <paramref name="source"/>.
		/// </summary>
		public override void AssignFrom(object source)
		{
			CalculatedField fc = source as CalculatedField;
			if (fc != null)
			{
				Name = fc.Name;
				// Expression and type are assigned to the backing fields directly, so the owning
				// data source is not refreshed by these two. Only the Name setter notifies.
				_expression = fc.Expression;
				_type = fc.Type;
			}
		}


		/// <summary>
		/// Gets the <see cref="FlexReport"/> this calculated field belongs to.
		/// </summary>
		[Browsable(false)]
		public FlexReport ParentReport
		{
			get
			{
				if (this.DataSource != null)
					return this.DataSource.ParentReport;
				return null;
			}
		}

		/// <summary>
		/// Gets the <see cref="CalculatedFieldCollection"/> this calculated field belongs to.
		/// </summary>
		[Browsable(false)]
		public CalculatedFieldCollection Owner
		{
			get { return (CalculatedFieldCollection)base.Owner; }
		}

		/// <summary>
		/// Gets the <see cref="DataSource"/> this calculated field belongs to.
		/// </summary>
		[Browsable(false)]
		public DataSource DataSource
		{
			get
			{
				if (Owner != null)
					return Owner.Owner;
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the type of this calculated field.
		/// </summary>
		[C1Category("Data")]
		[C1Description("CalculatedField.Type", "The data type of the current field.")]
		public Type Type
		{
			get { return _type; }
			set
			{
				// Setting the same value is a no-op, which avoids refreshing the data source and
				// raising a definition change.
				if (_type == value)
					return;
				_type = value;
				if (this.DataSource != null)
					this.DataSource.ReleaseLinkData();
				NotifyDefinitionChanged();
			}
		}

		/// <summary>
		/// Gets or sets the expression used to calcualte the field's value.
		/// </summary>
		[C1Category("Data")]
		[C1Description("CalculatedField.Expression", "The expression used to calcualte the field's value.")]
		public string Expression
		{
			get { return _expression; }
			set
			{
				if (_expression == value)
					return;
				_expression = value;
				if (this.DataSource != null)
					this.DataSource.ReleaseLinkData();
				NotifyDefinitionChanged();
			}
		}

		/// <summary>
		/// Serializes the object to a <see cref="C1.Document.Serialization.C1WriterBase"/> object.
		/// </summary>
		void C1.Document.Serialization.IC1Serializable.Serialize(C1.Document.Serialization.C1WriterBase writer)
		{
			s_cps.Serialize(writer, this);
		}

		/// <summary>
		/// Restores the object from a <see cref="C1.Document.Serialization.C1ReaderBase"/> object.
		/// </summary>
		void C1.Document.Serialization.IC1Serializable.Deserialize(C1.Document.Serialization.C1ReaderBase reader)
		{
			s_cps.Deserialize(reader, this);
		}

		void C1.Document.Serialization.IC1Serializable.ReadProp(C1.Document.Serialization.C1ReaderBase reader)
		{
		}

		private static readonly CalculatedFieldPropsTable s_cps = new CalculatedFieldPropsTable();

		private class CalculatedFieldPropsTable : C1.Document.Serialization.C1PropsTable<CalculatedField>
		{
			public CalculatedFieldPropsTable()
			{
				base.RegisterProp(NameProp, (C1.Document.Serialization.C1WriterBase w, CalculatedField o) =>
				{
					w.WriteString(NameProp, o.Name);
				}, (C1.Document.Serialization.C1ReaderBase r, CalculatedField o) =>
				{
					o.Name = r.ReadString();
				});
				base.RegisterProp(ExpressionProp, (C1.Document.Serialization.C1WriterBase w, CalculatedField o) =>
				{
					// An empty expression is not written, so it reads back as unset.
					w.WriteIfNotNullOrEmpty(ExpressionProp, o._expression);
				}, (C1.Document.Serialization.C1ReaderBase r, CalculatedField o) =>
				{
					o._expression = r.ReadString();
				});
				base.RegisterProp(TypeProp, (C1.Document.Serialization.C1WriterBase w, CalculatedField o) =>
				{
					// The string type is the default and is omitted, so absent data reads back as
					// the constructor's typeof(string).
					if (o.ShouldSerializeType())
						w.WriteType(TypeProp, o._type, null);
				}, (C1.Document.Serialization.C1ReaderBase r, CalculatedField o) =>
				{
					o._type = r.ReadType();
				});
			}

			// Name of "Name" property as it appears in serialized data.
			private const string NameProp = "Name";
			// Name of "Expression" property as it appears in serialized data.
			private const string ExpressionProp = "Expression";
			// Name of "Type" property as it appears in serialized data.
			private const string TypeProp = "Type";
		}
	}

	/// <summary>
	/// Collection class that stores calculated fields.
	/// </summary>
	public class CalculatedFieldCollection : ReportNamedCollection<CalculatedField>
	{
		internal CalculatedFieldCollection(DataSource ds)
		{
			base.Owner = ds;
		}

		/// <summary>
		/// Every structural change to the collection refreshes the owning data source through
		/// ReleaseLinkData().
		/// </summary>
		protected override void InsertItem(int index, CalculatedField item)
		{
			base.InsertItem(index, item);
			Owner.ReleaseLinkData();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Owner.ReleaseLinkData();
		}

		protected override void SetItem(int index, CalculatedField item)
		{
			base.SetItem(index, item);
			Owner.ReleaseLinkData();
		}

		/// <summary>
		/// Gets the data source that owns this collection of calculated fields.
		/// </summary>
		public DataSource Owner
		{
			get { return (DataSource)base.Owner; }
		}

		public override FlexReport Report
		{
			get
			{
				if (Owner != null)
					return Owner.ParentReport;
				return null;
			}
		}
	}
}

namespace TalleRen
{
	/// <summary>
	/// Exception that can be thrown by subclasses of <see cref="DataSource"/> class.
	/// </summary>
	public class DataAccessException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessException"/> class.
		/// </summary>
		public DataAccessException()
			: base()
		{ }
		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessException"/> class.
		/// with a specified error message.
		/// </summary>
		/// <param name="msg">The message to display with this exception.</param>
		public DataAccessException(string msg)
			: base(msg)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessException"/> class with a
		/// specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="msg">The message to display with this exception.</param>
		/// <param name="x">The exception from which this object is created.</param>
		public DataAccessException(string msg, Exception x)
			: base(msg, x)
		{ }
	}

	/// <summary>
	/// Represents a data source field - represented by a group of characteristics 
	/// (like Name, Type) and an associated property (Value).
	/// </summary>
	public abstract class DataField : IFieldValueSource
	{
		object IFieldValueSource.GetValue()
		{
			return Value;
		}

		/// <summary>
		/// The name of the data source field.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Indicates whether the data source field is calculated.
		/// </summary>
		public abstract bool Calculated { get; }

		/// <summary>
		/// The type of the data source field.
		/// </summary>
		public abstract Type Type { get; }

		/// <summary>
		/// The value of the data source field.
		/// </summary>
		public abstract object Value { get; }
	}

	/// <summary>
	/// Represents a collection of DataField objects.
	/// </summary>
	public class DataFieldCollection : ReadOnlyCollection<DataField>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataFieldCollection"/> class.
		/// </summary>
		/// <param name="list">The list of the <see cref="DataField"/> items to put 
		/// into this collection.</param>
		internal DataFieldCollection(IList<DataField> list) : base(list)
		{
			// Lookup by name ignores case. A duplicate name, when compared ordinally ignoring
			// case, makes the constructor throw.
			FieldsByName = new Dictionary<string, DataField>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < list.Count; i++)
				FieldsByName.Add(list[i].Name, list[i]);
		}
		
		/// <summary>
		/// Finds the index of a data field with a given name.
		/// </summary>
		/// <param name="name">The name of a field in this collection.</param>
		/// <returns>Index of a data field with given name or -1 if not found.</returns>
		public int IndexByName(string name)
		{
			// This linear search compares with the script engine's identifier rule, which may
			// differ from the dictionary's case-insensitive comparison.
			for (int i = 0; i < Count; i++)
				if (TalleRen.ScriptEngine.ScriptEngine.CompareIdent(this[i].Name, name) == 0)
					return i;
			return -1;
		}

		/// <summary>
		/// Gets the <see cref="DataField"/> in this collection with a specific name.
		/// </summary>
		public DataField this[string name]
		{
			get
			{
				DataField df;
				// An unknown name throws instead of returning null. Use IndexByName to probe for a
				// field.
				if (!FieldsByName.TryGetValue(name, out df))
					throw new Exception(string.Format(Strings.FieldNotFound, name));
				return df;
			}
		}

		internal readonly Dictionary<string, DataField> FieldsByName;
	}
}

namespace TalleRen
{
	/// <summary>
	/// Wrapper for DataHandler.GetBookmark/SetBookmark methods using the 'using' C# keyword.
	/// </summary>
	/// <example>
	/// <code>
	/// using (new BookmarkHolder(dh))
	/// {
	///     // At the exit from this code block
	///     // dh.SetBookmark will be called automatically
	/// }
	/// </code>
	/// </example>
	public struct BookmarkHolder : IDisposable
	{
		private DataHandler _dataHandler;
		private int _bookmark;

		/// <summary>
		/// Initializes a new instance of <see cref="BookmarkHolder"/> class and stores
		/// the current bookmark in the specified DataHandler.
		/// </summary>
		/// <param name="dataHandler"></param>
		public BookmarkHolder(DataHandler dataHandler)
		{
			_dataHandler = dataHandler;
			// The bookmark is captured at construction. A default instance has no handler, so its
			// Dispose does nothing.
			_bookmark = _dataHandler.GetBookmark();
		}

		/// <summary>
		/// Performs DataHandler.SetBookmark operation.
		/// </summary>
		public void Dispose()
		{
			if (_dataHandler != null)
			{
				_dataHandler.SetBookmark(_bookmark);
				// Clearing the handler makes a repeated Dispose a no-op.
				_dataHandler = null;
			}
		}
	}
}
