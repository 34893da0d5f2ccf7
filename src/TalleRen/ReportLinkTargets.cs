using System;
using System.ComponentModel;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.Serialization;
using TalleRen.ScriptEngine;

namespace TalleRen {
    /// <summary>
    /// The base abstract class for all types of link targets.
    /// </summary>
    public abstract class ReportLinkTargetBase : ICloneableObject, IScriptContextProvider, IC1Serializable {
        /// <summary>
        /// This is the same field as Host. It receives change notifications and provides the script
        /// context; null means detached.
        /// </summary>
        IScriptContextProvider _owner;

        internal abstract bool ShouldSerialize();
        internal abstract IC1PropsTable GetPropsTable();

        internal abstract void ResetValueState();
        internal abstract void BeforeRender();
        internal abstract void AfterRender();
        /// <summary>
        /// This must return a fresh instance of the exact runtime type, because AssignOrReplace
        /// relies on it to switch target types.
        /// </summary>
        internal abstract ReportLinkTargetBase CreateSame();

        internal virtual void Serialize(C1WriterBase w) {
            GetPropsTable().Serialize(w, this);
        }

        internal virtual void Deserialize(C1ReaderBase r) {
            GetPropsTable().Deserialize(r, this);
        }

        internal void NotifyChanged() {
            if(_owner != null) {
                _owner.OnChanged(this);
            }
        }

        /// <summary>
        /// Both target and source must be non-null; GetType on either one throws
        /// NullReferenceException otherwise.
        /// </summary>
        internal static void AssignOrReplace(ref ReportLinkTargetBase target, ReportLinkTargetBase source) {
            // When the types differ, target becomes a new instance of the source type that keeps
            // the old owner, so notifications still reach the same hyperlink. When they match, the
            // existing instance is updated in place. Source itself is never stored.
            if(target.GetType() != source.GetType()) {
                var owner = target._owner;
                target = source.CreateSame();
                target._owner = owner;
            }
            // Runs in both branches. Each derived AssignFrom copies values only from a source of
            // its own type.
            target.AssignFrom(source);
        }

        internal IScriptContextProvider Host {
            get { return _owner; }
            set { _owner = value; }
        }

        #region ** object model

        /// <summary>
        /// Assigns properties from <paramref name="source"/> parameter without create new instance
        /// </summary>
        /// <param name="source"></param>
        public virtual void AssignFrom(ReportLinkTargetBase source) {
        }
        #endregion

        #region ICloneableObject Members

        object ICloneableObject.CreateSame() {
            return CreateSame();
        }

        void ICloneableObject.AssignFrom(object source) {
            AssignFrom((ReportLinkTargetBase)source);
        }
        #endregion

        #region ** IScriptContextProvider

        ReportScriptContextBase IScriptContextProvider.ScriptContext {
            get {
                if(_owner != null)
                    return _owner.ScriptContext;
                else
                    return null;
            }
        }

        void IScriptContextProvider.OnChanged(object o) {
            NotifyChanged();
        }

        #endregion

        #region ** IC1Serializable

