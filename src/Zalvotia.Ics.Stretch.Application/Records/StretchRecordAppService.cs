/*
 * Serves stretch records read-only through the ABP application service base, plus operations that
 * close alerts, recompute qualification from detail rows, re-publish records as distributed events
 * and produce counts and daily reports. Every list, count and report query except
 * GetCountReportAsync goes through SetBaseQueryAsync, so callers without the alert permission only
 * ever see qualified records. The write operations load a record, change its flags or close fields
 * and save it through the repository. Qualification is kept at two levels: each detail has its own
 * flag, and a record is qualified only when none of its details fail.
 */
using Zalvotia.Ics.Stretch.Clients;
using Zalvotia.Ics.Stretch.Records.Dtos;
using Zalvotia.Ics.Stretch.Records.Etos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;

namespace Zalvotia.Ics.Stretch.Records;

/// <summary>
/// Dependencies come through the primary constructor; the record repository is also handed to the
/// base class, which uses it for Get and GetList.
/// </summary>
public class StretchRecordAppService(
    IAuthorizationService authorizationService,
    IStretchRecordRepository repository,
    IStretchDetailRepository detailRepository,
    IStretchClientRepository clientRepository,
    IDistributedEventBus distributedEventBus)
    : ReadOnlyAppService<
        StretchRecord,
        StretchRecordDto,
        Guid,
        StretchRecordPagedAndSortedResultRequestDto>(repository), IStretchRecordAppService
{
    /// <summary>
    /// The base class checks this policy for single gets; the custom methods reuse it through
    /// CheckPolicyAsync.
    /// </summary>
    protected override string GetPolicyName { get; set; } = "Stretch.StretchRecord";

    protected override string GetListPolicyName { get; set; } = "Stretch.StretchRecord";

    /// <summary>
    /// 按时间倒序排序，确保最新的记录显示在最前面
    /// </summary>
    protected override IQueryable<StretchRecord> ApplyDefaultSorting(IQueryable<StretchRecord> query)
    {
        // The descending RecordTime order is added after the base sorting.
        return base.ApplyDefaultSorting(query).OrderByDescending(x => x.RecordTime);
    }

    /// <summary>
    /// 创建过滤后的查询对象，根据输入条件筛选拉索记录
    /// </summary>
    /// <param name="input">查询参数，包含各种筛选条件和分页信息</param>
    /// <returns>经过筛选后的查询对象</returns>
    protected override async Task<IQueryable<StretchRecord>> CreateFilteredQueryAsync(
        StretchRecordPagedAndSortedResultRequestDto input)
    {
        // The base query is narrowed by the permission filter first, so the optional filters below
        // can only shrink the visible set further.
        var query = await base.CreateFilteredQueryAsync(input);

        query = await SetBaseQueryAsync(query);

        // The flag filters are skipped for negative values, 1 means true, and any other
        // non-negative value means false; for example IsQualified = 2 selects unqualified records.
        return query
            .WhereIf(input.IsQualified >= 0, x => x.IsQualified == (input.IsQualified == 1))
            .WhereIf(input.StartTime.HasValue, x => x.RecordTime >= input.StartTime)
            .WhereIf(input.EndTime.HasValue, x => x.RecordTime <= input.EndTime)
            .WhereIf(!input.DeviceNo.IsNullOrEmpty(), x => x.DeviceNo.Contains(input.DeviceNo!))
            .WhereIf(!input.BridgeNo.IsNullOrEmpty(), x => x.BridgeNo.Contains(input.BridgeNo!))
            .WhereIf(input.IsClosed >= 0, x => x.IsClosed == (input.IsClosed == 1)) //可能搜索全部
            .WhereIf(input.ClientId.HasValue, x => x.ClientId == input.ClientId);
    }

    protected virtual async Task<IQueryable<StretchRecord>> SetBaseQueryAsync(IQueryable<StretchRecord> query)
    {
        // Without ViewAlert, unqualified records are hidden everywhere this is applied, so
        // GetAlertCountAsync always returns 0 for such users.
        if (!await authorizationService.IsGrantedAsync("Stretch.StretchRecord.ViewAlert"))
        {
            //默认显示合格的
            query = query.Where(x => x.IsQualified == true);
        }

        return query;
    }

    /// <summary>
    /// 将数据库实体映射为数据传输对象，并关联查询客户端名称
    /// </summary>
    /// <param name="entities">拉索记录实体列表</param>
    /// <returns>映射后的数据传输对象列表</returns>
    protected override async Task<List<StretchRecordDto>> MapToGetListOutputDtosAsync(List<StretchRecord> entities)
    {
        // All clients are loaded once and matched in memory, rather than looked up once per DTO.
        var clients = await clientRepository.GetListAsync();

        // 将实体映射为数据传输对象
        var dtos = await base.MapToGetListOutputDtosAsync(entities);

        // 为每个DTO关联查询客户端名称
        foreach (var dto in dtos)
        {
            // The first client with the same DeviceNo wins; when none matches, ClientName keeps
            // whatever the mapping produced.
            var client = clients.FirstOrDefault(x => x.DeviceNo == dto.DeviceNo);
            if (client != null)
            {
                dto.ClientName = client.Name;
            }
        }

        return dtos;
    }

    /// <summary>
    /// 关闭拉索警报记录
    /// </summary>
    /// <param name="id">记录ID</param>
    /// <param name="isClosed">是否关闭</param>
    /// <param name="closerId">关闭人ID</param>
    /// <param name="closerName">关闭人姓名</param>
    /// <param name="closeTime">关闭时间</param>
    /// <param name="reason">处理原因</param>
    /// <param name="treatmentMethod">处理方式</param>
    /// <param name="result">处理结果</param>
    /// <returns>更新后的记录DTO</returns>
    public virtual async Task<StretchRecordDto> CloseAsync(Guid id, bool isClosed, Guid? closerId,
        string closerName, DateTime closeTime, string reason, string treatmentMethod, string result)
    {
        // Every close field is overwritten as given, including when isClosed is false, so
        // reopening also replaces the previous closer and reason.
        await CheckPolicyAsync(GetPolicyName);
        var record = await repository.GetAsync(id);
        record.IsClosed = isClosed;
        record.CloserId = closerId;
        record.CloserName = closerName;
        record.CloseTime = closeTime;
        record.Reason = reason;
        record.TreatmentMethod = treatmentMethod;
        record.Result = result;
        record = await repository.UpdateAsync(record);
        return await MapToGetListOutputDtoAsync(record);
    }

    /// <summary>
    /// 重置拉索记录数据，重新计算合格状态并保存监测值
    /// </summary>
    /// <param name="id">记录ID</param>
    /// <returns>更新后的记录DTO</returns>
    public virtual async Task<StretchRecordDto> ResetDataAsync(Guid id)
    {
        await CheckPolicyAsync(GetPolicyName);
        var record = await repository.GetAsync(id);
        // Starts as qualified and flips to false on the first failing detail; a record with no
        // details stays qualified.
        record.IsQualified = true;
        var details = await detailRepository.GetAllList(id);
        foreach (var detail in details)
        {
            // Each detail's flag is recomputed from its margin: values from -6 to 6 inclusive
            // pass, so -6 passes and 6.5 fails. Each detail is saved individually inside the loop.
            detail.IsQualified = Math.Abs(detail.ElongationMargin) <= 6;
            await detailRepository.UpdateAsync(detail);

            //只要有一个不合格则当前索不合格
            if (!detail.IsQualified)
            {
                record.IsQualified = false;
            }
        }

        record = await repository.UpdateAsync(record);
        return await MapToGetListOutputDtoAsync(record);
    }

    /// <summary>
    /// 获取拉索数据统计信息
    /// </summary>
    /// <returns>包含各时间段数据统计的DTO</returns>
    public virtual async Task<StretchRecordCountDto> GetCountAsync()
    {
        var today = DateTime.Today;
        // Moves back to the first of the month: on the 17th, AddDays(1 - 17) subtracts 16 days.
        var monthFirstDay = today.AddDays(1 - today.Day);

        var query = await repository.GetQueryableAsync();
        query = await SetBaseQueryAsync(query);

        // Each count is a separate query against the same permission-filtered base, so All
        // includes unqualified records only for users allowed to see them.
        return new StretchRecordCountDto()
        {
            Today = await repository.AsyncExecuter.CountAsync(query.Where(x => x.RecordTime >= today)),
            Month = await repository.AsyncExecuter.CountAsync(query.Where(x => x.RecordTime >= monthFirstDay)),
            All = await repository.AsyncExecuter.CountAsync(query),
            Qualified = await repository.AsyncExecuter.CountAsync(query.Where(x => x.IsQualified))
        };
    }

    /// <summary>
    /// 获取最近一个月的每日拉索数据统计报告
    /// </summary>
    /// <returns>按天统计的拉索数据列表</returns>
    public virtual async Task<List<StretchRecordReportDto>> GetReportListAsync()
    {
        // The range runs from the same day one calendar month back through today inclusive, for
        // example the 10th of a 30-day month through the 10th of the next month gives 31 entries.
        var beginTime = DateTime.Today.AddMonths(-1);
        var endTime = DateTime.Today;

        var query = await repository.GetQueryableAsync();
        query = await SetBaseQueryAsync(query);

        var res = new List<StretchRecordReportDto>();
        var tempTime = beginTime;
        while (tempTime <= endTime)
        {
            // tempTime is captured by the lambda, but both counts are awaited before it advances,
            // so each query uses the current day.
            var tempQuery = query.Where(x => x.RecordTime >= tempTime && x.RecordTime < tempTime.AddDays(1));

            var item = new StretchRecordReportDto
            {
                Day = tempTime,
                QualifiedCount = await clientRepository.AsyncExecuter.CountAsync(tempQuery.Where(x => x.IsQualified)),
                UnQualifiedCount = await clientRepository.AsyncExecuter.CountAsync(tempQuery.Where(x => !x.IsQualified))
            };
            // Count is derived from the two partial counts rather than queried separately.
            item.Count = item.QualifiedCount + item.UnQualifiedCount;
            res.Add(item);

            tempTime = tempTime.AddDays(1);
        }

        return res;
    }

    /// <summary>
    /// 获取未合格的拉索记录数量
    /// </summary>
    /// <returns>未合格记录的数量</returns>
    public virtual async Task<int> GetAlertCountAsync()
    {
        var query = await repository.GetQueryableAsync();
        query = await SetBaseQueryAsync(query);

        // Counts only unqualified records within the permission-filtered set.
        return await repository.AsyncExecuter.CountAsync(query.Where(x => !x.IsQualified));
    }

    /// <summary>
    /// 刷新拉索记录的合格状态
    /// </summary>
    /// <param name="recordId">记录ID</param>
    public virtual async Task RefreshIsQualifiedAsync(Guid recordId)
    {
        await CheckPolicyAsync(GetPolicyName);
        var record = await repository.GetAsync(recordId);
        var details = await detailRepository.GetAllList(record.Id);
        // A null or empty detail list leaves the record qualified, the same result ResetDataAsync
        // gives, but without recomputing the detail flags.
        if (details is {Count: > 0})
        {
            record.IsQualified = details.Any(x => x.IsQualified == false) == false;
        }
        else
        {
            record.IsQualified = true;
        }

        await repository.UpdateAsync(record);
    }

    /// <summary>
    /// 获取指定时间段内的拉索数据统计报告
    /// </summary>
    /// <param name="startTime">开始时间</param>
    /// <param name="endTime">结束时间</param>
    /// <returns>指定时间段的统计数据</returns>
    public virtual async Task<StretchRecordReportDto> GetCountReportAsync(DateTime startTime, DateTime endTime)
    {
        var query = await repository.GetQueryableAsync();
        // The upper bound is one day past endTime and exclusive, so when endTime is midnight the
        // whole end day is included.
        query = query.Where(x => x.RecordTime >= startTime && x.RecordTime < endTime.AddDays(1));

        var item = new StretchRecordReportDto();
        item.QualifiedCount = await AsyncExecuter.CountAsync(query.Where(x => x.IsQualified));
        item.UnQualifiedCount = await AsyncExecuter.CountAsync(query.Where(x => !x.IsQualified));
        item.Count = item.QualifiedCount + item.UnQualifiedCount;
        return item;
    }

    /// <summary>
    /// 重新发布拉索记录事件
    /// </summary>
    /// <param name="id">记录ID</param>
    public virtual async Task RetransmissionAsync(Guid id)
    {
        await CheckPolicyAsync(GetPolicyName);
        // Unlike the other write methods, this one reads the entity through the base class lookup,
        // and the stored record itself is not modified.
        var record = await GetEntityByIdAsync(id);
        var eto = ObjectMapper.Map<StretchRecord, StretchRecordEto>(record);
        // The tenant is stamped on the event from the caller's current tenant before publishing.
        eto.TenantId = CurrentTenant.Id;
        await distributedEventBus.PublishAsync(eto);
    }

    /// <summary>
    /// 按客户端的锚下应力上限重新检查报警状态
    /// </summary>
    /// <param name="clientId">客户端ID</param>
    public virtual async Task CheckAlarmAsync(Guid clientId)
    {
        await CheckPolicyAsync(GetPolicyName);
        // The client's MaxAnchorStress is the limit that each detail of its records is checked
        // against.
        var client = await clientRepository.GetAsync(clientId);
        var records = await repository.GetListAsync(x => x.ClientId == clientId);

        var updateDetails = new List<StretchDetail>();
        foreach (var record in records)
        {
            var details = await detailRepository.GetAllList(record.Id);
            foreach (var detail in details)
            {
                StretchAlarmHelper.Check(detail, client.MaxAnchorStress);
            }

            // The record-level check runs after its details have been checked, so it receives them
            // in their updated state.
            StretchAlarmHelper.Check(record, details);
            updateDetails.AddRange(details);
        }

        // All changed details and records are saved in two batch updates after the loop, instead
        // of one save per item.
        await detailRepository.UpdateManyAsync(updateDetails);
        await repository.UpdateManyAsync(records);
    }
}
