/*
 * Client input for create and update: every StretchClient field except Id and TenantId.
 */
namespace Zalvotia.Ics.Stretch.Clients.Dtos;

public class CreateUpdateStretchClientDto
{
    public string Name { get; set; } = string.Empty;
    public string DeviceNo { get; set; } = string.Empty;
    public string? SmsPhoneNumbers { get; set; }
    public double MaxAnchorStress { get; set; }
}
