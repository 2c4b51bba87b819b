/*
 * Output form of a client: Id plus the four fields of the create and update input, without
 * TenantId.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Stretch.Clients.Dtos;

public class StretchClientDto : EntityDto<Guid>
{
    public string Name { get; set; } = string.Empty;
    public string DeviceNo { get; set; } = string.Empty;
    public string? SmsPhoneNumbers { get; set; }
    public double MaxAnchorStress { get; set; }
}
