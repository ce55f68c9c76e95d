/*
 * Property marker: a null or empty value is refused on save.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterRequiredAttribute : Attribute
    {
    }
}
