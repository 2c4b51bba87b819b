// Stand-in for Volo.Abp.Ddd.Domain (not served): the repository members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories;

public interface IRepository<TEntity, TKey> where TEntity : Entity<TKey>
{
    IAsyncQueryableExecuter AsyncExecuter { get; }

    Task<IQueryable<TEntity>> GetQueryableAsync();

    Task<TEntity> GetAsync(TKey id);

    Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>>? predicate = null);

    /// <summary>
    /// ABP's version also takes autoSave and cancellation token parameters.
    /// </summary>
    Task<TEntity> InsertAsync(TEntity entity);

    Task<TEntity> UpdateAsync(TEntity entity);

    Task UpdateManyAsync(IEnumerable<TEntity> entities);

    Task DeleteAsync(TKey id);
}

public interface IAsyncQueryableExecuter
{
    Task<int> CountAsync<T>(IQueryable<T> queryable);

    Task<List<T>> ToListAsync<T>(IQueryable<T> queryable);
}
