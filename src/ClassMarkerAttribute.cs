/*
 * Empty marker attribute that applies only to classes, may be repeated, and is not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
internal sealed class ClassMarkerAttribute : Attribute
{
}
