/*
 * Empty module; its only effect is to load StretchDomainModule first.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Stretch;

[DependsOn(typeof(StretchDomainModule))]
public class StretchApplicationContractsModule : AbpModule;
