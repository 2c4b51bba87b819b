// Stand-in for Volo.Abp.Ddd.Domain (not served): the entity base and its not-found error.
using System;

namespace Volo.Abp.Domain.Entities;

public abstract class Entity<TKey>
{
    public virtual TKey Id { get; set; } = default!;
}

public class EntityNotFoundException(Type entityType, object? id)
    : AbpException($"No {entityType.Name} has the id {id}.");
