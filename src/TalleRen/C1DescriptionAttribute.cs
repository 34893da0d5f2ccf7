/*
 * Description attribute, allowed on any target, that hands DesignStrings, a key and a description
 * text to its base class.
 */
using System;

namespace TalleRen
{
    [AttributeUsage(AttributeTargets.All)]
    internal class C1DescriptionAttribute : C1.Util.Localization.C1DescriptionAttribute
    {
        public C1DescriptionAttribute(string key, string description) : base(typeof(DesignStrings), key, description) { }
    }
}
