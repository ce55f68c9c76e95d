// Stands in for the maker's IocUtils library: IAsyncDao<T> on the EF Core DbContext given to it.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.evrivo.NetStandardLib.IocUtils.Data.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace com.evrivo.NetStandardLib.IocUtils.Data
{
    public class AsyncDao<T> : IAsyncDao<T> where T : class, IEntity
    {
        private readonly DbContext _context;

        public AsyncDao(DbContext context)
        {
            _context = context;
        }

        private IQueryable<T> Query(Specification<T> specification) =>
            specification.IncludeStrings.Aggregate(_context.Set<T>().Where(specification.Criteria), (query, include) => query.Include(include));

        public async Task<List<T>> ListAsync(Specification<T> specification) => await Query(specification).ToListAsync();

        public async Task<T> FirstOrDefaultAsync(Specification<T> specification) => await Query(specification).FirstOrDefaultAsync();

        public async Task<T> GetByIdAsync(string id) => await _context.Set<T>().FindAsync(id);

        public async Task AddAsync(T entity)
        {
            _context.Set<T>().Add(entity);
            await _context.SaveChangesAsync();
        }

        public async Task UpdateAsync(T entity)
        {
            _context.Set<T>().Update(entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Soft delete: the row stays, marked Deleted.
        /// </summary>
        public async Task DeleteAsync(string id)
        {
            var entity = await GetByIdAsync(id);
            entity.Deleted = true;
            await _context.SaveChangesAsync();
        }
    }
}
