/*
 * Puts every registered app service behind one POST route, /api/app/{service}/{method}. The
 * service key picks an interface and the method name picks a method on it. JSON body properties
 * fill the method's parameters by name, and the call runs on an instance resolved from the request
 * scope. Authorization and not-found exceptions become 403 and 404.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Zalvotia.Ics.Stretch;

var builder = WebApplication.CreateBuilder(args);
await builder.Services.AddApplicationAsync<StretchHttpApiHostModule>();

// The key drops the first character and the trailing "AppService" and ignores case, so
// IStretchClientAppService becomes StretchClient; two interfaces that give the same key make
// ToDictionary throw at startup.
var appServices = builder.Services.Select(d => d.ServiceType)
    .Where(t => t.IsInterface && t != typeof(IApplicationService) && t.IsAssignableTo(typeof(IApplicationService)))
    .Distinct().ToDictionary(t => t.Name[1..^"AppService".Length], StringComparer.OrdinalIgnoreCase);

var app = builder.Build();
await app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>().InitializeAsync(app.Services);

app.MapPost("/api/app/{service}/{method}", async (string service, string method, HttpContext http) =>
{
    var serviceType = appServices.GetValueOrDefault(service);
    // Base interfaces are searched before the type itself, and the first method named method plus
    // "Async" (ignoring case) wins, so "getlist" finds GetListAsync; an unknown service or method
    // gives 404.
    var methodInfo = serviceType?.GetInterfaces().Append(serviceType).SelectMany(t => t.GetMethods())
        .FirstOrDefault(m => m.Name.Equals(method + "Async", StringComparison.OrdinalIgnoreCase));
    if (methodInfo == null)
    {
        return Results.NotFound();
    }

    var body = await new StreamReader(http.Request.Body).ReadToEndAsync();
    // An empty body leaves every argument null, and a body that is not a JSON object throws.
    var properties = body.IsNullOrWhiteSpace() ? [] : JsonDocument.Parse(body).RootElement.EnumerateObject().ToList();
    // A parameter with no matching property gets null, which reflection turns into the default
    // value for value-type parameters.
    var arguments = methodInfo.GetParameters().Select(p => properties
        .Where(x => x.Name.Equals(p.Name, StringComparison.OrdinalIgnoreCase))
        .Select(x => x.Value.Deserialize(p.ParameterType, JsonSerializerOptions.Web)).FirstOrDefault()).ToArray();
    try
    {
        // DoNotWrapExceptions lets the catch filter see the original exception rather than a
        // TargetInvocationException.
        var task = (Task)methodInfo.Invoke(http.RequestServices.GetRequiredService(serviceType!), BindingFlags.DoNotWrapExceptions, null, arguments, null)!;
        await task;
        // A Task<T> returns its Result; a plain Task gives a 200 with no value.
        return Results.Ok(methodInfo.ReturnType.IsGenericType ? ((dynamic)task).Result : null);
    }
    catch (Exception exception) when (exception is AbpAuthorizationException or EntityNotFoundException)
    {
        return Results.Json(exception.Message, statusCode: exception is AbpAuthorizationException ? 403 : 404);
    }
});

app.Run();
