// Stands in for the maker's IocUtils library: the data access of one entity type.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.evrivo.NetStandardLib.IocUtils.Data.Interfaces
{
    public interface IAsyncDao<T> where T : class, IEntity
    {
        Task<List<T>> ListAsync(Specification<T> specification);
        Task<T> FirstOrDefaultAsync(Specification<T> specification);
        Task<T> GetByIdAsync(string id);
        Task AddAsync(T entity);
        Task UpdateAsync(T entity);
        Task DeleteAsync(string id);
    }
}
