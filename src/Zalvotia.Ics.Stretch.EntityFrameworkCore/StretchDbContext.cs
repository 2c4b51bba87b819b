/*
 * EF Core context with one set for each of the four stored entities; each property calls Set<T>(),
 * so every access returns the context's own set.
 */
using Microsoft.EntityFrameworkCore;
using Zalvotia.Ics.Stretch.Clients;
using Zalvotia.Ics.Stretch.Records;

namespace Zalvotia.Ics.Stretch.EntityFrameworkCore;

public class StretchDbContext(DbContextOptions<StretchDbContext> options) : DbContext(options)
{
    public DbSet<StretchClient> StretchClients => Set<StretchClient>();

    public DbSet<StretchRecord> StretchRecords => Set<StretchRecord>();

    public DbSet<StretchDetail> StretchDetails => Set<StretchDetail>();

    public DbSet<StretchTemporaryDetail> StretchTemporaryDetails => Set<StretchTemporaryDetail>();
}
