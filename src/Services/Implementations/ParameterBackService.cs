/*
 * Routes parameter operations to an implementation of IParametrable, given either a type or a type
 * name plus assembly name. The string-based entry points resolve the type and build a closed
 * version of the matching public generic method by reflection. They invoke it on this instance and
 * await the returned task. The generic methods then create an instance of the type through its
 * parameterless constructor and forward the call to it. A static list of loaded types assignable
 * to IParametrable, built when the class initializes, decides which types may be instantiated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Back.Extensions;
using com.evrivo.lib.parametrages.Back.Services.Interfaces;
using com.evrivo.lib.parametrages.Commons.Helper;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using Newtonsoft.Json;

namespace com.evrivo.lib.parametrages.Back.Services.Implementations
{
    public class ParameterBackService : IParameterBackService
    {
        /// <summary>
        /// Filled from the assemblies loaded when the class initializes and never rescanned, so
        /// types from assemblies loaded later are rejected by GetImplementation.
        /// </summary>
        private static List<Type> _implementations = GetImplementations();

        /// <summary>
        /// Finds a public instance method of this class by name and exact parameter types, then
        /// closes its generic parameter over the given type. For example, AddOrUpdate with a single
        /// string selects AddOrUpdate&lt;T&gt;(string) rather than the three-string overload, and
        /// an empty array selects the parameterless GetParameterEntities&lt;T&gt;().
        /// </summary>
        private static System.Reflection.MethodInfo GetGenericMethodInfo(Type type, string methodId, Type[] types = null)
        {
            if (types == null)
                types = new Type[] {};

            var methodData = typeof(ParameterBackService).GetMethod(methodId, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, types, null);
            var convMethodData = methodData?.MakeGenericMethod(new Type[] { type });

            if (convMethodData == null)
                throw new Exception($"Erreur interne lors de la récupération d'une methodInfo.");

            return convMethodData;
        }
        
        private static IParametrable GetImplementation(Type type)
        {
            // A type outside the scanned list is rejected before any instance is created.
            if (_implementations != null && !_implementations.Contains(type))
                throw new Exception($"Le type {type.Name} n'implémente pas l'interface {nameof(IParametrable)}");

            // A new instance is created on every call, so no instance state carries over between
            // operations.
            return Activator.CreateInstance(type) as IParametrable
                   ?? throw new Exception($"Le type {type.Name} n'a pas pu être isntancié en {nameof(IParametrable)}");
        }
        
        private static List<Type> GetImplementations()
        {
            if (_implementations != null)
                return _implementations;
                
            var interfaceType = typeof(IParametrable);
            return _implementations = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => interfaceType.IsAssignableFrom(t)).ToList();
        }
        
        public ParameterHeaderData GetParameterHeader(string entityTypeFullName, string AssemblyName) => GetParameterHeader(entityTypeFullName.GetTypeFromString(AssemblyName));        
        public ParameterHeaderData GetParameterHeader(Type entityType) => GetImplementation(entityType).GetParameterHeader();        
        public async Task<object> GetParameterEntities(string entityTypeFullName, string AssemblyName)
        {
	        var convMethodInfo = GetGenericMethodInfo(entityTypeFullName.GetTypeFromString(AssemblyName), nameof(GetParameterEntities));
			// The closed method returns a Task<T> whose T is known only at run time, so Result is
			// read through reflection after awaiting.
			var task = convMethodInfo.Invoke(this, null) as Task;
			await task;
			var resultProperty = task.GetType().GetProperty("Result");
			return resultProperty.GetValue(task);
        }
        public async Task<ParameterEntitiesData<T>> GetParameterEntities<T>() where T : class, IParametrable, new() => await GetImplementation(typeof(T)).GetParameterEntitiesData<T>();
        public async Task<Dictionary<string,string>> GetSelectValues(string entityTypeFullName, string AssemblyName, string displayName)
        {
	        var convMethodInfo = GetGenericMethodInfo(entityTypeFullName.GetTypeFromString(AssemblyName), nameof(GetSelectValues), new [] {typeof(string)});
	        var task = convMethodInfo.Invoke(this, new object[] { displayName }) as Task;
	        await task;
	        var resultProperty = task.GetType().GetProperty("Result");
	        // A result that is null or not a string dictionary becomes an empty dictionary.
	        return resultProperty.GetValue(task) as Dictionary<string,string> ?? new Dictionary<string, string>();
        }
        public async Task<Dictionary<string,string>> GetSelectValues<T>(string displayName) where T : class, IParametrable, new() => await GetImplementation(typeof(T)).GetSelectValues<T>(displayName);
        public async Task AddOrUpdate(string entityTypeFullName, string AssemblyName, string serializedData)
        {
	        var convMethodInfo = GetGenericMethodInfo(entityTypeFullName.GetTypeFromString(AssemblyName), nameof(AddOrUpdate), new [] {typeof(string)});
	        await (convMethodInfo.Invoke(this, new object[] { serializedData }) as Task);
        }
	        
        public async Task AddOrUpdate<T>(string serializedData) where T : class, IParametrable, new()
        {
        	// The JSON is deserialized into the concrete T resolved by the reflective dispatch
        	// before being handed to the implementation.
        	var entityData = JsonConvert.DeserializeObject<T>(serializedData);        	
	        await GetImplementation(typeof(T)).AddOrUpdate(entityData);
        }
        /// <summary>
        /// Delete skips the generic dispatch and passes the id string unchanged to an instance of
        /// the resolved type.
        /// </summary>
        public async Task Delete(string entityName, string assemblyName, string entityId) => await GetImplementation(entityName.GetTypeFromString(assemblyName)).Delete(entityId);
    }
}
