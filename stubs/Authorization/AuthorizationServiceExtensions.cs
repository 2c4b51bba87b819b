// Stand-in for Volo.Abp.Authorization (not served): permission checks by name.
using System.Security.Claims;
using System.Threading.Tasks;
using Volo.Abp.Authorization;

namespace Microsoft.AspNetCore.Authorization;

public static class AbpAuthorizationServiceExtensions
{
    /// <summary>
    /// Checks an empty principal, not the current user as ABP does.
    /// </summary>
    public static async Task<bool> IsGrantedAsync(this IAuthorizationService authorizationService, string policyName) =>
        (await authorizationService.AuthorizeAsync(new ClaimsPrincipal(), null, policyName)).Succeeded;

    public static async Task CheckAsync(this IAuthorizationService authorizationService, string policyName)
    {
        if (!await authorizationService.IsGrantedAsync(policyName))
        {
            throw new AbpAuthorizationException($"The permission {policyName} is not granted.");
        }
    }
}
