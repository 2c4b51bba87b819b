/*
 * Serves read-only stretch detail queries. It adds a per-record listing on top of the inherited
 * get and paged list operations, and all of them are guarded by the same permission name.
 */
using Zalvotia.Ics.Stretch.Records.Dtos;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Stretch.Records;

public class StretchDetailAppService :
 ReadOnlyAppService<StretchDetail, StretchDetailDto,
     System.Guid, PagedAndSortedResultRequestDto>, IStretchDetailAppService
{
    protected override string GetPolicyName { get; set; } = "Stretch.StretchRecord";
    protected override string GetListPolicyName { get; set; } = "Stretch.StretchRecord";

    private readonly IStretchDetailRepository _repository;
    public StretchDetailAppService(IStretchDetailRepository repository) : base(repository)
    {
        _repository = repository;
    }

    public virtual async Task<List<StretchDetailDto>> GetAllListAsync(System.Guid recordId)
    {
        await CheckGetListPolicyAsync();
        // Returns all details of the record without paging, oldest RecordTime first. An unknown
        // record id gives an empty list.
        var list = (await _repository.GetQueryableAsync()).Where(x => x.RecordId == recordId).OrderBy(x => x.RecordTime).ToList();
        return await MapToGetListOutputDtosAsync(list);
    }
}
