/*
 * Registers the application layer's object mapper and adds the stretch mapping profile to
 * AutoMapper.
 */
using Zalvotia.Ics.MessageNumber;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Stretch;

[DependsOn(
    typeof(StretchDomainModule),
    typeof(MessageNumberDomainSharedModule),
    typeof(StretchApplicationContractsModule),
    typeof(StretchDataUploadApplicationContractsModule),
    typeof(Volo.Abp.Application.AbpDddApplicationModule),
    typeof(Volo.Abp.AutoMapper.AbpAutoMapperModule))]
public class StretchApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<StretchApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
            {
                // The profile's constructor needs an IJsonSerializer. So the profile is created
                // inside a configurator, which resolves the serializer from the service provider
                // when the mapper configuration is built.
                options.Configurators.Add(context =>
                {
                    var jsonSerializer = context.ServiceProvider.GetRequiredService<Volo.Abp.Json.IJsonSerializer>();

                    context.MapperConfiguration.AddProfile(new StretchApplicationAutoMapperProfile(jsonSerializer));
                });
            }
        );
    }
}
