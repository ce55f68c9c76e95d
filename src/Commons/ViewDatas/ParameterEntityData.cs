using System.Collections.Generic;

namespace com.evrivo.lib.parametrages.Commons.ViewDatas
{
    public class ParameterEntityData<T>
    {
        public bool CanBeDeleted { get; set; }
        public T Data { get; set; }
        /// <summary>
        /// Nom d'affichage de la colonne liée vers le texte de l'entité liée
        /// </summary>
        public Dictionary<string, string> ForeignData { get; set; }
    }
}
