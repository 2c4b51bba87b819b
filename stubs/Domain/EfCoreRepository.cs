// Stand-in for Volo.Abp.EntityFrameworkCore (not served): tenant-filtered repositories that raise entity events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus.Local;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore;

public abstract class EfCoreRepository<TDbContext, TEntity, TKey>(TDbContext dbContext, IServiceProvider serviceProvider)
    : IRepository<TEntity, TKey>
    where TDbContext : DbContext
    where TEntity : Entity<TKey>
{
    protected TDbContext DbContext { get; } = dbContext;

    public IAsyncQueryableExecuter AsyncExecuter => serviceProvider.GetRequiredService<IAsyncQueryableExecuter>();

    public virtual Task<IQueryable<TEntity>> GetQueryableAsync()
    {
        IQueryable<TEntity> query = DbContext.Set<TEntity>();
        if (typeof(TEntity).IsAssignableTo(typeof(IMultiTenant)) && serviceProvider.GetRequiredService<IDataFilter>().IsEnabled<IMultiTenant>())
        {
            var tenantId = serviceProvider.GetRequiredService<ICurrentTenant>().Id;
            query = query.Where(e => EF.Property<Guid?>(e, nameof(IMultiTenant.TenantId)) == tenantId);
        }

        return Task.FromResult(query);
    }

    public virtual async Task<TEntity> GetAsync(TKey id)
    {
        return await (await GetQueryableAsync()).FirstOrDefaultAsync(e => e.Id!.Equals(id))
            ?? throw new EntityNotFoundException(typeof(TEntity), id);
    }

    public virtual async Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>>? predicate = null)
    {
        var query = await GetQueryableAsync();
        return await (predicate == null ? query : query.Where(predicate)).ToListAsync();
    }

    /// <summary>
    /// Saves immediately, whereas ABP's InsertAsync and UpdateAsync by default leave saving to the
    /// surrounding unit of work.
    /// </summary>
    public virtual Task<TEntity> InsertAsync(TEntity entity) =>
        SaveAsync(DbContext.Add(entity).Entity, new EntityCreatedEventData<TEntity>(entity));

    public virtual Task<TEntity> UpdateAsync(TEntity entity) =>
        SaveAsync(DbContext.Update(entity).Entity, new EntityUpdatedEventData<TEntity>(entity));

    /// <summary>
    /// Saves once per entity, where ABP's UpdateManyAsync updates the whole range in one go.
    /// </summary>
    public virtual async Task UpdateManyAsync(IEnumerable<TEntity> entities)
    {
        foreach (var entity in entities)
        {
            await UpdateAsync(entity);
        }
    }

    /// <summary>
    /// A missing id throws EntityNotFoundException here, whereas ABP's DeleteAsync by id returns
    /// without error.
    /// </summary>
    public virtual async Task DeleteAsync(TKey id)
    {
        DbContext.Remove(await GetAsync(id));
        await DbContext.SaveChangesAsync();
    }

    protected virtual async Task<TEntity> SaveAsync(TEntity entity, EntityChangedEventData<TEntity> eventData)
    {
        await DbContext.SaveChangesAsync();
        await serviceProvider.GetRequiredService<ILocalEventBus>().PublishAsync(eventData);
        return entity;
    }
}

public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
{
    public Task<int> CountAsync<T>(IQueryable<T> queryable) => queryable.CountAsync();

    public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable) => queryable.ToListAsync();
}
