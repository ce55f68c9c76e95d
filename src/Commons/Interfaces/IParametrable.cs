using com.evrivo.NetStandardLib.IocUtils.Data.Interfaces;

namespace com.evrivo.lib.parametrages.Commons.Interfaces
{
    /// <summary>
    /// Entité d'une table de paramètres
    /// </summary>
    public interface IParametrable : IEntity
    {
    }
}
