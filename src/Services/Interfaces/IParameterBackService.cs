/*
 * Lists the entry points of the parameter back office. Each is called either with a full type name
 * plus an assembly name, or with a generic type argument. GetParameterEntities by name returns
 * object, which callers cast to ParameterEntitiesData of the named type. AddOrUpdate takes the row
 * as JSON, and Delete exists only in the by-name form.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;

namespace com.evrivo.lib.parametrages.Back.Services.Interfaces
{
    public interface IParameterBackService
    {
        ParameterHeaderData GetParameterHeader(string entityTypeFullName, string AssemblyName);
        ParameterHeaderData GetParameterHeader(Type entityType);
        Task<object> GetParameterEntities(string entityTypeFullName, string AssemblyName);
        Task<ParameterEntitiesData<T>> GetParameterEntities<T>() where T : class, IParametrable, new();
        Task<Dictionary<string, string>> GetSelectValues(string entityTypeFullName, string AssemblyName, string displayName);
        Task<Dictionary<string, string>> GetSelectValues<T>(string displayName) where T : class, IParametrable, new();
        Task AddOrUpdate(string entityTypeFullName, string AssemblyName, string serializedData);
        Task AddOrUpdate<T>(string serializedData) where T : class, IParametrable, new();
        Task Delete(string entityName, string assemblyName, string entityId);
    }
}
