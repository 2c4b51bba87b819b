using Zalvotia.Ics.Stretch.Clients.Dtos;
using System;
using System.Linq.Expressions;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Stretch.Clients;

/// <summary>
/// Standard CRUD for recording devices; create and update share one DTO.
/// </summary>
public class StretchClientAppService :
    CrudAppService<
        StretchClient, //The StretchClient entity
        StretchClientDto, //Used to show StretchClient
        Guid, //Primary key of the StretchClient entity
        PagedAndSortedResultRequestDto, //Used for paging/sorting
        CreateUpdateStretchClientDto, //Used to create/update a StretchClient
        CreateUpdateStretchClientDto>, //Used to create/update a StretchClient
    IStretchClientAppService
{
    private readonly IStretchClientRepository _repository;

    public StretchClientAppService(
        IStretchClientRepository repository) : base(repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// Reading needs the base permission; create, update and delete each require their own.
    /// </summary>
    protected override string? GetPolicyName { get; set; } = "Stretch.StretchClient";
    protected override string? GetListPolicyName { get; set; } = "Stretch.StretchClient";
    protected override string? CreatePolicyName { get; set; } = "Stretch.StretchClient.Create";
    protected override string? UpdatePolicyName { get; set; } = "Stretch.StretchClient.Update";
    protected override string? DeletePolicyName { get; set; } = "Stretch.StretchClient.Delete";
}
