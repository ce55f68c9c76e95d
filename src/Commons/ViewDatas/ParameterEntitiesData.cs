/*
 * Rows of one parameter table, each with its delete flag; Datas starts empty.
 */
using System.Collections.Generic;

namespace com.evrivo.lib.parametrages.Commons.ViewDatas
{
    public class ParameterEntitiesData<T>
    {
        public List<ParameterEntityData<T>> Datas { get; set; } = new List<ParameterEntityData<T>>();
    }
}
