/*
 * Exception that carries only a message, passed to the base Exception.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableInternalException : Exception
    {
        public ParametrableInternalException(string message) : base(message)
        {
        }
    }
}
