/*
 * Property marker; columns sharing a Group clash only when all match.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterUniqueAttribute : Attribute
    {
        public int Group { get; set; }
    }
}
