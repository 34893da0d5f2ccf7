/*
 * Category attribute, allowed on any target, that hands DesignStrings and the category name to its
 * base class.
 */
using System;

namespace TalleRen
{
    [AttributeUsage(AttributeTargets.All)]
    internal class C1CategoryAttribute : C1.Util.Localization.C1CategoryAttribute
    {
        public C1CategoryAttribute(string categoryName) : base(typeof(DesignStrings), categoryName) { }
    }
}
