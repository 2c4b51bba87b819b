/*
 * CRUD application service for temporary stretch detail rows, with each operation guarded by a
 * "Stretch.StretchTemporaryDetail" permission name. List queries narrow by whichever optional
 * filters the input carries and always leave out rows already submitted. Updates run the base CRUD
 * update first and then hand the resulting DTO to the data upload service's CreateAsync.
 */
using Zalvotia.Ics.Stretch.Records.Dtos;
using Zalvotia.Ics.Stretch;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Application.Services;
using System.Linq.Expressions;

namespace Zalvotia.Ics.Stretch.Records
{
    /// <summary>
    /// 拉伸临时记录 应用服务实现
    /// </summary>
    public class StretchTemporaryDetailAppService :
        CrudAppService<StretchTemporaryDetail,
            StretchTemporaryDetailDto,
            Guid,
            StretchTemporaryDetailGetListInput,
            CreateStretchTemporaryDetailDto,
            UpdateStretchTemporaryDetailDto>,
        IStretchTemporaryDetailAppService
    {
        private readonly IStretchTemporaryDetailRepository _repository;
        /// <summary>
        /// Receives every DTO produced by a successful base update in UpdateAsync.
        /// </summary>
        private readonly IStretchDataUploadAppService _dataUploadService;

        /// <summary>
        /// Get and GetList share the plain read permission, while create, update and delete each
        /// need their own sub-permission, which the CrudAppService base checks before running the
        /// operation.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Stretch.StretchTemporaryDetail";
        protected override string GetListPolicyName { get; set; } = "Stretch.StretchTemporaryDetail";
        protected override string CreatePolicyName { get; set; } = "Stretch.StretchTemporaryDetail.Create";
        protected override string UpdatePolicyName { get; set; } = "Stretch.StretchTemporaryDetail.Update";
        protected override string DeletePolicyName { get; set; } = "Stretch.StretchTemporaryDetail.Delete";

        public StretchTemporaryDetailAppService(IStretchTemporaryDetailRepository repository, IStretchDataUploadAppService dataUploadService)
            : base(repository)
        {
            _repository = repository;
            _dataUploadService = dataUploadService;
        }

        /// <summary>
        /// 创建过滤查询
        /// </summary>
        protected override async Task<IQueryable<StretchTemporaryDetail>> CreateFilteredQueryAsync(StretchTemporaryDetailGetListInput input)
        {
            // Starting from the base query keeps its filtering. Each WhereIf adds its condition
            // only when the test holds: a DeviceNo of "A1" adds a substring match, while null or
            // whitespace adds nothing. Text fields match by Contains, and the id, time,
            // qualification flag and mode match by equality.
            var query = await base.CreateFilteredQueryAsync(input);
            
            // 添加特定查询条件
            query = query.WhereIf(!input.DeviceNo.IsNullOrWhiteSpace(), x => x.DeviceNo.Contains(input.DeviceNo))
                         .WhereIf(input.RecordId.HasValue, x => x.RecordId == input.RecordId)
                         .WhereIf(input.RecordTime.HasValue, x => x.RecordTime == input.RecordTime)
                         .WhereIf(!input.BridgeNo.IsNullOrWhiteSpace(), x => x.BridgeNo.Contains(input.BridgeNo))
                         .WhereIf(!input.HoleLocation.IsNullOrWhiteSpace(), x => x.HoleLocation.Contains(input.HoleLocation))
                         .WhereIf(!input.Hole.IsNullOrWhiteSpace(), x => x.Hole.Contains(input.Hole))
                         .WhereIf(input.IsQualified.HasValue, x => x.IsQualified == input.IsQualified)
                         .WhereIf(input.StretchMode.HasValue, x => x.StretchMode == input.StretchMode)
                         .Where(x => x.IsSubmited == false);

            // The unconditional IsSubmited == false condition means submitted rows never appear in
            // list results, whatever filters the input sets.
            return query;
        }

        /// <summary>
        /// 更新并提交数据
        /// </summary>
        public override async Task<StretchTemporaryDetailDto> UpdateAsync(Guid id, UpdateStretchTemporaryDetailDto input)
        {
            // 更新临时数据
            var temporaryDetail = await base.UpdateAsync(id, input);
            
            // 自动提交到正式表
            await _dataUploadService.CreateAsync(temporaryDetail);
            
            // The DTO returned is the one from the base update. If the upload call throws, the
            // exception propagates to the caller and this line is not reached.
            return temporaryDetail;
        }
    }
}
