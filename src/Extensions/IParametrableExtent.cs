/*
 * Extension methods behind a generic parameter-editing screen, driven by attributes on the entity
 * types. GetParameterHeader turns those attributes into column metadata. GetParameterEntitiesData
 * and Build list the non-deleted rows with the display text of related entities, and
 * GetSelectValues supplies option lists. AddOrUpdate, Add, Edit and Delete write through an
 * IAsyncDao resolved from ContainerManager. Private generic helpers are reached from non-generic
 * entry points by closing them over a runtime type with reflection. Failures are surfaced as the
 * Parametrable* exception types, and DAO errors are wrapped in ParametrableDatabaseException.
 */
using Castle.Core.Internal;
using com.evrivo.lib.parametrages.Back.DataChecker;
using com.evrivo.lib.parametrages.Back.Enum;
using com.evrivo.lib.parametrages.Commons.Attributes;
using com.evrivo.lib.parametrages.Commons.DataChecker;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.NetStandardLib.IocUtils;
using com.evrivo.NetStandardLib.IocUtils.Data;
using com.evrivo.NetStandardLib.IocUtils.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Commons;
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Back.Extensions
{
    internal static class IParametrableExtent
    {
        /// <summary>
        /// Finds a non-public static method of this class by name and exact parameter list, then
        /// closes it over implementation. The parameter list separates overloads: private
        /// GetSelectValues and Delete take a single string, while the public ones of the same name
        /// also take the extended IParametrable. A null types array means a parameterless method is
        /// wanted.
        /// </summary>
        private static MethodInfo GetGenericMethodInfo(Type implementation, string methodId, Type[] types = null)
        {
            if (types == null) types = new Type[] { };
            // The null-conditional turns a method that is not found into null, so the failure
            // surfaces as the internal exception below rather than a NullReferenceException.
            var methodInfo = typeof(IParametrableExtent).GetMethod(methodId, BindingFlags.NonPublic | BindingFlags.Static, null, types, null)?.MakeGenericMethod(implementation);
            if (methodInfo == null) throw new ParametrableInternalException("Erreur interne lors de la recuperation d'une methodInfo.");

            return methodInfo;
        }
        /// <summary>
        /// Verifier les valeurs uniques
        /// </summary>
        private static async Task<bool> CheckUniqueRestrictions<T>(T data,string exceptId = null) where T : class, IParametrable, new()
        {

            // Properties marked unique are grouped by their Group value, and a missing group
            // counts as 0. Properties sharing a group form one composite key. For example, Code
            // and Year in group 1 only clash when both match the same existing row.
            var uniques = typeof(T).GetProperties().Where(p => p.GetCustomAttributes(typeof(ParameterUniqueAttribute)).Any());

            var groupedUniques = new Dictionary<int, List<PropertyInfo>>();

            foreach (var u in uniques)
            {
                var uniqueAttributes = u.GetCustomAttribute<ParameterUniqueAttribute>();
                var key = uniqueAttributes?.Group ?? 0;
                if(!groupedUniques.ContainsKey(key))
                {
                    groupedUniques.Add(key, new List<PropertyInfo>());
                }
                groupedUniques[key].Add(u);

            }



            var iDao = ContainerManager.Resolve<IAsyncDao<T>>();
            // Every other non-deleted entity is loaded into memory. exceptId removes the entity
            // being saved so that an update does not clash with its own stored row.
            var existantEntities = await iDao.ListAsync(new Specification<T>(){Criteria = e => !e.Deleted && e.Id != exceptId});
            // With nothing else stored, any value is unique. With no unique properties,
            // groupedUniques is empty, so the loop below is skipped and the result is also true.
            if(!existantEntities.Any()) return true;

            foreach(var group in groupedUniques)
            {
                // Each group starts again from the full list and narrows it one property at a
                // time. The list that survives holds rows equal to data on every property of the
                // group.
                var entities = existantEntities.ToList();
                foreach (var propertyInfo in group.Value)
                {
                    // Values are compared as strings, and null becomes "", so a null and an empty
                    // string count as equal. For example, data Code "A" and Year 2020 against a
                    // row with "A" and 2021 leaves no match for that group.
                    var value = propertyInfo.GetValue(data)?.ToString() ?? "";
                    entities = entities.Where(e => (propertyInfo.GetValue(e)?.ToString() ?? "")== value).ToList();
                }
                // The first group with any matching row rejects the data.
                if(entities.Any()) return false;
            }
            return true;
        }
        /// <summary>
        /// Verifier les valeurs requises
        /// </summary>
        private static bool CheckRequiredRestrictions<T>(this IParametrable iParametrable,T data) where T : class, IParametrable, new()
        {
            // Column metadata comes from the runtime type of iParametrable, but the property is
            // read from T. A required column whose name is missing on T is treated as an internal
            // error.
            var headers = iParametrable.GetParameterHeader();
            foreach (var header in headers.EntityHeaders.Where(h => h.IsRequired))
            {
                var propertyInfo = typeof(T).GetProperty(header.PropertyName);
                if (propertyInfo == null) throw new ParametrableInternalException(
                    "Erreur lors de la récupération de la propertyInfo dans la vérification du RequiredRestrictions.");
                var value = propertyInfo.GetValue(data);
                // Only null or an empty ToString() fails the check. A numeric 0 gives "0" and
                // passes, and a whitespace-only string also passes.
                if (value == null || value.ToString().IsNullOrEmpty()) return false;
            }
            return true;
        }

        /// <summary>
        /// Recuperer les entêtes du parametrage
        /// </summary>
        public static ParameterHeaderData GetParameterHeader(this IParametrable iParametrable)
        {
            ParameterHeaderData headers = new ParameterHeaderData();
            // Adding and deleting are allowed by the mere presence of a class-level attribute. Add
            // and Delete check the same attributes again before acting.
            headers.Addable = iParametrable.GetType().GetCustomAttribute<ParameterAddAttribute>() != null;
            headers.Deletable = iParametrable.GetType().GetCustomAttribute<ParameterDeleteAttribute>() != null;


            var propertyInfos = iParametrable.GetType().GetProperties()
                .Where(p => p.GetCustomAttributes<ParameterEditAttribute>().Any()).ToList();
            foreach (var propertyInfo in propertyInfos)
            {
                var editAttribute = propertyInfo?.GetCustomAttribute<ParameterEditAttribute>();
                if (editAttribute != null)
                {
                    var docTypes = propertyInfo?.GetCustomAttribute<ParameterDocTypeAttribute>();
                    // Allowed document types are joined with commas, and "*" is used when the
                    // property has no ParameterDocTypeAttribute.
                    var docTypeString = docTypes != null ? string.Join(",",docTypes.Types) : "*";
                    var isRequired = propertyInfo?.GetCustomAttribute<ParameterRequiredAttribute>() != null;
                    headers.EntityHeaders.Add(new ParameterHeaderData.ParameterHeaderColumn()
                    {
                        EParameterDisplayType = editAttribute.EParameterDisplayType,
                        EParameterType = editAttribute.EParameterType,
                        Name = editAttribute.DisplayName,
                        PropertyName = propertyInfo.Name,
                        EntityAttributeName = editAttribute.EntityAttributeName,
                        IsRequired = isRequired,
                        DocTypes = docTypeString
                    });
                }
            }

            var hierarchyAttributes = iParametrable.GetType().GetCustomAttributes<ParameterHierarchyAttribute>().ToList();
            foreach (var hierarchyAttribute in hierarchyAttributes)
            {
                // Each hierarchy attribute links a child type name to the foreign key that points
                // back to this entity.
                headers.ChildsData.Add(hierarchyAttribute.TypeName, hierarchyAttribute.ForeignKey);
            }
            return headers;
        }

        /// <summary>
        /// Representation d'un attribut de propriété de type ParameterEditAttribute
        /// </summary>
        private class PropertyEditAttribute
        {
            /// <summary>
            /// Propriété de l'entité de la propriété
            /// </summary>
            public PropertyInfo PropertyInfo { get; set; }
            /// <summary>
            /// Attribut
            /// </summary>
            public ParameterEditAttribute EditAttribute { get; set; }
        }
        /// <summary>
        /// Collects the edit-marked properties of T once, loads the non-deleted entities, asks the
        /// type's DataChecker which of them cannot be deleted, then hands everything to Build.
        /// </summary>
        public static async Task<ParameterEntitiesData<T>> GetParameterEntitiesData<T>(this IParametrable iParametrable) where T: class,IParametrable,new()
        {
            var iDao = ContainerManager.Resolve<IAsyncDao<T>>();

            var parameterEditAttributes = new List<PropertyEditAttribute>();
            foreach (var propertyInfo in typeof(T).GetProperties())
            {
                var editAttribute = propertyInfo?.GetCustomAttribute<ParameterEditAttribute>();
                if (editAttribute != null)
                {
                    parameterEditAttributes.Add(new PropertyEditAttribute()
                    {
                        PropertyInfo = propertyInfo,
                        EditAttribute = editAttribute
                    });
                }
            }

            var specification = new Specification<T>() { Criteria = e => !e.Deleted };
            specification.IncludeStrings = new List<string>();
            // Select and Entity columns read a related object, so their EntityAttributeName is
            // added as an include path for that navigation to be loaded with the list. A null name
            // is added as "".
            var includedEditAttribute = parameterEditAttributes.Where(p => p.EditAttribute.EParameterType == EParameterType.Select ||
                                                                           p.EditAttribute.EParameterType == EParameterType.Entity);
            foreach (var editAttribute in includedEditAttribute)
            {
                specification.IncludeStrings.Add(editAttribute.EditAttribute.EntityAttributeName ?? "");
            }

            var entities = await iDao.ListAsync(specification);

            var dataChecker = DataCheckerFactory.GetDataChecker<T>();
            var nonDeletable = new List<string>();
            // A type without a registered DataChecker leaves nonDeletable empty, so every row is
            // reported as deletable.
            if (dataChecker != null)
            {
                nonDeletable = await dataChecker.GetNonDeletable(entities.Select(e => e.Id).ToList());
            }

            return await Build<T>(entities,nonDeletable,parameterEditAttributes);
        }
        /// <summary>
        /// Builds one fresh T per entity, copying Id and the edit-marked properties only, so every
        /// other property keeps its default value. Rows whose Id appears in cantRemove get
        /// CanBeDeleted = false.
        /// </summary>
        private static async Task<ParameterEntitiesData<T>> Build<T>(IEnumerable<T> entities, List<string> cantRemove,
            IEnumerable<PropertyEditAttribute> parameterEditAttributes) where T: class, IParametrable,new()
        {
            var data = new ParameterEntitiesData<T>();
            foreach (var entity in entities)
            {
                var dataEntity = new T();
                dataEntity.Id = entity.Id;
                var foreignData = new Dictionary<string, string>();
                foreach (var editAttribute in parameterEditAttributes)
                {
                    var val = editAttribute.PropertyInfo.GetValue(entity);
                    editAttribute.PropertyInfo.SetValue(dataEntity, val);

                    // For a relation column, the navigation property named EntityAttributeName is
                    // read, then its EntityPropertyName property. The text is stored in
                    // ForeignData under the column's DisplayName.
                    if (editAttribute.EditAttribute.EParameterType == EParameterType.Entity ||
                        editAttribute.EditAttribute.EParameterType == EParameterType.Select)
                    {
                        var entityAttributePropInfo =
                            typeof(T).GetProperties().FirstOrDefault(p => p.Name == editAttribute.EditAttribute.EntityAttributeName);
                        // A navigation property missing on T is a configuration error. A null
                        // related object, or an inner property that is missing, yields "" instead.
                        if (entityAttributePropInfo == null) throw new ParametrableConfigurationException(
                            $"Le champ {editAttribute.PropertyInfo.Name} n'a pas été trouvé dans la liste des attributs de {typeof(T)}");
                        var obj = entityAttributePropInfo.GetValue(entity);
                        var prop = obj?.GetType()
                            .GetProperties().FirstOrDefault(p => p.Name == editAttribute.EditAttribute.EntityPropertyName);
                        var value = prop != null ? prop.GetValue(obj) : "";
                        // Dictionary.Add throws ArgumentException if two relation columns share
                        // the same DisplayName.
                        foreignData.Add(editAttribute.EditAttribute.DisplayName,value?.ToString() ?? "");
                    }
                }
                data.Datas.Add(new ParameterEntityData<T>()
                {
                    CanBeDeleted = !cantRemove.Contains(entity.Id),
                    Data = dataEntity,
                    ForeignData = foreignData
                });
            }
            return data;
        }

        /// <summary>
        /// Maps each property's DisplayName to a value. Relation columns are resolved to the
        /// related entity's display text, and other columns keep the raw property value. The
        /// indexer assignment means a repeated DisplayName keeps the last value.
        /// </summary>
        private static async Task<Dictionary<string,object>> GetEntityData<T>(IEntity entity,IEnumerable<PropertyInfo> propertyInfos) where T: class,IParametrable,new()
        {
            var entityData = new Dictionary<string, object>();
            foreach (var propertyInfo in propertyInfos)
            {
                var editAttribute = propertyInfo.GetCustomAttribute<ParameterEditAttribute>();
                if (editAttribute == null) throw new ParametrableConfigurationException(
                    $"Erreur lors de la récuperation de l'attribut {typeof(ParameterEditAttribute).FullName} de {propertyInfo.Name}");

                if (editAttribute.EParameterType == EParameterType.Entity || editAttribute.EParameterType == EParameterType.Select)
                {
                    entityData[editAttribute.DisplayName] = await GetDisplayPropertyValue<T>(entity,
                        propertyInfo.GetCustomAttribute<ParameterEditAttribute>());
                }
                else
                {
                    entityData[editAttribute.DisplayName] = propertyInfo.GetValue(entity);
                }
            }

            return entityData;
        }
        /// <summary>
        /// Recuperer la valeur d'attribut d'une autre entitée pour un affichage
        /// </summary>
        private static async Task<string> GetDisplayPropertyValue<T>(object obj, ParameterEditAttribute parameterEditAttribute) where T: class,IParametrable,new()
        {
            if (parameterEditAttribute?.EntityAttributeName == null) throw new ParametrableConfigurationException(
                $"L'entité {typeof(T).FullName} est configurée en tant de parametre Entité mais n'a pas de clé étrangère référencée.");
            // The "as string" cast means a key that is not a string gives null, just as a missing
            // property does.
            var foreignKey =
                obj.GetType().GetProperty(parameterEditAttribute.EntityAttributeName)?.GetValue(obj) as
                    string;

            // A missing key or display property name yields null rather than an error. So does an
            // id that matches no stored row, or a display value that is not a string.
            if (foreignKey == null || parameterEditAttribute.EntityPropertyName == null) return null;

            var iDao = ContainerManager.Resolve<IAsyncDao<T>>();
            var disp = await iDao.GetByIdAsync(foreignKey);
            
            if (disp == null) return null;

            return typeof(T).GetProperty(parameterEditAttribute.EntityPropertyName)?.GetValue(disp) as string;
        }
        public static async Task<Dictionary<string, string>> GetSelectValues<T>(this IParametrable iParametrable,string displayName)
            where T : class, IParametrable, new()
        {
            // The column is the first edit attribute on the runtime type whose DisplayName
            // matches. The related type is taken from T's property named in its
            // EntityAttributeName.
            var selectEditAttribute = iParametrable.GetType().GetProperties()
                                        .SelectMany(att => att.GetCustomAttributes<ParameterEditAttribute>()).FirstOrDefault(p => p.DisplayName == displayName);
            if (selectEditAttribute == null)
            {
                throw new ParametrableConfigurationException($"La propriété avec le displayName {displayName} n'est pas présente pour l'entitée {typeof(T)}");
            }
            // For example, an EntityAttributeName of "Country" with type Country and an
            // EntityPropertyName of "Label" invokes GetSelectValues<Country>("Label"). The result
            // maps each non-deleted Country Id to its Label.
            var method = GetGenericMethodInfo((typeof(T).GetProperty(selectEditAttribute.EntityAttributeName).PropertyType), "GetSelectValues", new[] { typeof(string) });
            var task = method.Invoke(null, new object[] { selectEditAttribute.EntityPropertyName }) as Task;
            await task;
            // The generic argument is only known at run time, so the task is awaited as a plain
            // Task and its Result is read by reflection.
            return task.GetType().GetProperty("Result").GetValue(task) as Dictionary<string, string>;
        }
        private static async Task<Dictionary<string, string>> GetSelectValues<T>(string propertyName) where T : class, IEntity
        {
            var iDao = ContainerManager.Resolve<IAsyncDao<T>>();
            var entities = (await iDao.ListAsync(new Specification<T>(){Criteria = e => !e.Deleted})).ToList();
            var selectValues = new Dictionary<string, string>();
            var propertyInfo = typeof(T).GetProperty(propertyName) ?? throw new ParametrableConfigurationException($"La propriété {propertyName} n'est pas présente pour l'entitée {typeof(T)}");
            foreach (var obj in entities)
            {
                // Keys are entity ids and values are the display property as text, with null shown
                // as "".
                selectValues.Add(obj.Id, propertyInfo?.GetValue(obj)?.ToString() ?? "");
            }
            return selectValues;
        }
        public static async Task AddOrUpdate<T>(this IParametrable iParametrable, T data) where T: class, IParametrable, new()
        {
            // The order matters: required fields first, then uniqueness excluding the entity's own
            // Id, then an id lookup decides between insert and update.
            if (!iParametrable.CheckRequiredRestrictions(data)) throw new ParametrableRequiredException("Un champ obligatoire n'a pas été saisi.");

            if (!(await CheckUniqueRestrictions(data,data.Id))) throw new ParametrableUniqueFieldException("L'élément renseigné existe déjà.");
            var iDao = ContainerManager.Resolve<IAsyncDao<T>>();
            var entity =await iDao.FirstOrDefaultAsync(new Specification<T>(){Criteria = e => e.Id == data.Id});
            if (entity == null)
            {
                await iParametrable.Add(data);
            }
            else
            {
                // The stored entity is passed along so that Edit copies the new values onto it
                // instead of saving the detached data object.
                await iParametrable.Edit(data,entity);
            }
        }

        public static async Task Edit<T>(this IParametrable iParametrable, T data,T dbEntity) where T: class, IParametrable, new()
        {
            var header = iParametrable.GetParameterHeader();
            var type = typeof(T);
            // Only the columns from GetParameterHeader are copied onto the stored entity.
            // Properties without an edit attribute keep their stored values.
            foreach (var column in header.EntityHeaders)
            {
                var propertyInfo = type.GetProperty(column.PropertyName);
                var value = propertyInfo?.GetValue(data);
                // A column name that T lacks is skipped silently, unlike in
                // CheckRequiredRestrictions.
                if (propertyInfo == null) continue;
                propertyInfo.SetValue(dbEntity, value);
            }

            var iDao = ContainerManager.Resolve<IAsyncDao<T>>();
            try
            {
                await iDao.UpdateAsync(dbEntity);
            }
            catch (Exception e)
            {
                throw new ParametrableDatabaseException(e);
            }
        }
        public static async Task Add<T>(this IParametrable iParametrable, T data) where T: class, IParametrable, new()
        {
            // AddOrUpdate reaches this method for every unknown Id, so a type without
            // ParameterAddAttribute can be edited but never gains new rows.
            if (iParametrable.GetType().GetCustomAttribute<ParameterAddAttribute>() == null)
                throw new ParametrableConfigurationException($"L'entité {iParametrable.GetType().FullName} n'est pas configuré pour autoriser l'ajout");

            if (data.Id.IsNullOrEmpty())
            {
                // A null or empty Id gets a new GUID string. The uniqueness check has already run
                // with the empty Id, which excludes no stored row.
                data.Id = Guid.NewGuid().ToString();
            }
            var iDao = ContainerManager.Resolve<IAsyncDao<T>>();
            try
            {
                await iDao.AddAsync(data);
            }
            catch (Exception e)
            {
                throw new ParametrableDatabaseException(e);
            }
        }

        public static async Task Delete(this IParametrable iParametrable, string entityId)
        {
            if (iParametrable.GetType().GetCustomAttribute<ParameterDeleteAttribute>() == null) throw new ParametrableConfigurationException($"L'entité {iParametrable.GetType().FullName} n'est pas configuré pour autoriser la suppression");
            
            // The private Delete<T> is closed over the runtime type of iParametrable. Invoke
            // ignores its first argument for a static method.
            var method = GetGenericMethodInfo(iParametrable.GetType(), "Delete",new []{typeof(string)});
            // A null result from Invoke becomes an internal exception instead of a
            // NullReferenceException.
            await ((method.Invoke(iParametrable.GetType(), new[] { entityId }) as Task) ?? throw new ParametrableInternalException("Erreur interne lors de la suppression d'une entité."));
        }
        private static async Task Delete<T>(string entityId) where T : class, IParametrable, new()
        {
            // Unlike listing, deletion refuses to run without a DataChecker for T.
            var dataChecker = DataCheckerFactory.GetDataChecker<T>();
            if(dataChecker == null) throw new ParametrableConfigurationException("Impossible de supprimer une entité sans avoir chargé l'assembly de l'implémentaition de son DataChecker");

            // GetNonDeletable is called with null rather than a list of ids. The entity is refused
            // when entityId is among the returned ids.
            var noDeletableId = await dataChecker.GetNonDeletable(null);
            if(noDeletableId.Any(e => e == entityId))throw new ParametrableDeleteException("Impossible de supprimer l'élément");

            var iDao = ContainerManager.Resolve<IAsyncDao<T>>();
            try
            {
                // Errors from the DAO are wrapped so that callers only see the Parametrable
                // exception types.
                await iDao.DeleteAsync(entityId);
            }
            catch (Exception e)
            {
                throw new ParametrableDatabaseException(e);
            }
        }
    }
}
