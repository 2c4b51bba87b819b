// Stand-in for Volo.Abp.Authorization; sign-in is not rebuilt: exactly the configured "Permissions" are granted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Authorization;

public class AbpAuthorizationException(string message) : AbpException(message);

public class ConfiguredPermissionAuthorizationService(IConfiguration configuration) : IAuthorizationService, ITransientDependency
{
    /// <summary>
    /// User and resource are ignored, unlike ASP.NET Core, which evaluates the named policy against
    /// the user.
    /// </summary>
    public Task<AuthorizationResult> AuthorizeAsync(ClaimsPrincipal user, object? resource, string policyName) =>
        Task.FromResult(configuration.GetSection("Permissions").GetChildren().Any(permission => permission.Value == policyName)
            ? AuthorizationResult.Success()
            : AuthorizationResult.Failed());

    public Task<AuthorizationResult> AuthorizeAsync(ClaimsPrincipal user, object? resource, IEnumerable<IAuthorizationRequirement> requirements) =>
        throw new NotSupportedException();
}
