using System;
using com.evrivo.lib.parametrages.Back.Enum;

namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    /// <summary>
    /// Colonne éditable du parametrage
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterEditAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public EParameterType EParameterType { get; set; }
        public EParameterDisplayType EParameterDisplayType { get; set; }
        /// <summary>
        /// Propriété de navigation de l'entité vers l'entité liée
        /// </summary>
        public string EntityAttributeName { get; set; }
        /// <summary>
        /// Propriété de l'entité liée à afficher
        /// </summary>
        public string EntityPropertyName { get; set; }
    }
}
