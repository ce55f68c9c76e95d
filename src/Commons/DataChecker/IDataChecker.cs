using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.evrivo.lib.parametrages.Commons.DataChecker
{
    /// <summary>
    /// Implémenté par l'application pour chaque entité supprimable
    /// </summary>
    public interface IDataChecker<T>
    {
        /// <summary>
        /// Parmi les ids donnés (tous si null), ceux qui ne doivent pas être supprimés
        /// </summary>
        Task<List<string>> GetNonDeletable(List<string> ids);
    }
}
