/*
 * Registers StretchDbContext on SQLite using the "Default" connection string, and creates the
 * database schema when the application initializes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Stretch.EntityFrameworkCore;

[DependsOn(typeof(StretchDomainModule))]
public class StretchEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var connectionString = context.Services.GetConfiguration().GetConnectionString("Default");
        context.Services.AddDbContext<StretchDbContext>(options => options.UseSqlite(connectionString));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        // AddDbContext registers the context as scoped, so a scope is opened here, and disposing
        // it disposes the context.
        using var scope = context.ServiceProvider.CreateScope();
        // EnsureCreated builds the tables only when the database does not exist yet; it leaves an
        // existing database unchanged even after the model has changed.
        scope.ServiceProvider.GetRequiredService<StretchDbContext>().Database.EnsureCreated();
    }
}
