/*
 * Sends an SMS alert when a stretch detail is created without being qualified. The handler looks
 * up the device's client record by the detail's DeviceNo with the tenant filter turned off. If
 * that client has a long enough phone number list, it builds a message carrying the client's
 * tenant, the time, the bridge number and the hole location. It publishes the message on the local
 * event bus rather than sending it directly. Failures are logged, not rethrown.
 */
using Zalvotia.Abp.Sms.Messages;
using Zalvotia.Ics.Stretch.Clients;
using Zalvotia.Ics.Stretch.Localization;
using Zalvotia.Ics.Stretch.Records;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Local;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Stretch.LocalEventHandlers;

public class StretchDetailLocalEventHandler
    : ILocalEventHandler<EntityCreatedEventData<StretchDetail>>,
        ITransientDependency
{
    private readonly ILogger<StretchDetailLocalEventHandler> _logger;
    private readonly IDataFilter _dataFilter;
    private readonly ILocalEventBus _localEventBus;
    private readonly IStringLocalizer<StretchResource> L;
    private readonly IStretchClientRepository _clientRepository;
    public StretchDetailLocalEventHandler(ILogger<StretchDetailLocalEventHandler> logger, 
            IDataFilter dataFilter,
            ILocalEventBus localEventBus,
            IStringLocalizer<StretchResource> l,
            IStretchClientRepository clientRepository)
    {
        _logger = logger;
        _dataFilter = dataFilter;
        _localEventBus = localEventBus;
        L = l;
        _clientRepository = clientRepository;
    }
    public async Task HandleEventAsync(EntityCreatedEventData<StretchDetail> eventData)
    {
        var stretchDetail = eventData.Entity;
        // Qualified details need no alert, so the handler returns before any lookup.
        if (stretchDetail.IsQualified)
        {
            return;
        }
        try
        {
            // Disabling the multi-tenant filter lets the device record be found whatever the
            // current tenant is; the client's own TenantId is passed on instead.
            using (_dataFilter.Disable<IMultiTenant>())
            {
                var stretchClient = await _clientRepository.GetAsync(stretchDetail.DeviceNo);
                if(stretchClient == null)
                {
                    // 设备没有进行配置，不发送短信
                    return;
                }
                // Only a number string longer than ten characters goes on; an 11-character value
                // passes and a 10-character one does not.
                if (!string.IsNullOrEmpty(stretchClient.SmsPhoneNumbers) && stretchClient.SmsPhoneNumbers.Length > 10)
                {
                    await SendSmsAsync(stretchClient.TenantId, stretchClient.SmsPhoneNumbers, stretchDetail.RecordTime, 
                        stretchClient.Name,
                        stretchDetail.BridgeNo, 
                        stretchDetail.HoleLocation
                        );
                }
            }
        }
        catch (Exception ex)
        {
            // Any lookup or send exception ends here, so the error never reaches the code that
            // published the created event.
            _logger.LogError($"短信发送异常：{ex.Message}");
        }
    }
    
    private async Task SendSmsAsync(Guid? tenantId,
        string phoneNumbers,
        DateTime alertTime,
        string clientName,
        string bridgeNo,
        string holeLocation)
    {
        try
        {
            // PhoneNumbers is split on commas, so "a,b" becomes two recipients.
            var smsData = new SimpleSmsMessage
            {
                AlertType = "张拉报警",
                AlertTime = alertTime,
                ClientName = clientName,
                SmsServer = "腾讯云",
                Module = "Stretch",
                TenantId = tenantId,
                PhoneNumbers = phoneNumbers.Split(','),
                ExtendData = new Dictionary<string, string>()
            };
            // The dictionary keys are localized label texts; if both labels resolve to the same
            // text, Add throws and the catch below logs it.
            smsData.ExtendData.Add(L["StretchRecordBridgeNo"].Value, bridgeNo);
            smsData.ExtendData.Add(L["StretchDetailHoleLocation"].Value, holeLocation);
            // Actual delivery is left to whatever local handler receives this message type.
            await _localEventBus.PublishAsync(smsData);
        }
        catch (Exception ex)
        {
            _logger.LogError($"发送短信失败：{ex.Message}");
        }
    }
}
