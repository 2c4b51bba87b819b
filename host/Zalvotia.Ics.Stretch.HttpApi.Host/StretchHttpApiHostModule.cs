/*
 * Startup module for the host; loading it brings in the application and EF Core modules.
 */
using Volo.Abp.Modularity;
using Zalvotia.Ics.Stretch.EntityFrameworkCore;

namespace Zalvotia.Ics.Stretch;

[DependsOn(
    typeof(StretchApplicationModule),
    typeof(StretchEntityFrameworkCoreModule))]
public class StretchHttpApiHostModule : AbpModule;
