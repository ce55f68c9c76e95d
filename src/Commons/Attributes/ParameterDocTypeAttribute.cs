/*
 * File types accepted by a property; the header joins them with commas.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterDocTypeAttribute : Attribute
    {
        public string[] Types { get; set; }
    }
}
