namespace TalleRen
{
    using System;

    /// <summary>
    /// A strongly-typed resource class for looking up localized strings, etc.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// This is the backing store for the ResourceManager property. The getters below never read
        /// it; they call StringsManager with the accessor's MethodBase and the fallback text.
        /// </summary>
        private static global::System.Resources.ResourceManager s_ResourceManager;
        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager
        {
            // This returns whatever was last assigned through the setter, and null if nothing was
            // ever assigned.
            get
            {
                return Strings.s_ResourceManager;
            }
            set
            {
                Strings.s_ResourceManager = value;
            }
        }
        /// <summary>
        /// Gets the current thread's CurrentUICulture.
        /// </summary>
        public static global::System.Globalization.CultureInfo UICulture
        {
            get
            {
                // This reads the culture of the calling thread each time, so two threads with
                // different UI cultures can see different values.
                return global::System.Globalization.CultureInfo.CurrentUICulture;
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Failed to create custom field &apos;{0}&apos; from assembly &apos;{1}&apos;.
        ///Please make sure the assembly and its dependencies are available.
        ///Exception:
        ///{2}.
        /// </summary>
        public static string FailedToCreateCustomField
        {
            get
            {
                // MethodBase.GetCurrentMethod() inside a getter returns the accessor method (here
                // get_FailedToCreateCustomField), so the lookup key comes from this property's own
                // name. Renaming the property changes the key that localized text is found under.
                // The literal is the English fallback and expects three format arguments: {0}
                // field name, {1} assembly, {2} exception text.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Failed to create custom field '{0}' from assembly '{1}'.\r\nPlease make sure the assembly and its dependencies are available.\r\nException:\r\n{2}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Failed to load assembly &apos;{0}&apos;..
        /// </summary>
        public static string FailedToLoadCustomFieldAssembly
        {
            get
            {
                // The one argument is the assembly name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Failed to load assembly '{0}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Subreport [{0}] can not be rendered..
        /// </summary>
        public static string SubreportCanNotRender
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Subreport [{0}] can not be rendered.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Subreport [{0}] does not have parameter [{1}]..
        /// </summary>
        public static string SubreportParameterNotFound
        {
            get
            {
                // {0} is the subreport and {1} the parameter name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Subreport [{0}] does not have parameter [{1}].");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Can not open the report data source [{0}].
        ///Exception:
        ///{1}.
        /// </summary>
        public static string DataSourceCanNotOpen
        {
            get
            {
                // The fallback uses \r\n so the exception text in {1} appears on its own lines
                // below the data source name in {0}.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Can not open the report data source [{0}].\r\nException:\r\n{1}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Can not find the report data source [{0}]..
        /// </summary>
        public static string DataSourceNotFound
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Can not find the report data source [{0}].");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to ADO.NET provider {0} not registered in the system..
        /// </summary>
        public static string DataSourceAdoNetProviderNotRegistered
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "ADO.NET provider {0} not registered in the system.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Multi value parameter [{0}] can not be used with stored procedure..
        /// </summary>
        public static string DataSourceCanNotUseMultiValueParameterInStoredProcedure
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Multi value parameter [{0}] can not be used with stored procedure.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Expression
        ///{0}
        /// specified for calculated field [{1}] of [{2}] data source is invalid..
        /// </summary>
        public static string DataSourceInvalidCalculatedFieldExpression
        {
            get
            {
                // The expression in {0} sits on its own line between \r\n breaks, so a multi-line
                // expression does not run into the sentence. {1} is the calculated field and {2}
                // the data source.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Expression\r\n{0}\r\n specified for calculated field [{1}] of [{2}] data source is invalid.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Filter expression
        ///{0}
        /// specified for [{1}] data source is invalid..
        /// </summary>
        public static string DataSourceInvalidFilterExpression
        {
            get
            {
                // Same layout as the calculated-field message: {0} is the filter expression on its
                // own line, and {1} the data source.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Filter expression\r\n{0}\r\n specified for [{1}] data source is invalid.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Sort expression
        ///{0}
        /// specified for [{1}] data source is invalid..
        /// </summary>
        public static string DataSourceSortExpressionInvalid
        {
            get
            {
                // {0} is the sort expression on its own line, and {1} the data source.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Sort expression\r\n{0}\r\n specified for [{1}] data source is invalid.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Could not group data, possible one of grouping expression contains an errror, exception:
        ///{0}.
        /// </summary>
        public static string DataSourceGroupingError
        {
            get
            {
                // This takes only one argument, the exception text, which goes after a line break.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Could not group data, possible one of grouping expression contains an errror, exception:\r\n{0}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Group [{0}] has invalid grouping expression
        ///:[{1}]..
        /// </summary>
        public static string DataSourceGroupExpressionInvalid
        {
            get
            {
                // {0} is the group and {1} the expression. The expression goes on the next line,
                // after a colon and inside brackets.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Group [{0}] has invalid grouping expression\r\n:[{1}].");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Group [{0}] has invalid sorting expression
        ///:[{1}]..
        /// </summary>
        public static string DataSourceGroupSortExpressionInvalid
        {
            get
            {
                // This has the same layout as the grouping-expression message, with {1} holding
                // the sorting expression.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Group [{0}] has invalid sorting expression\r\n:[{1}].");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Group [{0}] has invalid filtering expression
        ///:[{1}]..
        /// </summary>
        public static string DataSourceGroupFilterExpressionInvalid
        {
            get
            {
                // This has the same layout as the grouping-expression message, with {1} holding
                // the filtering expression.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Group [{0}] has invalid filtering expression\r\n:[{1}].");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Calculated field [{0}] could not be added to a DataSource [{1}] because DataSource already has physical field with same name..
        /// </summary>
        public static string DataSourceFieldAlreadyExists
        {
            get
            {
                // {0} is the calculated field and {1} the data source.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Calculated field [{0}] could not be added to a DataSource [{1}] because DataSource already has physical field with same name.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Object &apos;{0}&apos; cannot be used as a report data source..
        /// </summary>
        public static string DataSourceObjectCannotUsed
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Object '{0}' cannot be used as a report data source.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Object of type [{0}] is specified as data source. It supports ITypedList and provides the list of collections, but DataSource.RecordSource is not specified - it should return the name of the list..
        /// </summary>
        public static string DataSourceIListSourceCannotUsed1
        {
            get
            {
                // This takes one argument: {0}, the data source's type name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Object of type [{0}] is specified as data source. It supports ITypedList and provides the list of collections, but DataSource.RecordSource is not specified - it should return the name of the list.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Object of type [{0}] is specified as data source. It supports ITypedList, but object returned by ITypedList.GetList() does not support ITypedList interface..
        /// </summary>
        public static string DataSourceIListSourceCannotUsed2
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Object of type [{0}] is specified as data source. It supports ITypedList, but object returned by ITypedList.GetList() does not support ITypedList interface.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Object of type [{0}] is specified as data source, but collection [{1}] (specified by DataSource.RecordSource property) was not found..
        /// </summary>
        public static string DataSourceIListSourceCannotUsed3
        {
            get
            {
                // {0} is the data source type and {1} the collection name taken from RecordSource.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Object of type [{0}] is specified as data source, but collection [{1}] (specified by DataSource.RecordSource property) was not found.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The RenderHeight of [{0}] subsection is not available, subsection is not calculated..
        /// </summary>
        public static string SubSectionRenderHeightNotCalculated
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The RenderHeight of [{0}] subsection is not available, subsection is not calculated.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to To change height of the Section set height of its subsections..
        /// </summary>
        public static string SectionHeightCanNotBeSet
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "To change height of the Section set height of its subsections.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Value [{0}] does not represent an instance of type [{1}]..
        /// </summary>
        public static string InvalidValue
        {
            get
            {
                // {0} is the value and {1} the target type name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Value [{0}] does not represent an instance of type [{1}].");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Label offset cannot be negative..
        /// </summary>
        public static string LabelOffsetCannotBeNegative
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Label offset cannot be negative.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The number of columns must be &gt;= 1..
        /// </summary>
        public static string InvalidColumnCount
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The number of columns must be >= 1.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Report &apos;{0}&apos; not found in &apos;{1}&apos;..
        /// </summary>
        public static string ReportNotFound
        {
            get
            {
                // {0} is the report name and {1} the place it was searched, such as a file.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Report '{0}' not found in '{1}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to File &apos;{0}&apos; does not contain any report definitions..
        /// </summary>
        public static string NoReportDefinitions
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "File '{0}' does not contain any report definitions.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid report definition..
        /// </summary>
        public static string InvalidReportDefinition
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid report definition.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The component is busy rendering a report..
        /// </summary>
        public static string Busy
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The component is busy rendering a report.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Margins cannot be negative..
        /// </summary>
        public static string MarginsCannotBeNegative
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Margins cannot be negative.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Can not build list of allowed values, error message:
        ///{0}.
        /// </summary>
        public static string ExceptionWhileBuildingListOfAllowedValues
        {
            get
            {
                // The error message in {0} goes on the line after the fixed text.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Can not build list of allowed values, error message:\r\n{0}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The Section.SubSections collection can not be empty..
        /// </summary>
        public static string SubSectionCollectionCanNotBeEmpty
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The Section.SubSections collection can not be empty.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Index [{0}] is out of range..
        /// </summary>
        public static string IndexOutOfRange
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Index [{0}] is out of range.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Item with name &apos;{0}&apos; not found..
        /// </summary>
        public static string ItemNotFound
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Item with name '{0}' not found.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Field position and dimensions must be positive..
        /// </summary>
        public static string InvalidFieldDimensions
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Field position and dimensions must be positive.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The added ParagraphItem already belongs to ParagraphField..
        /// </summary>
        public static string ParagraphItemAlreadyHasParentParagraphField
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The added ParagraphItem already belongs to ParagraphField.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The added SubSection already belongs to Section..
        /// </summary>
        public static string SubSectionAlreadyHasParentSection
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The added SubSection already belongs to Section.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Field &apos;{0}&apos; not found..
        /// </summary>
        public static string FieldNotFound
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Field '{0}' not found.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid parameter for PictureHolder constructor..
        /// </summary>
        public static string InvalidPictureHolderParameter
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid parameter for PictureHolder constructor.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid group identifier [{0}] used as parameter for GroupPage() or GroupPages()..
        /// </summary>
        public static string ScriptEngineInvalidGroupIdentifierUsedInGroupPageValue
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid group identifier [{0}] used as parameter for GroupPage() or GroupPages().");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Group [{0}] not found while calculating GroupPage() or GroupPages()..
        /// </summary>
        public static string ScriptEngineGroupNotFoundForGroupPageValue
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Group [{0}] not found while calculating GroupPage() or GroupPages().");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to GroupPage() and GroupPages() functions can be used only inside group..
        /// </summary>
        public static string ScriptEngineInvalidUsingOfGroupPageValue
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "GroupPage() and GroupPages() functions can be used only inside group.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Datascope [{0}] not found..
        /// </summary>
        public static string ScriptEngineDataScopeNotFound
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Datascope [{0}] not found.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Datascope [{0}] is not linked with group, script functions GroupValue(), GroupRowCount() and GroupRow() can be used only inside group..
        /// </summary>
        public static string ScriptEngineNotGroupDataScope
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Datascope [{0}] is not linked with group, script functions GroupValue(), GroupRowCount() and GroupRow() can be used only inside group.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to [{0}] can not be interpreted as boolean..
        /// </summary>
        public static string ScriptEngineInvalidValueNotBool
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "[{0}] can not be interpreted as boolean.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to [{0}] can not be interpreted as number..
        /// </summary>
        public static string ScriptEngineInvalidValueNotNumber
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "[{0}] can not be interpreted as number.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to [{0}] can not be interpreted as DateTime..
        /// </summary>
        public static string ScriptEngineInvalidValueNotDateTime
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "[{0}] can not be interpreted as DateTime.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to [{0}] can not be interpreted as Color..
        /// </summary>
        public static string ScriptEngineInvalidValueNotColor
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "[{0}] can not be interpreted as Color.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid assignment: &apos;lvalue&apos; expected..
        /// </summary>
        public static string ScriptEnginelvalueExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid assignment: 'lvalue' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid assignment: &apos;=&apos; expected..
        /// </summary>
        public static string ScriptEngineEqualExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid assignment: '=' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: &apos;Then&apos; expected..
        /// </summary>
        public static string ScriptEngineThenExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: 'Then' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: &apos;EndIf&apos; expected..
        /// </summary>
        public static string ScriptEngineEndIfExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: 'EndIf' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: &apos;Wend&apos; expected..
        /// </summary>
        public static string ScriptEngineWendExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: 'Wend' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: assignment expected after &apos;For&apos;..
        /// </summary>
        public static string ScriptEngineAssignmentAfterForExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: assignment expected after 'For'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: &apos;To&apos; expected..
        /// </summary>
        public static string ScriptEngineToExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: 'To' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: &apos;Next&apos; expected..
        /// </summary>
        public static string ScriptEngineNextExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: 'Next' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: Sub name expected..
        /// </summary>
        public static string ScriptEngineNameOfSubExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: Sub name expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: &apos;End Sub&apos; expected..
        /// </summary>
        public static string ScriptEngineEndSubExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: 'End Sub' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: Function name expected..
        /// </summary>
        public static string ScriptEngineNameOfFunctionExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: Function name expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid statement: &apos;End Function&apos; expected..
        /// </summary>
        public static string ScriptEngineEndFunctionExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid statement: 'End Function' expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Script failed to execute: {0}.
        /// </summary>
        public static string ScriptEngineUnnamedScriptFailedToExecute
        {
            get
            {
                // The only argument, {0}, is the error text.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Script failed to execute: {0}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Script [{0}] failed to execute: {1}.
        /// </summary>
        public static string ScriptEngineScriptFailedToExecute
        {
            get
            {
                // {0} is the script name and {1} the error text.
                // ScriptEngineUnnamedScriptFailedToExecute is the one-argument form for a script
                // with no name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Script [{0}] failed to execute: {1}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to  (at line {0}, column {1}).
        /// </summary>
        public static string ScriptEngineErrorPos
        {
            get
            {
                // The leading space is part of the format, so this text can be appended directly
                // after a message such as ScriptEngineScriptFailedToExecute. Dropping the space
                // would glue the position onto the previous sentence, as in "...failed(at line 3,
                // column 5)".
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), " (at line {0}, column {1})");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to  (near &apos;{0}&apos; at line {1}, column {2}).
        /// </summary>
        public static string ScriptEngineNearErrorPos
        {
            get
            {
                // This also starts with a space for appending. The argument order is {0} the
                // nearby token text, {1} the line and {2} the column. For example, ("x", 3, 5)
                // gives " (near 'x' at line 3, column 5)".
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), " (near '{0}' at line {1}, column {2})");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Unbalanced parenthesis..
        /// </summary>
        public static string ScriptEngineUnbalancedParenthesis
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Unbalanced parenthesis.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Expression expected..
        /// </summary>
        public static string ScriptEngineExpressionExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Expression expected.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid constant declaration: expected &lt;name&gt; = &lt;value&gt;..
        /// </summary>
        public static string ScriptEngineInvalidConstantDeclaration
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid constant declaration: expected <name> = <value>.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Syntax Error..
        /// </summary>
        public static string ScriptEngineSyntaxError
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Syntax Error.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Variable &apos;{0}&apos; used without being initialized..
        /// </summary>
        public static string ScriptEngineVariableNotInitialized
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Variable '{0}' used without being initialized.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Cannot assign new value to constant &apos;{0}&apos;..
        /// </summary>
        public static string ScriptEngineCannotAssignNewValueToConstant
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Cannot assign new value to constant '{0}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Cannot assign value to property [{0}.{1}] using IScriptValue interface..
        /// </summary>
        public static string ScriptEngineCannotAssignValueViaIScriptValue
        {
            get
            {
                // {0} and {1} are joined by a dot, giving an Owner.Property style name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Cannot assign value to property [{0}.{1}] using IScriptValue interface.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Unexpected end of expression..
        /// </summary>
        public static string ScriptEngineUnexpectedEndOfExpression
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Unexpected end of expression.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Parse expression &apos;{0}&apos;: {1}.
        /// </summary>
        public static string ScriptEngineExceptionParseExpression
        {
            get
            {
                // {0} is the expression source and {1} the error text.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Parse expression '{0}': {1}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Evaluate expression &apos;{0}&apos;: {1}.
        /// </summary>
        public static string ScriptEngineExceptionEvaluateExpression
        {
            get
            {
                // {0} is the expression source and {1} the error text.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Evaluate expression '{0}': {1}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Expression &apos;{0}&apos;: {1}.
        /// </summary>
        public static string ScriptEngineExceptionExpression
        {
            get
            {
                // {0} is the expression source and {1} the error text.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Expression '{0}': {1}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Missing parameters in call to &apos;{0}&apos;..
        /// </summary>
        public static string ScriptEngineExceptionMissingParameters
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Missing parameters in call to '{0}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Too many parameters in call to &apos;{0}&apos;..
        /// </summary>
        public static string ScriptEngineExceptionTooManyParameters
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Too many parameters in call to '{0}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Invalid HEX number..
        /// </summary>
        public static string ScriptEngineExceptionInvalidHEXNumber
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Invalid HEX number.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Can&apos;t find matching quote..
        /// </summary>
        public static string ScriptEngineExceptionMatchQuote
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Can't find matching quote.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Can&apos;t find matching date delimiter (&apos;#&apos;)..
        /// </summary>
        public static string ScriptEngineExceptionMatchDateDelimiter
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Can't find matching date delimiter ('#').");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Bad expression..
        /// </summary>
        public static string ScriptEngineExceptionBadExpression
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Bad expression.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to bad token in comparison code.
        /// </summary>
        public static string ScriptEngineExceptionBadToken
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "bad token in comparison code");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Property/method not found: {0}.
        /// </summary>
        public static string ScriptEngineExceptionPropertyMethodNotFound
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Property/method not found: {0}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Infinite loop (STEP value is zero)..
        /// </summary>
        public static string ScriptEngineExceptionInfiniteLoop
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Infinite loop (STEP value is zero).");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to A non-empty string expected.
        /// </summary>
        public static string ScriptEngineExceptionNonEmptyStringExpected
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "A non-empty string expected");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Cannot evalute the expression &apos;{0}&apos; in ChartField &apos;{1}&apos;..
        /// </summary>
        public static string ChartFieldEvaluateExpressionFailed
        {
            get
            {
                // {0} is the expression and {1} the chart field name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Cannot evalute the expression '{0}' in ChartField '{1}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Cannot grouping the data for Chart Group {0} of ChartField &apos;{1}&apos;..
        /// </summary>
        public static string ChartFieldGroupingFailed
        {
            get
            {
                // {0} is the chart group and {1} the chart field name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Cannot grouping the data for Chart Group {0} of ChartField '{1}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Cannot render chart onto metafile. This problem may occur when running in an environment with certain resource limitations, e.g. in an Azure App Service..
        /// </summary>
        public static string ChartFieldCanNotRenderMetafile
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Cannot render chart onto metafile. This problem may occur when running in an environment with certain resource limitations, e.g. in an Azure App Service.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The category group expression is not specified, at category group &apos;{0}&apos; (index: {1}), in Chart Group {2} of ChartField &apos;{3}&apos;..
        /// </summary>
        public static string ChartFieldEmptyCategoryGroupExpression
        {
            get
            {
                // This takes four arguments in this order: {0} category group name, {1} its index,
                // {2} chart group, {3} chart field name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The category group expression is not specified, at category group '{0}' (index: {1}), in Chart Group {2} of ChartField '{3}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The series group expression is not specified, at series group &apos;{0}&apos; (index: {1}), in Chart Group {2} of ChartField &apos;{3}&apos;..
        /// </summary>
        public static string ChartFieldEmptySeriesGroupExpression
        {
            get
            {
                // This has the same four-argument order as the category message, but for a series
                // group.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The series group expression is not specified, at series group '{0}' (index: {1}), in Chart Group {2} of ChartField '{3}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to No series values defined in Chart Group {0} of ChartField &apos;{1}&apos;..
        /// </summary>
        public static string ChartFieldNoSeriesValues
        {
            get
            {
                // {0} is the chart group and {1} the chart field name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "No series values defined in Chart Group {0} of ChartField '{1}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The series template &apos;{0}&apos; (index: {1}) needs {2} data values, in Chart Group {3} of ChartField &apos;{4}&apos;..
        /// </summary>
        public static string ChartFieldLessSeriesDataValueLength
        {
            get
            {
                // {0} is the template name, {1} its index, {2} the number of values required, {3}
                // the chart group and {4} the chart field.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The series template '{0}' (index: {1}) needs {2} data values, in Chart Group {3} of ChartField '{4}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to The series data value expression is not specified, at index {0} of series template &apos;{1}&apos; (index: {2}), in Chart Group {3} of ChartField &apos;{4}&apos;..
        /// </summary>
        public static string ChartFieldEmptySeriesDataValueExpression
        {
            get
            {
                // {0} is the data value index, {1} the template name, {2} the template index, {3}
                // the chart group and {4} the chart field.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "The series data value expression is not specified, at index {0} of series template '{1}' (index: {2}), in Chart Group {3} of ChartField '{4}'.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to {0} is belonged to other collection..
        /// </summary>
        public static string ChartFieldExceptionItemNotBelong
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "{0} is belonged to other collection.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Alarm zones must have unique names..
        /// </summary>
        public static string ChartFieldExceptionAlarmZonesUniqueName
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Alarm zones must have unique names.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Array members must have positive values..
        /// </summary>
        public static string ChartFieldExceptionPositiveValues
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Array members must have positive values.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to &apos;capacity&apos; must be non-negative..
        /// </summary>
        public static string ExceptionCapacityNonNegative
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "'capacity' must be non-negative.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to &apos;index&apos; must be non-negative and less than the size of the collection..
        /// </summary>
        public static string ExceptionIndexNonNegative
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "'index' must be non-negative and less than the size of the collection.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to &apos;key&apos; must be of type {0}.
        /// </summary>
        public static string ExceptionKeyType
        {
            get
            {
                // {0} is the name of the required key type. The fallback has no closing period.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "'key' must be of type {0}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to &apos;value&apos; must be of type {0}.
        /// </summary>
        public static string ExceptionValueType
        {
            get
            {
                // {0} is the name of the required value type.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "'value' must be of type {0}");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Chart field [{0}] can not be rendered..
        /// </summary>
        public static string FlexChartCanNotRender
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Chart field [{0}] can not be rendered.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to YExpressions property for [{0}] series is not specified..
        /// </summary>
        public static string FlexChartSeriesYExpressionsNotSpecified
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "YExpressions property for [{0}] series is not specified.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to DataSource [{0}] specified for [{1}] series not found..
        /// </summary>
        public static string FlexChartSeriesDataSourceNotFound
        {
            get
            {
                // {0} is the data source name and {1} the series name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "DataSource [{0}] specified for [{1}] series not found.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to DataSource [{0}] specified for chart field not found..
        /// </summary>
        public static string FlexChartDataSourceNotFound
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "DataSource [{0}] specified for chart field not found.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Expression [{0}] specified in FlexChartField.DataLabelExpression is invalid..
        /// </summary>
        public static string FlexChartFieldInvalidDataLabelExpression
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Expression [{0}] specified in FlexChartField.DataLabelExpression is invalid.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Expression [{0}] specified for XExpression of [{1}] series is invalid..
        /// </summary>
        public static string FlexChartFieldInvalidSeriesXExpression
        {
            get
            {
                // {0} is the expression and {1} the series name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Expression [{0}] specified for XExpression of [{1}] series is invalid.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Expression [{0}] specified for {1}th YExpression of [{2}] series is invalid..
        /// </summary>
        public static string FlexChartFieldInvalidSeriesYExpression
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Expression [{0}] specified for {1}th YExpression of [{2}] series is invalid.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Can not open [{0}]..
        /// </summary>
        public static string XmlLinkCanNotOpenFile
        {
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Can not open [{0}].");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to XML in [{0}] does not contain [{1}] table..
        /// </summary>
        public static string XmlLinkTableNotFound
        {
            get
            {
                // {0} is the source that was opened and {1} the table name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "XML in [{0}] does not contain [{1}] table.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Could not load field of type [{0}], fields of this type may not be supported in this edition of FlexReport..
        /// </summary>
        [C1.Util.Localization.EndUserLocalizeOptions()]
        public static string UnsupportedFieldType
        {
            get
            {
                // This text, and the others marked with EndUserLocalizeOptions, carries that
                // attribute on the property. Any lookup tied to the attribute depends on the
                // property keeping it.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Could not load field of type [{0}], fields of this type may not be supported in this edition of FlexReport.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Values specified for report parameters are invalid, or values for some of the parameters are missing..
        /// </summary>
        [C1.Util.Localization.EndUserLocalizeOptions()]
        public static string InvalidReportParameters
        {
            get
            {
                // This message has no placeholders, so it can be shown as-is without
                // String.Format.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Values specified for report parameters are invalid, or values for some of the parameters are missing.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to [{0}] is an invalid value for the parameter..
        /// </summary>
        [C1.Util.Localization.EndUserLocalizeOptions()]
        public static string InvalidValueForReportParameter
        {
            get
            {
                // {0} is the value that was rejected. The parameter name is not part of this
                // message.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "[{0}] is an invalid value for the parameter.");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to the string &quot;(None)&quot;..
        /// </summary>
        public static string GetNoneInBrackets()
        {
            // The brackets are added here, outside the localized text, so translators of None
            // never include them. For example, a None localized as "Aucun" yields "(Aucun)".
            return "(" + Strings.None + ")";
        }
        /// <summary>
        /// Looks up a localized string similar to None.
        /// </summary>
        [C1.Util.Localization.EndUserLocalizeOptions()]
        public static string None
        {
            // GetNoneInBrackets reads this value, so a translation here must be the bare word,
            // without brackets.
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "None");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to the string &quot;(Picture)&quot;..
        /// </summary>
        public static string GetPictureInBrackets()
        {
            // This wraps Picture in another pair of brackets. Picture's own fallback text already
            // contains brackets, so with no localization this returns "((Picture))".
            return "(" + Strings.Picture + ")";
        }
        /// <summary>
        /// Looks up a localized string similar to (Picture).
        /// </summary>
        [C1.Util.Localization.EndUserLocalizeOptions()]
        public static string Picture
        {
            // GetPictureInBrackets builds on this value, so any brackets kept in a translation
            // here will appear twice in that method's result.
            get
            {
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "(Picture)");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Url: &quot;{0}&quot;.
        /// </summary>
        [C1.Util.Localization.EndUserLocalizeOptions()]
        public static string ReportLinkTagetUrlToStringFmt
        {
            get
            {
                // The escaped quotes are part of the output. For example, {0} = "a.htm" gives Url:
                // "a.htm".
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Url: \"{0}\"");
            }
        }
        /// <summary>
        /// Looks up a localized string similar to Bookmark: &quot;{0}&quot;.
        /// </summary>
        [C1.Util.Localization.EndUserLocalizeOptions()]
        public static string ReportLinkTagetBookmarkToStringFmt
        {
            get
            {
                // As with the Url format, the quotes appear in the output around the bookmark
                // name.
                return C1.Util.Localization.StringsManager.GetString(global::System.Reflection.MethodBase.GetCurrentMethod(), "Bookmark: \"{0}\"");
            }
        }
    }
}
