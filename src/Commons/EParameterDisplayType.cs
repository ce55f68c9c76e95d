/*
 * Display kinds of an edit column; Text is the only value.
 */
namespace com.evrivo.lib.parametrages.Commons
{
    public enum EParameterDisplayType
    {
        Text
    }
}
