using System;
using System.Linq;
using com.evrivo.lib.parametrages.Commons.DataChecker;

namespace com.evrivo.lib.parametrages.Back.DataChecker
{
    public static class DataCheckerFactory
    {
        /// <summary>
        /// Instancie l'implémentation de IDataChecker&lt;T&gt; des assemblies chargées; null s'il n'y en a pas
        /// </summary>
        public static IDataChecker<T> GetDataChecker<T>()
        {
            var checkerType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => !t.IsAbstract && typeof(IDataChecker<T>).IsAssignableFrom(t));
            return checkerType == null ? null : (IDataChecker<T>)Activator.CreateInstance(checkerType);
        }
    }
}
