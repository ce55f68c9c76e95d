using System;

namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    /// <summary>
    /// Erreur de la base de données, en exception interne
    /// </summary>
    public class ParametrableDatabaseException : Exception
    {
        public ParametrableDatabaseException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}
