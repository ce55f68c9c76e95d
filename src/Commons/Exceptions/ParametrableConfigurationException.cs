/*
 * Thrown when class attributes, a data checker or a column name forbid the call.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableConfigurationException : Exception
    {
        public ParametrableConfigurationException(string message) : base(message)
        {
        }
    }
}
