/*
 * Turns a report hyperlink into a document hyperlink. The hyperlink holds a status-text expression
 * and one link target: a URL (the default), a bookmark with an optional report and parameters, or
 * a script. Changes in the status text or the target reach this object through OnChanged and are
 * passed on to the owner, and script context is looked up through the owner. PrepareRender and
 * AfterRender clear the evaluated status text and forward to the target's render hooks, while
 * Build reads the evaluated values. Serialization uses one static props table that writes a
 * property only when it differs from its default.
 */
using System;
using System.IO;
using System.Collections.Generic;

using TalleRen.ScriptEngine;
using C1.Document.Serialization;
using TalleRen.Serialization;

namespace TalleRen {
    /// <summary>
    /// Specifies the visual appearance and behavior of a hyperlink.
    /// </summary>
    public class ReportHyperlink : IScriptContextProvider, IC1Serializable {
        #region ** fields
        private IScriptContextProvider _owner;
        private ScriptStringValue _StatusText;
        private ReportLinkTargetBase _target;
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportHyperlink"/> class.
        /// </summary>
        public ReportHyperlink() {
            // The status text's owner is this hyperlink, so its edits bubble up through OnChanged.
            _StatusText = new ScriptStringValue() { Owner = this };
            // A new hyperlink starts with an empty URL target, and ShouldSerializeLinkTarget
            // treats that as the default.
            _target = new ReportLinkTargetUrl() { Host = this };
        }
        #endregion

        #region ** Serialization

        #region * object model
        /// <summary>
        /// Shared by every instance; it holds only the read and write delegates, which take the
        /// hyperlink as a parameter.
        /// </summary>
        static readonly HyperlinkPropsTable serTable = new HyperlinkPropsTable();

        /// <summary>
        /// Returns a value indicating whether any property differs from its default value.
        /// </summary>
        public bool ShouldSerialize() {
            return ShouldSerializeStatusText() || ShouldSerializeLinkTarget();
        }
        
        /// <summary>
        /// Resets all properties to default values.
        /// </summary>
        public void Reset() {
            ResetStatusText();
            ResetLinkTarget();
        }

        private bool ShouldSerializeStatusText() {
            return StatusText.ShouldSerialize();
        }

        private void ResetStatusText() {
            StatusText.Clear();
        }

        private bool ShouldSerializeLinkTarget() {
            // Any non-URL target is written even when it is empty, but a URL target is written
            // only if its Url has data. For example, a fresh hyperlink returns false here, so
            // LinkTarget is omitted.
            return LinkTarget.GetType() != typeof(ReportLinkTargetUrl) || LinkTarget.ShouldSerialize();
        }

        private void ResetLinkTarget() {
            // The setter either copies into the current target, which clears the Url, or swaps in
            // a URL target that keeps the old host. In both cases a change notification is raised.
            LinkTarget = new ReportLinkTargetUrl() { Host = this };
        }
        #endregion

        #region ** owned objects implementation

        void NotifyChanged() {
            if(_owner != null)
                _owner.OnChanged(this);
        }
        #endregion

        #endregion

        #region ** methods

        /// <summary>
        /// Resets the calculated values.
        /// </summary>
        public void ResetValue() {
            _StatusText.ResetValue();
            // Resets the target's calculated values through its own ResetValueState.
            _target.ResetValueState();
        }

        internal void PrepareRender() {
            _StatusText.Deinit();
            _target.BeforeRender();
        }

        /// <summary>
        /// Clears the values calculated during rendering.
        /// </summary>
        public void AfterRender() {
            _StatusText.Deinit();
            _target.AfterRender();
        }

