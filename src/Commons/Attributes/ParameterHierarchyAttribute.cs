using System;

namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    /// <summary>
    /// Entité enfant du parametrage et sa clé étrangère
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ParameterHierarchyAttribute : Attribute
    {
        public string TypeName { get; set; }
        public string ForeignKey { get; set; }
    }
}
