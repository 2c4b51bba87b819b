// Stand-in for the maker's MessageNumber module (not served).
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.MessageNumber;

public class MessageNumberDomainSharedModule : AbpModule;
