// Stands in for the maker's IocUtils library: a plain registry of one instance per type.
using System;
using System.Collections.Generic;

namespace com.evrivo.NetStandardLib.IocUtils
{
    public static class ContainerManager
    {
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void Register<T>(T instance) => Instances[typeof(T)] = instance;

        public static T Resolve<T>() => (T)Instances[typeof(T)];
    }
}
