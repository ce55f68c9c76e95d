/*
 * Thrown when a required column is null or empty on save.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableRequiredException : Exception
    {
        public ParametrableRequiredException(string message) : base(message)
        {
        }
    }
}
