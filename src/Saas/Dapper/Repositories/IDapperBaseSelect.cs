using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Saas.Dapper.Repositories
{
    /// <summary>
    /// 查询仓储
    /// </summary>
    public interface IDapperBaseSelect<TEntity, TPrimaryKey>
    {
        Task<TEntity> GetAsync(TPrimaryKey id);

        Task<TEntity> GetAndLockAsync(TPrimaryKey id);

        /// <summary>
        /// A null predicate counts all rows.
        /// </summary>
        Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// One page, sorted by the named property; a null predicate pages all rows.
        /// </summary>
        Task<IEnumerable<TEntity>> GetAllPagedAsync(Expression<Func<TEntity, bool>> predicate, int pageNumber, int itemsPerPage, string sortingProperty, bool ascending);
    }

    /// <summary>
    /// 查询仓储[带明细]
    /// </summary>
    public interface IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> : IDapperBaseSelect<TEntity, TPrimaryKey>
    {
        /// <summary>
        /// The detail lines of the document fid.
        /// </summary>
        Task<List<TEntities>> GetEntitiesAsync(TPrimaryKey fid);
    }
}
