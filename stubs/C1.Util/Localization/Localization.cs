// Stand-in for the outside library's C1.Util.Localization: string look-up and localizable designer attributes. No translations: the given text is used.
using System;
using System.ComponentModel;
using System.Reflection;

namespace C1.Util.Localization
{
    /// <summary>Returns localized strings; the stand-in has no resources and returns the default text it is given.</summary>
    public static class StringsManager
    {
        /// <summary>Returns <paramref name="defaultText"/>; <paramref name="method"/> (the property getter) would be the look-up key.</summary>
        public static string GetString(MethodBase method, string defaultText)
        {
            return defaultText;
        }
    }

    /// <summary>A category whose name would be looked up in the strings class <paramref name="stringsType"/>; keeps the given name.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class C1CategoryAttribute : CategoryAttribute
    {
        public C1CategoryAttribute(Type stringsType, string categoryName) : base(categoryName)
        {
        }
    }

    /// <summary>A description whose text would be looked up by its key in the strings class; keeps the given text.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class C1DescriptionAttribute : DescriptionAttribute
    {
        public C1DescriptionAttribute(Type stringsType, string key, string description) : base(description)
        {
        }
    }

    /// <summary>Marks a string property as one an end user may localize. Carries no data.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class EndUserLocalizeOptionsAttribute : Attribute
    {
        public EndUserLocalizeOptionsAttribute()
        {
        }
    }
}
