// Stand-in for the maker's Sms module (not served); in place of the SMS gateway, a handler that logs each message.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;

namespace Zalvotia.Abp.Sms.Messages;

public class SimpleSmsMessage
{
    public string? AlertType { get; set; }
    public DateTime AlertTime { get; set; }
    public string? ClientName { get; set; }
    public string? SmsServer { get; set; }
    public string? Module { get; set; }
    public Guid? TenantId { get; set; }
    public string[] PhoneNumbers { get; set; } = [];
    public Dictionary<string, string> ExtendData { get; set; } = [];
}

public class LoggingSmsMessageHandler(ILogger<LoggingSmsMessageHandler> logger)
    : ILocalEventHandler<SimpleSmsMessage>, ITransientDependency
{
    public Task HandleEventAsync(SimpleSmsMessage eventData)
    {
        logger.LogInformation("SMS to {PhoneNumbers}: {AlertType} {ClientName} {AlertTime} {ExtendData}", string.Join(",", eventData.PhoneNumbers),
            eventData.AlertType, eventData.ClientName, eventData.AlertTime, string.Join(", ", eventData.ExtendData));
        return Task.CompletedTask;
    }
}
