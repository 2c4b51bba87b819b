/*
 * CRUD contract for clients keyed by Guid; create and update both take
 * CreateUpdateStretchClientDto. The host exposes it under the key StretchClient.
 */
using System;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Stretch.Clients.Dtos;

namespace Zalvotia.Ics.Stretch.Clients;

public interface IStretchClientAppService : ICrudAppService<
    StretchClientDto, Guid, PagedAndSortedResultRequestDto, CreateUpdateStretchClientDto, CreateUpdateStretchClientDto>;
