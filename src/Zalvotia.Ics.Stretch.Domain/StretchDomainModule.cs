using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Stretch;

/// <summary>
/// No services configured; the EF Core module depends on it.
/// </summary>
public class StretchDomainModule : AbpModule;
