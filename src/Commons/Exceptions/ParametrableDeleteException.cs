/*
 * Thrown when the data checker lists the id being deleted.
 */
using System;

namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableDeleteException : Exception
    {
        public ParametrableDeleteException(string message) : base(message)
        {
        }
    }
}
