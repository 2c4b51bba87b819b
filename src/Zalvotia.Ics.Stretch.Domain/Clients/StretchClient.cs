/*
 * Tenant-scoped client keyed by device number; CreateDefaultAsync uses its MaxAnchorStress as the
 * alarm limit, and 0 when no client matches.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Stretch.Clients;

public class StretchClient : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string DeviceNo { get; set; } = string.Empty;
    public string? SmsPhoneNumbers { get; set; }
    public double MaxAnchorStress { get; set; }
}