        /// <summary>
        /// Builds the document hyperlink for the current target.
        /// </summary>
        public C1.Document.C1Hyperlink Build() {
            // Target kinds are tested in turn: bookmark, then URL, then script. The first kind
            // that yields a usable link wins.
            var bookmarkTarget = _target as ReportLinkTargetBookmark;
            if(bookmarkTarget != null) {
                // With no report and no parameters, the link points to a bookmark in the current
                // document. If that bookmark evaluates to empty, the URL and script casts both
                // fail and Build returns null.
                if(bookmarkTarget.Report == null && bookmarkTarget.ParameterValues.Count <= 0) {
                    var targetBookmarkValue = bookmarkTarget.Bookmark.Value;
                    if(!string.IsNullOrEmpty(targetBookmarkValue))
                        return new C1.Document.C1Hyperlink(new C1.Document.C1LinkTarget(null, targetBookmarkValue), _StatusText.Value);
                } else {
                    Dictionary<string, object> targetParameterValues = null;
                    // The dictionary stays null when there are no parameters.
                    if(bookmarkTarget.ParameterValues.Count > 0) {
                        targetParameterValues = new Dictionary<string, object>();
                        // Dictionary.Add throws ArgumentException if two parameter values share a
                        // name. The stored value is the evaluated Value of each parameter's
                        // expression.
                        foreach(ReportParameterValue parValue in bookmarkTarget.ParameterValues)
                            targetParameterValues.Add(parValue.Name, parValue.Value.Value);
                    }

                    byte[] bookmarkTargetReportBytes = null;
                    // With parameters but no report, the action gets null bytes.
                    if(bookmarkTarget.Report != null) {
                        using(MemoryStream stream = new MemoryStream()) {
                            // The report is serialized into memory so the action carries a
                            // standalone copy of it rather than a reference.
                            bookmarkTarget.Report.Save(stream, true, true, false, FontEmbedType.None);
                            stream.Flush();
                            bookmarkTargetReportBytes = stream.ToArray();
                        }
                    }
                    // This branch passes no status text, so the status line stays empty for report
                    // links.
                    return new C1.Document.C1Hyperlink(new C1.Document.C1LinkTarget(new RenderReportAction(bookmarkTargetReportBytes, targetParameterValues), bookmarkTarget.Bookmark.Value));
                }
            }

            var urlTarget = _target as ReportLinkTargetUrl;
            if (urlTarget != null) {
                var urlTargetValue = urlTarget.Url.Value;
                // An unset or empty URL gives no link.
                if(!string.IsNullOrEmpty(urlTargetValue))
                    return new C1.Document.C1Hyperlink(new C1.Document.C1LinkTargetFile(urlTargetValue), _StatusText.Value);
            }

            var scriptTarget = _target as ReportLinkTargetScript;
            if(scriptTarget != null) {
                // Script links also get no status text.
                if(!string.IsNullOrEmpty(scriptTarget.OnNavigate))
                    return new C1.Document.C1Hyperlink(new C1.Document.C1LinkTarget(new ExecuteScriptAction(scriptTarget.OnNavigate), null));
            }

            // Reached when the target's key value is empty or the target is none of the three
            // known kinds.
            return null;
        }
        #endregion

        #region public

        /// <summary>
        /// Owner of the object.
        /// </summary>
        public IScriptContextProvider Owner {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            return _target.ToString();
        }

        #endregion

        #region ** object model


        /// <summary>
        /// Assigns properties from <paramref name="source"/> parameter.
        /// </summary>
        /// <param name="source"></param>
        public void AssignFrom(ReportHyperlink source) {
            _StatusText.AssignFrom(source._StatusText);
            // The target is replaced only when the two types differ. Even then the existing host
            // is kept, so this hyperlink stays the target's owner.
            ReportLinkTargetBase.AssignOrReplace(ref _target, source._target);
        }

        /// <summary>
        /// Gets or sets the text (expression or literal) to display in the status line when the mouse is over the hyperlink.
        /// To associate a status string with an object, use the object's StatusText property.
        /// </summary>
        [C1Description("ReportHyperlink.StatusText", "Text or expression yielding the text shown in the status line when the mouse is over the hyperlink.")]
        public ScriptStringValue StatusText {
            get { return _StatusText; }
            set {
                // Notifies the owner only when SetProp reports a change.
                if(_StatusText.SetProp(value))
                    NotifyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the target of the hyperlink (a bookmark within the current report, or an external URL).
        /// </summary>
        [C1Description("ReportHyperlink.LinkTarget", "The target of the hyperlink (a bookmark within the current report, or an external URL).")]
        public ReportLinkTargetBase LinkTarget {
            get { return _target; }
            set {
                // A target is required: null throws, and assigning the same instance does nothing
                // and raises no notification.
                if(value == null) throw new ArgumentException();
                if(_target == value) return;

                // The given object is never stored. Its values are copied into the current target,
                // or into a new one of the same type, so later edits to the passed object do not
                // affect this hyperlink.
                ReportLinkTargetBase.AssignOrReplace(ref _target, value);
                NotifyChanged();
            }
        }

        #endregion

        #region ** IScriptContextProvider

        ReportScriptContextBase IScriptContextProvider.ScriptContext {
            get {
                // Without an owner there is no script context, so expressions cannot be evaluated
                // against a report.
                if(_owner != null)
                    return _owner.ScriptContext;
                else
                    return null;
            }
        }

        void IScriptContextProvider.OnChanged(object o) {
            // Edits to the status text or the target are relayed to the hyperlink's own owner.
            NotifyChanged();
        }

        #endregion

        #region ** IC1Serializable

        void IC1Serializable.Serialize(C1WriterBase w) {
            serTable.Serialize(w, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase r) {
            serTable.Deserialize(r, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase r) {
        }
        #endregion
        private class HyperlinkPropsTable : C1PropsTable<ReportHyperlink> {
            const string StatusText = "StatusText";
            const string LinkTarget = "LinkTarget";

            public HyperlinkPropsTable() {
                RegisterProp("StatusText", (w, o) => { if(o.ShouldSerializeStatusText()) w.WriteObject("StatusText", o._StatusText); }, (r, o) => r.ReadObject(o._StatusText));
                // Reading creates a new target object. Its Host must then be set to this
                // hyperlink, or its changes and script-context lookups would not reach the report.
                RegisterProp("LinkTarget", (w, o) => { if(o.ShouldSerializeLinkTarget()) w.WriteObject("LinkTarget", o._target, false, true); }, (r, o) => { o._target = (ReportLinkTargetBase)r.ReadObject(); if(o._target != null) o._target.Host = o; });
            }
        }
    }
}
