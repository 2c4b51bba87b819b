// Stand-in for Volo.Abp.Ddd.Application's module: collects local event handlers, hands app services their provider.
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.Application.Services;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Modularity;

namespace Volo.Abp.Application;

public class AbpDddApplicationModule : AbpModule
{
    public override void PostConfigureServices(ServiceConfigurationContext context)
    {
        var handlerTypes = context.Services.Select(d => d.ImplementationType)
            .Where(t => t?.GetInterfaces().Any(LocalEventBus.IsHandlerInterface) == true)
            .Distinct().ToList();
        Configure<LocalEventBusOptions>(options => options.Handlers.AddRange(handlerTypes!));

        foreach (var descriptor in context.Services.Where(d => d.ImplementationType?.IsAssignableTo(typeof(ApplicationService)) == true).ToList())
        {
            var implementationType = descriptor.ImplementationType!;
            context.Services.Replace(ServiceDescriptor.Describe(descriptor.ServiceType, provider =>
            {
                var service = (ApplicationService)ActivatorUtilities.CreateInstance(provider, implementationType);
                service.ServiceProvider = provider;
                return service;
            }, descriptor.Lifetime));
        }
    }
}
