/*
 * Thrown when a saved row repeats unique values held by a live row.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableUniqueFieldException : Exception
    {
        public ParametrableUniqueFieldException(string message) : base(message)
        {
        }
    }
}
