/*
 * Full CRUD contract for temporary details, with a filtered list input and separate create and
 * update inputs.
 */
using System;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Stretch.Records.Dtos;

namespace Zalvotia.Ics.Stretch.Records;

public interface IStretchTemporaryDetailAppService : ICrudAppService<StretchTemporaryDetailDto, Guid,
    StretchTemporaryDetailGetListInput, CreateStretchTemporaryDetailDto, UpdateStretchTemporaryDetailDto>;
