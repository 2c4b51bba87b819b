/*
 * Boots the whole HTTP API host module graph through ABP for a test. Each instance has its own
 * temporary folder and SQLite database file, and a single scope that it keeps open to serve
 * services. Configuration comes from appsettings.json in the output folder plus an in-memory
 * connection string. The same IConfiguration object is handed to the application, so Revoke's
 * edits to Permissions are seen by the authorization service on its next check. Helpers build
 * detail DTOs and upload them as one record, and Dispose releases everything before deleting the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Stretch.Records;
using Zalvotia.Ics.Stretch.Records.Dtos;

namespace Zalvotia.Ics.Stretch;

/// <summary>
/// Being a module also makes ABP scan this assembly, so RecordingDistributedEventBus is registered
/// through its ISingletonDependency marker.
/// </summary>
[DependsOn(typeof(StretchHttpApiHostModule))]
public class StretchTestModule : AbpModule;

// Hears what the jobs publish: it takes the distributed bus's place and handles every local event.
public class RecordingDistributedEventBus : IDistributedEventBus, ILocalEventHandler<object>, ISingletonDependency
{
    /// <summary>
    /// Lives as long as the application, since the bus is a singleton, and each test starts with an
    /// empty list along with its new application. Distributed and local events both land here in
    /// publish order, so tests pick a kind with OfType.
    /// </summary>
    public List<object> Events { get; } = [];

    /// <summary>
    /// Distributed publishing takes the same path as local handling, so the two kinds of event
    /// cannot be told apart except by type.
    /// </summary>
    public Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class => HandleEventAsync(eventData);

    public Task HandleEventAsync(object eventData)
    {
        Events.Add(eventData);
        return Task.CompletedTask;
    }
}

public sealed class StretchTestApplication : IDisposable
{
    /// <summary>
    /// A unique temp directory per application, so tests running side by side each get their own
    /// stretch.db.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly IConfiguration _configuration;
    private readonly IAbpApplicationWithInternalServiceProvider _application;
    private readonly IServiceScope _scope;

    public StretchTestApplication()
    {
        // The in-memory source is added last, so its connection string overrides any connection
        // string in appsettings.json.
        _configuration = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection([new("ConnectionStrings:Default", $"Data Source={_folder}/stretch.db")]).Build();
        // ReplaceConfiguration hands the application this very object, which is what lets Revoke
        // take effect without a restart.
        _application = AbpApplicationFactory.Create<StretchTestModule>(options => options.Services.ReplaceConfiguration(_configuration));
        _application.Initialize();
        // One scope for the whole test, so scoped services such as the current tenant and data
        // filters keep their state between Get calls. For example, a tenant Change made through
        // Get is seen by every service Get returns afterwards.
        _scope = _application.ServiceProvider.CreateScope();
    }

    public T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Sets the matching Permissions entry to null, and the authorization service compares values
    /// by name on every call. Single throws if the name is absent or listed twice, so each
    /// permission can be revoked only once per application.
    /// </summary>
    public void Revoke(string permission) =>
        _configuration.GetSection("Permissions").GetChildren().Single(p => p.Value == permission).Value = null;

    /// <summary>
    /// The hole location embeds the elongation (120 gives N120), which lets tests recognise details
    /// in SMS data. With a theory of 100, the actual value reads as a percent, and Data1 is a
    /// two-point curve ending at that value.
    /// </summary>
    public static CreateUpdateStretchDetailDto Detail(string deviceNo, DateTime time, double actualElongation) => new()
    {
        DeviceNo = deviceNo, BridgeNo = "B-" + deviceNo, RecordTime = time, HoleLocation = "N" + actualElongation,
        TheoryElongation = 100, ActualElongation = actualElongation, Data1 = [[0, 0], [1, actualElongation]]
    };

    /// <summary>
    /// Needs at least one detail, since the record's device, bridge and time all come from the
    /// first detail. It files under no tenant.
    /// </summary>
    public Task<StretchRecordDto> UploadAsync(params CreateUpdateStretchDetailDto[] details) =>
        Get<IStretchDataUploadAppService>().CreateDefaultAsync(null, new()
        {
            DeviceNo = details[0].DeviceNo, BridgeNo = details[0].BridgeNo, RecordTime = details[0].RecordTime, Details = [.. details]
        });

    /// <summary>
    /// The scope and application are released first, then ClearAllPools closes pooled SQLite
    /// connections that could keep stretch.db locked, so the folder can be deleted.
    /// </summary>
    public void Dispose()
    {
        _scope.Dispose();
        _application.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(_folder, true);
    }
}