        void IC1Serializable.Serialize(C1WriterBase w) {
            GetPropsTable().Serialize(w, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase r) {
            GetPropsTable().Deserialize(r, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase r) { }
        #endregion

        internal class ReportPropsTable<T> : C1PropsTable<T> where T : ReportLinkTargetBase {
        }
    }

    /// <summary>
    /// Defines a <see cref="ReportHyperlink"/> which jumps to some bookmark in the current document or opens a report with specified parameters.
    /// </summary>
    public class ReportLinkTargetBookmark : ReportLinkTargetBase, IReportParameterValuesOwner {
        static readonly BookmarkPropsTable serTable = new BookmarkPropsTable();

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportLinkTargetBookmark"/> class.
        /// </summary>
        public ReportLinkTargetBookmark() {
            _bookmark = new ScriptStringValue() { Owner = this };
            _parValues = new ReportParameterValues() { Owner = this };
        }
        #endregion

        #region ** fields
        private ScriptStringValue _bookmark;
        private FlexReport _report;
        private ReportParameterValues _parValues;

        #endregion

        #region ** methods

        internal override bool ShouldSerialize() {
            // A non-null Report counts as non-default even when the bookmark and parameter values
            // are empty.
            return ShouldSerializeBookmark() || Report != null || ShouldSerializeParameterValues();
        }

        private bool ShouldSerializeBookmark() {
            return Bookmark.ShouldSerialize();
        }

        private void ResetBookmark() {
            Bookmark.Clear();
        }

        private bool ShouldSerializeParameterValues() {
            // An empty parameter collection is not written.
            return _parValues.Count > 0;
        }

        private void ResetParameterValues() {
            _parValues.Clear();
        }

        internal override IC1PropsTable GetPropsTable() {
            return serTable;
        }

        internal override void ResetValueState() {
            _bookmark.ResetValue();
            _parValues.ResetAllValues();
        }

        /// <summary>
        /// Only the bookmark is deinitialized before rendering. Parameter values are deinitialized
        /// only in AfterRender.
        /// </summary>
        internal override void BeforeRender() {
            _bookmark.Deinit();
        }

        internal override void AfterRender() {
            _bookmark.Deinit();
            _parValues.DeinitAll();
        }

        internal override ReportLinkTargetBase CreateSame() {
            return new ReportLinkTargetBookmark();
        }
        #endregion

        #region public

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            // Example: report name "Sales" with bookmark "Top" gives "Sales\Top". Only the
            // bookmark gives "Top", and only the report gives "Sales". Neither gives the bracketed
            // none text. A report with an empty ReportName behaves like no report.
            string targetBookmarkValue = string.Empty;
            if(_report != null)
                targetBookmarkValue += _report.ReportName;
            if (ShouldSerializeBookmark()) {
                if(string.IsNullOrEmpty(targetBookmarkValue)) targetBookmarkValue = _bookmark.ToString();
                else targetBookmarkValue = targetBookmarkValue + "\\" + _bookmark.ToString();
            }

            if(!string.IsNullOrEmpty(targetBookmarkValue)) return targetBookmarkValue;
            else return Strings.GetNoneInBrackets();
        }
        #endregion

        #region ** object model

        /// <summary>
        /// Assigns properties from <paramref name="source"/> parameter without create new instance
        /// </summary>
        /// <param name="source"></param>
        public override void AssignFrom(ReportLinkTargetBase source) {
            base.AssignFrom(source);

            var bookmarkSource = source as ReportLinkTargetBookmark;
            // A source of another type leaves this instance unchanged.
            if(bookmarkSource == null) return;

            _bookmark.AssignFrom(bookmarkSource._bookmark);
            _parValues.AssignFrom(bookmarkSource._parValues);
            // The report is shared by reference, so both targets point at the same FlexReport
            // instance.
            _report = bookmarkSource._report;
        }

        /// <summary>
        /// Gets or sets the <see cref="FlexReport"/> object which should be opened.
        /// </summary>
        [C1Description("ReportLinkTarget.Report", "Specifies C1FlexReport object which should be opened.")]
        [DefaultValue(null)]
        public FlexReport Report {
            get { return _report; }
            set {
                // Reference comparison: only a different instance raises a notification.
                if(_report != value) {
                    _report = value;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text (expression or string constant) that specifies the bookmark within the current report. (To associate a bookmark with an object, use the object's Bookmark property.)
        /// </summary>
        [C1Description("ReportLinkTarget.Bookmark", "Text or expression yielding the bookmark in the current report. (To associate a bookmark with an object, use the object's Bookmark property.)")]
        public ScriptStringValue Bookmark {
            get { return _bookmark; }
            set {
                if(_bookmark.SetProp(value))
                    NotifyChanged();
            }
        }

        /// <summary>
        /// The list of named values that will be assigned to the parameters of the report.
        /// </summary>
        [C1Description("ReportLinkTarget.ParameterValues", "The list of named values that will be assigned to the parameters of the report.")]
        public ReportParameterValues ParameterValues {
            get { return _parValues; }
        }
        #endregion

        #region IReportParameterValuesOwner
        FlexReport IReportParameterValuesOwner.Report {
            // Resolved through Host's script context, not through the Report property. It is null
            // when the target is detached or no script context is available.
            get { return Host != null && Host.ScriptContext != null ? Host.ScriptContext.Report : null; }
        }
        #endregion

        internal class BookmarkPropsTable : ReportPropsTable<ReportLinkTargetBookmark> {
            const string Bookmark = "Bookmark";
            const string Report = "Report";
            const string ParameterValues = "ParameterValues";

            public BookmarkPropsTable() {
                RegisterProp(Bookmark, (w, o) => { if(o.ShouldSerializeBookmark()) w.WriteObject(Bookmark, o._bookmark); }, (r, o) => r.ReadObject(o._bookmark));
                // Report is written with no default check. It is read by direct assignment,
                // bypassing the setter, so loading raises no change notification.
                RegisterProp(Report, (w, o) => w.WriteSubreport(Report, o._report), (r, o) => o._report = r.ReadSubreport());
                RegisterProp(ParameterValues, (w, o) => { if(o.ShouldSerializeParameterValues()) w.WriteCollection(ParameterValues, o._parValues, false, false, false, true); }, (r, o) => r.ReadCollection(o._parValues));
            }
        }
    }

    /// <summary>
    /// Defines a <see cref="ReportHyperlink"/> which jumps to some external Url.
    /// </summary>
    public class ReportLinkTargetUrl : ReportLinkTargetBase {
        private ScriptStringValue _url;

        static readonly UrlPropsTable serTable = new UrlPropsTable();

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportLinkTargetUrl"/> class.
        /// </summary>
        public ReportLinkTargetUrl() {
            _url = new ScriptStringValue() { Owner = this };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportLinkTargetUrl"/> class with specified URL.
        /// </summary>
        /// <param name="target">The URL, it may be an expression.</param>
        public ReportLinkTargetUrl(string target) : this() {
            _url.SetProp((ScriptStringValue)target);
        }

        internal override bool ShouldSerialize() {
            // An unset URL means the default, empty URL target.
            return ShouldSerializeUrl();
        }

        private bool ShouldSerializeUrl() {
            return _url.ShouldSerialize();
        }

        private void ResetUrl() {
            _url.Clear();
        }

        internal override IC1PropsTable GetPropsTable() {
            return serTable;
        }

        internal override void ResetValueState() {
            _url.ResetValue();
        }

        internal override void BeforeRender() {
            _url.Deinit();
        }

        internal override void AfterRender() {
            _url.Deinit();
        }

        internal override ReportLinkTargetBase CreateSame() {
            return new ReportLinkTargetUrl();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            return string.Format(Strings.ReportLinkTagetUrlToStringFmt, 
                (this.ShouldSerialize() ? _url.ToString() : Strings.GetNoneInBrackets()));
        }


        #region ** object model

        /// <summary>
        /// Assigns properties from <paramref name="source"/> parameter without create new instance
        /// </summary>
        /// <param name="source"></param>
        public override void AssignFrom(ReportLinkTargetBase source) {
            base.AssignFrom(source);

            var urlSource = source as ReportLinkTargetUrl;
            if(urlSource == null) return;

            _url.AssignFrom(urlSource._url);
        }

        /// <summary>
        /// Gets or sets the URL, expression.
        /// </summary>
        [C1Description("ReportLinkTargetUrl.Url", "The file or URL to open.")]
        public ScriptStringValue Url {
            get { return _url; }
            set {
                if(_url.SetProp(value))
                    NotifyChanged();
            }
        }
        #endregion

        internal class UrlPropsTable : ReportPropsTable<ReportLinkTargetUrl> {
            const string Url = "Url";

            public UrlPropsTable() {
                RegisterProp(Url, (w, o) => { if(o.ShouldSerializeUrl()) w.WriteObject(Url, o._url); }, (r, o) => r.ReadObject(o._url));
            }
        }
    }

    /// <summary>
    /// Defines a <see cref="ReportHyperlink"/> which executes some script.
    /// </summary>
    public class ReportLinkTargetScript : ReportLinkTargetBase {
        private string _script;

        static readonly ScriptPropsTable serTable = new ScriptPropsTable();

        internal override bool ShouldSerialize() {
            return ShouldSerializeScript();
        }

        private bool ShouldSerializeScript() {
            // Null and empty both count as an unset script.
            return !string.IsNullOrEmpty(_script);
        }

        private void ResetScript() {
            _script = null;
        }

        internal override IC1PropsTable GetPropsTable() {
            return serTable;
        }

        /// <summary>
        /// OnNavigate is a plain string rather than a script value, so there is no calculated state
        /// to reset, prepare or clear.
        /// </summary>
        internal override void ResetValueState() {
        }

        internal override void BeforeRender() {
        }

        internal override void AfterRender() {
        }

        internal override ReportLinkTargetBase CreateSame() {
            return new ReportLinkTargetScript();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            // Fixed text; the script content is never shown.
            return "Script";
        }

        #region ** object model

        /// <summary>
        /// Assigns properties from <paramref name="source"/> parameter without create new instance
        /// </summary>
        /// <param name="source"></param>
        public override void AssignFrom(ReportLinkTargetBase source) {
            base.AssignFrom(source);

            var scriptSource = source as ReportLinkTargetScript;
            if(scriptSource == null) return;

            _script = scriptSource._script;
        }

        /// <summary>
        /// Gets or sets the script
        /// </summary>
        [C1Description("ReportLinkTargetScript.OnNavigate", "The script to execute.")]
        public string OnNavigate {
            get { return _script; }
            set {
                // Strings compare by value, so assigning the same text raises no notification.
                if(_script != value) {
                    _script = value;
                    NotifyChanged();
                }
            }
        }
        #endregion

        internal class ScriptPropsTable : ReportPropsTable<ReportLinkTargetScript> {
            const string OnNavigate = "OnNavigate";

            public ScriptPropsTable() {
                // The read value is assigned to the field directly, so loading raises no change
                // notification.
                RegisterProp(OnNavigate, (w, o) => w.WriteIfNotNullOrEmpty(OnNavigate, o._script), (r, o) => o._script = r.ReadString());
            }
        }
    }
}
