/*
 * Class marker: without it, adding a row throws ParametrableConfigurationException.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ParameterAddAttribute : Attribute
    {
    }
}
