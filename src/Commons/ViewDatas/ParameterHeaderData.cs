/*
 * Describes one parameter table for a screen: whether rows can be added or deleted, one column per
 * edit property, and the child tables with their foreign keys. Both collections start empty, so a
 * type without ParameterHierarchy gives an empty ChildsData.
 */
using System.Collections.Generic;
using com.evrivo.lib.parametrages.Back.Enum;

namespace com.evrivo.lib.parametrages.Commons.ViewDatas
{
    /// <summary>
    /// Entêtes du parametrage
    /// </summary>
    public class ParameterHeaderData
    {
        public bool Addable { get; set; }
        public bool Deletable { get; set; }
        public List<ParameterHeaderColumn> EntityHeaders { get; set; } = new List<ParameterHeaderColumn>();
        /// <summary>
        /// Nom du type enfant vers sa clé étrangère
        /// </summary>
        public Dictionary<string, string> ChildsData { get; set; } = new Dictionary<string, string>();

        public class ParameterHeaderColumn
        {
            public EParameterDisplayType EParameterDisplayType { get; set; }
            public EParameterType EParameterType { get; set; }
            public string Name { get; set; }
            public string PropertyName { get; set; }
            public string EntityAttributeName { get; set; }
            public bool IsRequired { get; set; }
            /// <summary>
            /// Accepted file types joined by commas, for example pdf,png.
            /// </summary>
            public string DocTypes { get; set; }
        }
    }
}
