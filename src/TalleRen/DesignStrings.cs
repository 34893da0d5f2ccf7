/*
 * Supplies user-facing text for report designer integration as static read-only properties. Each
 * property is resolved through StringsManager.GetString on every access, passing the getter's own
 * MethodBase and a literal English text. Nothing is cached here, so each read makes a fresh lookup
 * call.
 */
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using C1.Util.Localization;

namespace TalleRen
{
    /// <summary>
    /// EditorBrowsable(Never) hides the class from IntelliSense member lists while it stays public
    /// and usable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DesignStrings
    {
        /// <summary>
        /// MethodBase.GetCurrentMethod() reports the property getter, with this nested type as its
        /// declaring type. Renaming or moving a property therefore changes the method identity
        /// passed to the lookup.
        /// </summary>
        public static class C1FlexReport
        {
            /// <summary>
            /// Texts with braces are composite-format strings. AboutFmt needs one argument, so
            /// string.Format(AboutFmt, "X") gives "About X".
            /// </summary>
            public static string AboutFmt { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "About {0}"); } }
            /// <summary>
            /// Pipe-separated description|pattern pairs follow the file dialog filter format. {0}
            /// and {1} fill the first pair, giving three pairs in total.
            /// </summary>
            public static string SelectDesignerExeDialogFilter { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "{0} executable|{1}|Exe Files(*.exe)|*.exe|All Files(*.*)|*.*"); } }
            public static string SelectDesignerExeDialogTitle { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Specify location of {0}"); } }
            public static string UnnamedReport { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Unnamed Report"); } }
            public static string Header { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Current Report:"); } }
            public static string TemporaryReportFileNotFound { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Temporary file [{0}] not found."); } }
            public static string TemporaryReportFileHasNoReports { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Temporary file [{0}] has no reports."); } }
            /// <summary>
            /// The \r\n puts the inserted error text on its own line below the message.
            /// </summary>
            public static string ErrorEditingReport { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Error editing report template:\r\n{0}"); } }
            public static string LoadReport { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Load Report..."); } }
            public static string LoadReportToolTip { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Loads an existing report definition from a file"); } }
            public static string EditReport { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Report..."); } }
            public static string EditReportToolTip { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edits the report definition in the external report designer"); } }
            public static string ClearReportConfirmation { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Are you sure to clear report [{0}]?"); } }
            public static string ClearReport { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Clear Report..."); } }
            public static string ClearReportToolTip { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Clears the report definition"); } }
            public static string FailedToLoadReport { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Failed to load report [{0}].\r\n\r\nError:\r\n{1}"); } }
            public static string OpenReportFilter { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "FlexReport Definition Files (*.flxr)|*.flxr|Legacy TalleRen Definition Files (*.xml)|*.xml|All files (*.*)|*.*"); } }
            /// <summary>
            /// The three placeholders are filled in order, so counts 2, 5 and 12 give "2 Groups, 5
            /// Sections, 12 Fields."
            /// </summary>
            public static string GroupsSectionsFields { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "{0} Groups, {1} Sections, {2} Fields."); } }
        }
    }
}
