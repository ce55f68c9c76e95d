namespace com.evrivo.lib.parametrages.Back.Enum
{
    /// <summary>
    /// Text: colonne simple; Select et Entity: colonne liée à une autre entité
    /// </summary>
    public enum EParameterType
    {
        Text,
        Select,
        Entity
    }
}
