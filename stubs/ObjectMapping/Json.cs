// Stand-in for Volo.Abp.Json (not served), over System.Text.Json.
using System.Text.Json;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Json;

public interface IJsonSerializer
{
    string Serialize(object? obj, bool camelCase = true);

    T Deserialize<T>(string jsonString, bool camelCase = true);
}

public class SystemTextJsonSerializer : IJsonSerializer, ISingletonDependency
{
    public string Serialize(object? obj, bool camelCase = true) =>
        JsonSerializer.Serialize(obj, camelCase ? JsonSerializerOptions.Web : JsonSerializerOptions.Default);

    public T Deserialize<T>(string jsonString, bool camelCase = true) =>
        JsonSerializer.Deserialize<T>(jsonString, camelCase ? JsonSerializerOptions.Web : JsonSerializerOptions.Default)!;
}
