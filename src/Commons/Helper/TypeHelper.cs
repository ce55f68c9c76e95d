using System;

namespace com.evrivo.lib.parametrages.Commons.Helper
{
    public static class TypeHelper
    {
        /// <summary>
        /// Type du nom complet dans l'assembly; lève une exception s'il n'existe pas
        /// </summary>
        public static Type GetTypeFromString(this string typeFullName, string assemblyName) =>
            Type.GetType($"{typeFullName}, {assemblyName}", true);
    }
}
