// Stand-in for Volo.Abp.AutoMapper (not served): one AutoMapper configuration from every module's configurators.
using System;
using System.Collections.Generic;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.AutoMapper;

public record AbpAutoMapperConfigurationContext(IMapperConfigurationExpression MapperConfiguration, IServiceProvider ServiceProvider);

public class AbpAutoMapperOptions
{
    public List<Action<AbpAutoMapperConfigurationContext>> Configurators { get; } = [];
}

/// <summary>
/// Goes straight to AutoMapper; ABP first uses a registered IObjectMapper&lt;TSource,
/// TDestination&gt; if one exists.
/// </summary>
public class AutoMapperObjectMapper(IMapper mapper) : IObjectMapper
{
    public TDestination Map<TSource, TDestination>(TSource source) => mapper.Map<TSource, TDestination>(source);

    public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) => mapper.Map(source, destination);
}

public class AutoMapperObjectMapper<TContext>(IMapper mapper) : AutoMapperObjectMapper(mapper), IObjectMapper<TContext>;

public static class AbpAutoMapperServiceCollectionExtensions
{
    public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) =>
        services.AddTransient<IObjectMapper<TContext>, AutoMapperObjectMapper<TContext>>();
}

public class AbpAutoMapperModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IMapper>(provider =>
        {
            var configurators = provider.GetRequiredService<IOptions<AbpAutoMapperOptions>>().Value.Configurators;
            return new MapperConfiguration(expression =>
                configurators.ForEach(configure => configure(new AbpAutoMapperConfigurationContext(expression, provider)))).CreateMapper();
        });
        context.Services.AddTransient<IObjectMapper, AutoMapperObjectMapper>();
    }
}
