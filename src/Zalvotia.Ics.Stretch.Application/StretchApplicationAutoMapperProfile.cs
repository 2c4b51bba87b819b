/*
 * Defines the AutoMapper mappings between stretch entities, DTOs and event objects. Entities store
 * their Data1 and Data2 curves as JSON text. The injected serializer turns that text into lists of
 * double arrays when reading, and turns the lists back into text when creating or updating.
 */
using AutoMapper;
using Zalvotia.Ics.Stretch.Clients;
using Zalvotia.Ics.Stretch.Clients.Dtos;
using Zalvotia.Ics.Stretch.Records.Dtos;
using Zalvotia.Ics.Stretch.Records.Etos;
using System.Collections.Generic;
using Volo.Abp.Json;

namespace Zalvotia.Ics.Stretch;

public class StretchApplicationAutoMapperProfile : Profile
{
    public StretchApplicationAutoMapperProfile(IJsonSerializer jsonSerializer)
    {
        /* Object to object mapping. */
        CreateMap<Records.StretchRecord, StretchRecordDto>()
          .ForMember(x => x.ClientName, options => options.Ignore());

        // TenantId and Details are left unset by this map and keep their defaults.
        CreateMap<Records.StretchRecord, StretchRecordEto>()
          .ForMember(x => x.TenantId, options => options.Ignore())
          .ForMember(x => x.Details, options => options.Ignore());

        // A null or empty JSON column becomes an empty list rather than null.
        CreateMap<Records.StretchDetail, StretchDetailDto>()
          .ForMember(x => x.Data1, ops => ops.MapFrom((s, d) => !string.IsNullOrEmpty(s.Data1) ?
          jsonSerializer.Deserialize<List<double[]>>(s.Data1, true) : new List<double[]>()))
          .ForMember(x => x.Data2, ops => ops.MapFrom((s, d) => !string.IsNullOrEmpty(s.Data2) ?
          jsonSerializer.Deserialize<List<double[]>>(s.Data2, true) : new List<double[]>()));

        CreateMap<Records.StretchDetail, StretchDetailEto>()
          .ForMember(x => x.Data1, ops => ops.MapFrom((s, d) => !string.IsNullOrEmpty(s.Data1) ?
          jsonSerializer.Deserialize<List<double[]>>(s.Data1, true) : new List<double[]>()))
          .ForMember(x => x.Data2, ops => ops.MapFrom((s, d) => !string.IsNullOrEmpty(s.Data2) ?
          jsonSerializer.Deserialize<List<double[]>>(s.Data2, true) : new List<double[]>()));

        CreateMap<StretchClient, StretchClientDto>();

        // MemberList.Source makes configuration validation require that every DTO member maps onto
        // a client property.
        CreateMap<CreateUpdateStretchClientDto, StretchClient>(MemberList.Source);

        CreateMap<Records.StretchTemporaryDetail, StretchTemporaryDetailDto>();

        CreateMap<CreateStretchTemporaryDetailDto, Records.StretchTemporaryDetail>(MemberList.Source);
        CreateMap<UpdateStretchTemporaryDetailDto, Records.StretchTemporaryDetail>(MemberList.Source);

        // Curve data is not copied from the temporary detail, so Data1 and Data2 stay unset on the
        // resulting DTO.
        CreateMap<StretchTemporaryDetailDto, CreateStretchDetailDto>()
            .ForMember(x => x.Data1, opts => opts.Ignore())
            .ForMember(x => x.Data2, opts => opts.Ignore());

        CreateMap<Records.StretchTemporaryDetail, CreateUpdateStretchDetailDto>();

        CreateMap<CreateUpdateStretchRecordDto, Records.StretchRecord>();

        // Null curve lists stay null in the entity instead of becoming serialized text.
        CreateMap<CreateUpdateStretchDetailDto, Records.StretchDetail>()
          .ForMember(x => x.Data1, ops => ops.MapFrom((s, d) => s.Data1 == null ? null : jsonSerializer.Serialize(s.Data1)))
          .ForMember(x => x.Data2, ops => ops.MapFrom((s, d) => s.Data2 == null ? null : jsonSerializer.Serialize(s.Data2)));
    }
}
