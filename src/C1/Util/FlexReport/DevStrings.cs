/*
 * Supplies the report engine's error and validation messages as read-only static properties. Each
 * getter passes two things to StringsManager.GetString and returns what that call gives back: its
 * own accessor method, obtained through MethodBase.GetCurrentMethod, and the English text written
 * beside it. Nothing is cached, so every read repeats both the reflection call and the lookup.
 * Most texts are composite format templates whose numbered items ({0}, {1}, ...) the caller fills
 * with string.Format. Several embed \r\n so that an expression or exception text lands on a line
 * of its own.
 */
using System.Reflection;


namespace C1.Util.FlexReport
{
#pragma warning disable 1591
    internal static class DevStrings
    {
        /// <summary>
        /// Three items: {0} is the custom field, {1} the assembly and {2} the exception text. The
        /// \r\n pairs put the exception text on a line of its own after "Exception:".
        /// </summary>
        public static string FailedToCreateCustomField {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Failed to create custom field '{0}' from assembly '{1}'.\r\nPlease make sure the assembly and its dependencies are available.\r\nException:\r\n{2}");
            }
        }
        /// <summary>
        /// One item, {0}, quoted in single quotes as the assembly that could not be loaded; unlike
        /// the custom-field message above, it carries no exception detail.
        /// </summary>
        public static string FailedToLoadCustomFieldAssembly {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Failed to load assembly '{0}'.");
            }
        }
        /// <summary>
        /// {0} is the subreport; the square brackets around it are literal text, not format syntax,
        /// and appear in the output.
        /// </summary>
        public static string SubreportCanNotRender {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Subreport [{0}] can not be rendered.");
            }
        }
        /// <summary>
        /// Two items in order: {0} the subreport and {1} the parameter that the subreport lacks.
        /// </summary>
        public static string SubreportParameterNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Subreport [{0}] does not have parameter [{1}].");
            }
        }
        /// <summary>
        /// {0} names the data source and {1} takes the exception text after a line break, in the
        /// same layout as FailedToCreateCustomField.
        /// </summary>
        public static string DataSourceCanNotOpen {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Can not open the report data source [{0}].\r\nException:\r\n{1}");
            }
        }
        /// <summary>
        /// A single item, {0}, for the data source name; DataSourceCanNotOpen is the variant that
        /// also carries exception detail.
        /// </summary>
        public static string DataSourceNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Can not find the report data source [{0}].");
            }
        }
        /// <summary>
        /// {0} has no brackets or quotes around it, so the provider text is inserted bare between
        /// the surrounding words.
        /// </summary>
        public static string DataSourceAdoNetProviderNotRegistered {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "ADO.NET provider {0} not registered in the system.");
            }
        }
        /// <summary>
        /// {0} is the multi-value parameter; the sentence states that such a parameter cannot be
        /// combined with a stored procedure.
        /// </summary>
        public static string DataSourceCanNotUseMultiValueParameterInStoredProcedure {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Multi value parameter [{0}] can not be used with stored procedure.");
            }
        }
        /// <summary>
        /// Three items: {0} is the expression, set on its own line by the two \r\n pairs, {1} the
        /// calculated field and {2} the data source. The space after the second break stays at the
        /// start of the last line.
        /// </summary>
        public static string DataSourceInvalidCalculatedFieldExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Expression\r\n{0}\r\n specified for calculated field [{1}] of [{2}] data source is invalid.");
            }
        }
        /// <summary>
        /// Same layout as the calculated-field message, but with two items: {0} the filter
        /// expression on its own line and {1} the data source.
        /// </summary>
        public static string DataSourceInvalidFilterExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Filter expression\r\n{0}\r\n specified for [{1}] data source is invalid.");
            }
        }
        /// <summary>
        /// Mirrors DataSourceInvalidFilterExpression for sort expressions: {0} is the expression
        /// and {1} the data source.
        /// </summary>
        public static string DataSourceSortExpressionInvalid {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Sort expression\r\n{0}\r\n specified for [{1}] data source is invalid.");
            }
        }
        /// <summary>
        /// One item, {0}, which receives the exception text after a line break; no group or
        /// expression name is part of the template.
        /// </summary>
        public static string DataSourceGroupingError {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Could not group data, possible one of grouping expression contains an errror, exception:\r\n{0}");
            }
        }
        /// <summary>
        /// {0} is the group and {1} the expression. The line break comes before the colon, so the
        /// second line starts with ":[" followed by the expression.
        /// </summary>
        public static string DataSourceGroupExpressionInvalid {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Group [{0}] has invalid grouping expression\r\n:[{1}].");
            }
        }
        /// <summary>
        /// Same two-item layout as the grouping message, here for a group's sorting expression: {0}
        /// is the group and {1} the expression.
        /// </summary>
        public static string DataSourceGroupSortExpressionInvalid {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Group [{0}] has invalid sorting expression\r\n:[{1}].");
            }
        }
        /// <summary>
        /// Same two-item layout again, for a group's filtering expression.
        /// </summary>
        public static string DataSourceGroupFilterExpressionInvalid {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Group [{0}] has invalid filtering expression\r\n:[{1}].");
            }
        }
        /// <summary>
        /// {0} is the calculated field and {1} the data source; the text states that the data
        /// source already has a physical field with that name.
        /// </summary>
        public static string DataSourceFieldAlreadyExists {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Calculated field [{0}] could not be added to a DataSource [{1}] because DataSource already has physical field with same name.");
            }
        }
        /// <summary>
        /// {0} is in single quotes and takes the object offered as a data source, rendered in
        /// whatever string form string.Format gives it.
        /// </summary>
        public static string DataSourceObjectCannotUsed {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Object '{0}' cannot be used as a report data source.");
            }
        }
        /// <summary>
        /// The first of three messages for an object given as a data source; {0} is its type, and
        /// the text says RecordSource must name the list to use.
        /// </summary>
        public static string DataSourceIListSourceCannotUsed1 {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Object of type [{0}] is specified as data source. It supports ITypedList and provides the list of collections, but DataSource.RecordSource is not specified - it should return the name of the list.");
            }
        }
        /// <summary>
        /// Second variant, again with {0} as the type: the object returned by ITypedList.GetList()
        /// does not itself support ITypedList.
        /// </summary>
        public static string DataSourceIListSourceCannotUsed2 {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Object of type [{0}] is specified as data source. It supports ITypedList, but object returned by ITypedList.GetList() does not support ITypedList interface.");
            }
        }
        /// <summary>
        /// Third variant, with two items: {0} is the type and {1} the collection named by
        /// DataSource.RecordSource that was not found.
        /// </summary>
        public static string DataSourceIListSourceCannotUsed3 {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Object of type [{0}] is specified as data source, but collection [{1}] (specified by DataSource.RecordSource property) was not found.");
            }
        }
        /// <summary>
        /// {0} is the subsection; the text says its RenderHeight is not available until the
        /// subsection has been calculated.
        /// </summary>
        public static string SubSectionRenderHeightNotCalculated {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The RenderHeight of [{0}] subsection is not available, subsection is not calculated.");
            }
        }
        /// <summary>
        /// Takes no format items; the text tells the reader to set the heights of the subsections
        /// instead of the section's height.
        /// </summary>
        public static string SectionHeightCanNotBeSet {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "To change height of the Section set height of its subsections.");
            }
        }
        /// <summary>
        /// {0} is the value and {1} the type it failed to represent.
        /// </summary>
        public static string InvalidValue {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Value [{0}] does not represent an instance of type [{1}].");
            }
        }
        /// <summary>
        /// Plain sentence with no items, so it can be used without string.Format;
        /// MarginsCannotBeNegative below follows the same pattern.
        /// </summary>
        public static string LabelOffsetCannotBeNegative {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Label offset cannot be negative.");
            }
        }
        /// <summary>
        /// No items; the text states the accepted range, so a column count of 0 or below falls
        /// outside it.
        /// </summary>
        public static string InvalidColumnCount {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The number of columns must be >= 1.");
            }
        }
        /// <summary>
        /// {0} is the report and {1} the place it was searched in, both wrapped in single quotes.
        /// </summary>
        public static string ReportNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Report '{0}' not found in '{1}'.");
            }
        }
        /// <summary>
        /// {0} is the file that contains no report definitions.
        /// </summary>
        public static string NoReportDefinitions {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "File '{0}' does not contain any report definitions.");
            }
        }
        /// <summary>
        /// No items; a generic message for a report definition that is not accepted.
        /// </summary>
        public static string InvalidReportDefinition {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid report definition.");
            }
        }
        /// <summary>
        /// No items; the text says the component is already busy rendering a report.
        /// </summary>
        public static string Busy {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The component is busy rendering a report.");
            }
        }
        public static string MarginsCannotBeNegative {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Margins cannot be negative.");
            }
        }
        /// <summary>
        /// {0} receives the error message after a line break.
        /// </summary>
        public static string ExceptionWhileBuildingListOfAllowedValues {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Can not build list of allowed values, error message:\r\n{0}");
            }
        }
        /// <summary>
        /// No items; the text states that Section.SubSections must keep at least one entry.
        /// </summary>
        public static string SubSectionCollectionCanNotBeEmpty {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The Section.SubSections collection can not be empty.");
            }
        }
        /// <summary>
        /// Worked example: formatting with 5 gives "Index [5] is out of range."
        /// </summary>
        public static string IndexOutOfRange {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Index [{0}] is out of range.");
            }
        }
        /// <summary>
        /// {0} is the item name in single quotes.
        /// </summary>
        public static string ItemNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Item with name '{0}' not found.");
            }
        }
        /// <summary>
        /// No items; the text says a field's position and dimensions must be positive.
        /// </summary>
        public static string InvalidFieldDimensions {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Field position and dimensions must be positive.");
            }
        }
        /// <summary>
        /// No items; the text says a ParagraphItem that already belongs to a ParagraphField is
        /// being added.
        /// </summary>
        public static string ParagraphItemAlreadyHasParentParagraphField {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The added ParagraphItem already belongs to ParagraphField.");
            }
        }
        /// <summary>
        /// Same rule for subsections: a SubSection that already belongs to a Section is being
        /// added.
        /// </summary>
        public static string SubSectionAlreadyHasParentSection {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The added SubSection already belongs to Section.");
            }
        }
        /// <summary>
        /// {0} is the field name in single quotes.
        /// </summary>
        public static string FieldNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Field '{0}' not found.");
            }
        }
        /// <summary>
        /// No items; the text refers to the parameter of the PictureHolder constructor.
        /// </summary>
        public static string InvalidPictureHolderParameter {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid parameter for PictureHolder constructor.");
            }
        }
        /// <summary>
        /// {0} is the group identifier that was passed to GroupPage() or GroupPages().
        /// </summary>
        public static string ScriptEngineInvalidGroupIdentifierUsedInGroupPageValue {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid group identifier [{0}] used as parameter for GroupPage() or GroupPages().");
            }
        }
        /// <summary>
        /// {0} is the group that could not be found while GroupPage() or GroupPages() was computed.
        /// </summary>
        public static string ScriptEngineGroupNotFoundForGroupPageValue {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Group [{0}] not found while calculating GroupPage() or GroupPages().");
            }
        }
        /// <summary>
        /// No items; the text says these two functions may only be used inside a group.
        /// </summary>
        public static string ScriptEngineInvalidUsingOfGroupPageValue {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "GroupPage() and GroupPages() functions can be used only inside group.");
            }
        }
        /// <summary>
        /// {0} is the datascope that was not found.
        /// </summary>
        public static string ScriptEngineDataScopeNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Datascope [{0}] not found.");
            }
        }
        /// <summary>
        /// {0} is the datascope; the text lists GroupValue(), GroupRowCount() and GroupRow() as
        /// functions that work only inside a group.
        /// </summary>
        public static string ScriptEngineNotGroupDataScope {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Datascope [{0}] is not linked with group, script functions GroupValue(), GroupRowCount() and GroupRow() can be used only inside group.");
            }
        }
        /// <summary>
        /// {0} is the value that could not be converted; the three properties that follow use the
        /// same shape for number, DateTime and Color.
        /// </summary>
        public static string ScriptEngineInvalidValueNotBool {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "[{0}] can not be interpreted as boolean.");
            }
        }
        public static string ScriptEngineInvalidValueNotNumber {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "[{0}] can not be interpreted as number.");
            }
        }
        public static string ScriptEngineInvalidValueNotDateTime {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "[{0}] can not be interpreted as DateTime.");
            }
        }
        public static string ScriptEngineInvalidValueNotColor {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "[{0}] can not be interpreted as Color.");
            }
        }
        /// <summary>
        /// From here to ScriptEngineEndFunctionExpected, the parser messages take no items, and
        /// each names the token or construct that was expected.
        /// </summary>
        public static string ScriptEnginelvalueExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid assignment: 'lvalue' expected.");
            }
        }
        public static string ScriptEngineEqualExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid assignment: '=' expected.");
            }
        }
        public static string ScriptEngineThenExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: 'Then' expected.");
            }
        }
        public static string ScriptEngineEndIfExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: 'EndIf' expected.");
            }
        }
        public static string ScriptEngineWendExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: 'Wend' expected.");
            }
        }
        /// <summary>
        /// No items; the text says an assignment must follow 'For'.
        /// </summary>
        public static string ScriptEngineAssignmentAfterForExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: assignment expected after 'For'.");
            }
        }
        public static string ScriptEngineToExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: 'To' expected.");
            }
        }
        public static string ScriptEngineNextExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: 'Next' expected.");
            }
        }
        /// <summary>
        /// No items; the text says a Sub name is missing.
        /// </summary>
        public static string ScriptEngineNameOfSubExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: Sub name expected.");
            }
        }
        public static string ScriptEngineEndSubExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: 'End Sub' expected.");
            }
        }
        public static string ScriptEngineNameOfFunctionExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: Function name expected.");
            }
        }
        public static string ScriptEngineEndFunctionExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid statement: 'End Function' expected.");
            }
        }
        /// <summary>
        /// {0} is the error text for a script with no name. ScriptEngineScriptFailedToExecute adds
        /// the script name as {0} and moves the error to {1}.
        /// </summary>
        public static string ScriptEngineUnnamedScriptFailedToExecute {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Script failed to execute: {0}");
            }
        }
        /// <summary>
        /// Two items: {0} is the script name in brackets and {1} the error text after the colon.
        /// </summary>
        public static string ScriptEngineScriptFailedToExecute {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Script [{0}] failed to execute: {1}");
            }
        }
        public static string ScriptEngineErrorPos {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), " (at line {0}, column {1})");
            }
        }
        public static string ScriptEngineNearErrorPos {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), " (near '{0}' at line {1}, column {2})");
            }
        }
        /// <summary>
        /// No items; from here to ScriptEngineSyntaxError the parser messages are fixed sentences.
        /// </summary>
        public static string ScriptEngineUnbalancedParenthesis {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Unbalanced parenthesis.");
            }
        }
        public static string ScriptEngineExpressionExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Expression expected.");
            }
        }
        /// <summary>
        /// No items; the text spells out the expected form &lt;name&gt; = &lt;value&gt;, where the
        /// angle brackets are literal.
        /// </summary>
        public static string ScriptEngineInvalidConstantDeclaration {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid constant declaration: expected <name> = <value>.");
            }
        }
        public static string ScriptEngineSyntaxError {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Syntax Error.");
            }
        }
        /// <summary>
        /// {0} is the variable that was used before being initialized.
        /// </summary>
        public static string ScriptEngineVariableNotInitialized {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Variable '{0}' used without being initialized.");
            }
        }
        /// <summary>
        /// {0} is the constant that an assignment targeted.
        /// </summary>
        public static string ScriptEngineCannotAssignNewValueToConstant {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Cannot assign new value to constant '{0}'.");
            }
        }
        /// <summary>
        /// Two items joined by a literal dot inside brackets: {0} is the object and {1} the
        /// property, so ("A", "B") gives "[A.B]".
        /// </summary>
        public static string ScriptEngineCannotAssignValueViaIScriptValue {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Cannot assign value to property [{0}.{1}] using IScriptValue interface.");
            }
        }
        /// <summary>
        /// No items; the text reports an unexpected end of expression.
        /// </summary>
        public static string ScriptEngineUnexpectedEndOfExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Unexpected end of expression.");
            }
        }
        /// <summary>
        /// {0} is the expression in single quotes and {1} the error text; the next two properties
        /// use the same pair for evaluation errors and for errors with no stated phase.
        /// </summary>
        public static string ScriptEngineExceptionParseExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Parse expression '{0}': {1}");
            }
        }
        public static string ScriptEngineExceptionEvaluateExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Evaluate expression '{0}': {1}");
            }
        }
        public static string ScriptEngineExceptionExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Expression '{0}': {1}");
            }
        }
        /// <summary>
        /// {0} is the name of the call that received too few parameters; the next property reports
        /// the opposite case.
        /// </summary>
        public static string ScriptEngineExceptionMissingParameters {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Missing parameters in call to '{0}'.");
            }
        }
        public static string ScriptEngineExceptionTooManyParameters {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Too many parameters in call to '{0}'.");
            }
        }
        /// <summary>
        /// No items; from here to ScriptEngineExceptionBadToken these are fixed messages from
        /// parsing literals and expressions.
        /// </summary>
        public static string ScriptEngineExceptionInvalidHEXNumber {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Invalid HEX number.");
            }
        }
        public static string ScriptEngineExceptionMatchQuote {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Can't find matching quote.");
            }
        }
        /// <summary>
        /// No items; the text names '#' as the date delimiter that has no matching partner.
        /// </summary>
        public static string ScriptEngineExceptionMatchDateDelimiter {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Can't find matching date delimiter ('#').");
            }
        }
        public static string ScriptEngineExceptionBadExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Bad expression.");
            }
        }
        public static string ScriptEngineExceptionBadToken {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "bad token in comparison code");
            }
        }
        /// <summary>
        /// {0} is the name that was not found, placed after a colon and a space.
        /// </summary>
        public static string ScriptEngineExceptionPropertyMethodNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Property/method not found: {0}");
            }
        }
        /// <summary>
        /// No items; the text ties the infinite loop to a STEP value of zero.
        /// </summary>
        public static string ScriptEngineExceptionInfiniteLoop {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Infinite loop (STEP value is zero).");
            }
        }
        /// <summary>
        /// No items; the text says a non-empty string was expected.
        /// </summary>
        public static string ScriptEngineExceptionNonEmptyStringExpected {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "A non-empty string expected");
            }
        }
        /// <summary>
        /// Two items: {0} is the expression and {1} the chart field, both in single quotes.
        /// </summary>
        public static string ChartFieldEvaluateExpressionFailed {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Cannot evalute the expression '{0}' in ChartField '{1}'.");
            }
        }
        /// <summary>
        /// {0} is the chart group, inserted without quotes, and {1} the chart field.
        /// </summary>
        public static string ChartFieldGroupingFailed {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Cannot grouping the data for Chart Group {0} of ChartField '{1}'.");
            }
        }
        /// <summary>
        /// No items; the text reports that the chart cannot be rendered onto a metafile.
        /// </summary>
        public static string ChartFieldCanNotRenderMetafile {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Cannot render chart onto metafile. This problem may occur when running in an environment with certain resource limitations, e.g. in an Azure App Service.");
            }
        }
        /// <summary>
        /// Four items: {0} is the category group, {1} its index, {2} the chart group and {3} the
        /// chart field.
        /// </summary>
        public static string ChartFieldEmptyCategoryGroupExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The category group expression is not specified, at category group '{0}' (index: {1}), in Chart Group {2} of ChartField '{3}'.");
            }
        }
        /// <summary>
        /// Same four-item layout as the category message, for a series group.
        /// </summary>
        public static string ChartFieldEmptySeriesGroupExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The series group expression is not specified, at series group '{0}' (index: {1}), in Chart Group {2} of ChartField '{3}'.");
            }
        }
        /// <summary>
        /// {0} is the chart group and {1} the chart field that has no series values.
        /// </summary>
        public static string ChartFieldNoSeriesValues {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "No series values defined in Chart Group {0} of ChartField '{1}'.");
            }
        }
        /// <summary>
        /// Five items: {0} is the series template, {1} its index, {2} the number of values needed,
        /// {3} the chart group and {4} the chart field. For example, ("S", 0, 2, 1, "C") gives
        /// "...template 'S' (index: 0) needs 2 data values, in Chart Group 1 of ChartField 'C'."
        /// </summary>
        public static string ChartFieldLessSeriesDataValueLength {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The series template '{0}' (index: {1}) needs {2} data values, in Chart Group {3} of ChartField '{4}'.");
            }
        }
        /// <summary>
        /// Five items: {0} is the position inside the template, {1} the template, {2} the
        /// template's index, {3} the chart group and {4} the chart field.
        /// </summary>
        public static string ChartFieldEmptySeriesDataValueExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The series data value expression is not specified, at index {0} of series template '{1}' (index: {2}), in Chart Group {3} of ChartField '{4}'.");
            }
        }
        /// <summary>
        /// {0} is the item, placed at the very start of the sentence.
        /// </summary>
        public static string ChartFieldExceptionItemNotBelong {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "{0} is belonged to other collection.");
            }
        }
        /// <summary>
        /// No items; the text says alarm zone names must not repeat.
        /// </summary>
        public static string ChartFieldExceptionAlarmZonesUniqueName {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Alarm zones must have unique names.");
            }
        }
        /// <summary>
        /// No items; the text says array members must have positive values.
        /// </summary>
        public static string ChartFieldExceptionPositiveValues {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Array members must have positive values.");
            }
        }
        /// <summary>
        /// No items; from here the messages cover collection arguments, and the quoted word names
        /// the argument involved.
        /// </summary>
        public static string ExceptionCapacityNonNegative {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "'capacity' must be non-negative.");
            }
        }
        public static string ExceptionIndexNonNegative {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "'index' must be non-negative and less than the size of the collection.");
            }
        }
        /// <summary>
        /// {0} is the type that 'key' must have; ExceptionValueType below does the same for
        /// 'value'.
        /// </summary>
        public static string ExceptionKeyType {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "'key' must be of type {0}");
            }
        }
        public static string ExceptionValueType {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "'value' must be of type {0}");
            }
        }
        /// <summary>
        /// {0} is the chart field that cannot be rendered.
        /// </summary>
        public static string FlexChartCanNotRender {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Chart field [{0}] can not be rendered.");
            }
        }
        /// <summary>
        /// {0} is the series whose YExpressions property is not specified.
        /// </summary>
        public static string FlexChartSeriesYExpressionsNotSpecified {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "YExpressions property for [{0}] series is not specified.");
            }
        }
        /// <summary>
        /// Two items: {0} is the data source and {1} the series that refers to it.
        /// </summary>
        public static string FlexChartSeriesDataSourceNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "DataSource [{0}] specified for [{1}] series not found.");
            }
        }
        /// <summary>
        /// {0} is the data source named by the chart field itself rather than by a series.
        /// </summary>
        public static string FlexChartDataSourceNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "DataSource [{0}] specified for chart field not found.");
            }
        }
        /// <summary>
        /// {0} is the expression given in FlexChartField.DataLabelExpression.
        /// </summary>
        public static string FlexChartFieldInvalidDataLabelExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Expression [{0}] specified in FlexChartField.DataLabelExpression is invalid.");
            }
        }
        /// <summary>
        /// Two items: {0} is the expression and {1} the series whose XExpression it is.
        /// </summary>
        public static string FlexChartFieldInvalidSeriesXExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Expression [{0}] specified for XExpression of [{1}] series is invalid.");
            }
        }
        public static string FlexChartFieldInvalidSeriesYExpression {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Expression [{0}] specified for {1}th YExpression of [{1}] series is invalid.");
            }
        }
        /// <summary>
        /// {0} is the source that could not be opened.
        /// </summary>
        public static string XmlLinkCanNotOpenFile {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Can not open [{0}].");
            }
        }
        /// <summary>
        /// Two items: {0} is the source and {1} the table that its XML does not contain.
        /// </summary>
        public static string XmlLinkTableNotFound {
            get {
                return C1.Util.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "XML in [{0}] does not contain [{1}] table.");
            }
        }
    }
}
#pragma warning restore 1591
