// Stand-in for the outside document library's C1.Document.Strings: the library's message texts (English only).
using System.Reflection;
using C1.Util.Localization;

namespace C1.Document
{
    /// <summary>Message texts of the document library.</summary>
    public static class Strings
    {
        /// <summary>How a null value is shown.</summary>
        public static string Null { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "(null)"); } }

        /// <summary>{0} the text, {1} the type it does not convert to.</summary>
        public static string InvalidString { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "String [{0}] can not be converted to [{1}]."); } }

        /// <summary>{0} the kind of object, {1} the name.</summary>
        public static string NameAlreadyExists { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "{0} with name [{1}] already exists."); } }

        /// <summary>Thrown when an item that already belongs to a collection is added to another one.</summary>
        public static string ItemAlreadyHasOwner { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "The item already belongs to another collection."); } }

        /// <summary>{0} the kind of object.</summary>
        public static string NameCantBeNullOrEmpty { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "The name of {0} can not be null or empty."); } }

        /// <summary>{0} the parameter name.</summary>
        public static string ParameterCanNotBeNull { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Value of parameter [{0}] can not be null."); } }

        /// <summary>{0} the parameter name.</summary>
        public static string ParameterCanNotBeEmpty { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Value of parameter [{0}] can not be empty."); } }

        /// <summary>Thrown by Generate and Export while the document source is busy.</summary>
        public static string DocumentSourceIsBusy { get { return StringsManager.GetString(MethodBase.GetCurrentMethod(), "The document source is busy."); } }
    }
}
