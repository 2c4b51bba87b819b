/*
 * Integration tests that drive the stretch application services end to end through a
 * StretchTestApplication. xUnit makes a new class instance per test and disposes it, so each test
 * gets its own application and database. Tests create devices, upload records with details, and
 * then check listing, filters, closing, resetting, alarm checks, counts and reports, tenant-scoped
 * retransmission, temporary details, SMS alarms and toolbar counts. Revoke takes a permission away
 * part-way through a test, so every assertion after it runs without that permission.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using Xunit;
using Zalvotia.Abp.Sms.Messages;
using Zalvotia.Ics.MessageNumber.Toolbars;
using Zalvotia.Ics.Stretch.Clients;
using Zalvotia.Ics.Stretch.Clients.Dtos;
using Zalvotia.Ics.Stretch.Enums;
using Zalvotia.Ics.Stretch.Records;
using Zalvotia.Ics.Stretch.Records.Dtos;
using Zalvotia.Ics.Stretch.Records.Etos;
using static Zalvotia.Ics.Stretch.StretchTestApplication;

namespace Zalvotia.Ics.Stretch;

public sealed class StretchJobTests : IDisposable
{
    /// <summary>
    /// Read once when the class is first used, so every test and upload shares the same local
    /// midnight, even if a run crosses midnight.
    /// </summary>
    private static readonly DateTime Today = DateTime.Today;
    private readonly StretchTestApplication _app = new();

    /// <summary>
    /// Each access resolves the service again from the application's single scope, so these
    /// properties share scoped state such as the current tenant.
    /// </summary>
    private IStretchRecordAppService Records => _app.Get<IStretchRecordAppService>();

    private IStretchClientAppService Clients => _app.Get<IStretchClientAppService>();

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// Returns only the record ids, in the order the service lists them, so a test can assert both
    /// which records match and how they are sorted.
    /// </summary>
    private async Task<Guid[]> ListAsync(StretchRecordPagedAndSortedResultRequestDto input) =>
        [.. (await Records.GetListAsync(input)).Items.Select(r => r.Id)];

    /// <summary>
    /// Each device is named "Rig " plus its number, which is the name later expected in ClientName
    /// and in SMS messages.
    /// </summary>
    private Task<StretchClientDto> CreateClientAsync(string deviceNo, string? smsPhoneNumbers = null) =>
        Clients.CreateAsync(new() { Name = "Rig " + deviceNo, DeviceNo = deviceNo, SmsPhoneNumbers = smsPhoneNumbers });

    [Fact]
    public async Task Devices_are_created_listed_updated_and_deleted_with_their_permissions()
    {
        var client = await CreateClientAsync("D1");
        await Clients.UpdateAsync(client.Id, new() { Name = "Rig 2" });
        Assert.Equal("Rig 2", Assert.Single((await Clients.GetListAsync(new())).Items).Name);
        await Clients.DeleteAsync(client.Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Clients.GetAsync(client.Id));
        // Revoke blanks one entry of Permissions. Creating fails once its own permission is gone,
        // and listing fails once the base Stretch.StretchClient permission is gone as well.
        _app.Revoke("Stretch.StretchClient.Create");
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => Clients.CreateAsync(new()));
        _app.Revoke("Stretch.StretchClient");
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => Clients.GetListAsync(new()));
    }

    [Fact]
    public async Task Upload_files_the_record_and_its_checked_details_which_come_back_in_time_order()
    {
        var client = await CreateClientAsync("D1");
        // Details are uploaded out of time order, with the later one first. Its 107 against a
        // theory of 100 is a 7% overrun, past the 6% that passes, so the record carries Elongation
        // and fails. Its ClientId is the device created for D1.
        var record = await _app.UploadAsync(Detail("D1", Today.AddHours(1), 107), Detail("D1", Today, 100));
        Assert.Equal((client.Id, StretchAlarmType.Elongation, false), (record.ClientId, record.AlarmType, record.IsQualified));
        var details = await _app.Get<IStretchDetailAppService>().GetAllListAsync(record.Id);
        // The details come back in time order: the midnight detail with margin 0 first, then the
        // one with margin 7.
        Assert.Equal([(0, true), (7, false)], details.Select(d => (d.ElongationMargin, d.IsQualified)));
        Assert.Equal([[0, 0], [1, 107.0]], details[1].Data1!);
        // Data2 was never set on upload, yet it is read back as an empty list.
        Assert.Empty(details[1].Data2!);
        // A TotalCount of 2 confirms both details were stored.
        Assert.Equal(2, (await _app.Get<IStretchDetailAppService>().GetListAsync(new())).TotalCount);
    }

    [Fact]
    public async Task Records_are_filtered_newest_first_and_closed_with_their_handling()
    {
        var client = await CreateClientAsync("D1");
        var old = await _app.UploadAsync(Detail("D1", Today.AddDays(-2), 100));
        var failed = await _app.UploadAsync(Detail("D2", Today, 120));
        // Closing only the failed record gives the two records opposite IsClosed values, which the
        // filters below depend on.
        Assert.Equal("re-tension", (await Records.CloseAsync(failed.Id, true, null, "Li", Today, "slip", "re-tension", "passed")).TreatmentMethod);
        Assert.Equal([failed.Id, old.Id], await ListAsync(new()));
        // No device was created for D2, so the newest record has no client name.
        Assert.Equal([null, "Rig D1"], (await Records.GetListAsync(new())).Items.Select(r => r.ClientName));
        // The record's bridge is B-D1, taken from the Detail helper, yet a BridgeNo filter of D1
        // matches it, so that filter is not an exact match. An EndTime of Today still includes the
        // record from two days back.
        Assert.Equal([old.Id], await ListAsync(new() { IsQualified = 1, IsClosed = 0, EndTime = Today, BridgeNo = "D1", ClientId = client.Id }));
        // A StartTime of Today includes the record stamped at today's midnight.
        Assert.Equal([failed.Id], await ListAsync(new() { IsQualified = 0, IsClosed = 1, StartTime = Today, DeviceNo = "D2" }));
        _app.Revoke("Stretch.StretchRecord.ViewAlert");
        // Without ViewAlert, the unqualified record drops out of the list and only the qualified
        // one remains.
        Assert.Equal([old.Id], await ListAsync(new()));
    }

    [Fact]
    public async Task Reset_judges_details_by_elongation_alone_and_refresh_follows_the_details()
    {
        var detail = Detail("D1", Today, 100);
        // A theory load of 90, with ActualLoad left at its DTO default, fails the load check on
        // upload, while an elongation of 100 against 100 passes. Reset, which judges by elongation
        // alone, then qualifies the record.
        detail.TheoryLoad = 90;
        var record = await _app.UploadAsync(detail);
        Assert.Equal((false, true), (record.IsQualified, (await Records.ResetDataAsync(record.Id)).IsQualified));
        Assert.True(Assert.Single(await _app.Get<IStretchDetailAppService>().GetAllListAsync(record.Id)).IsQualified);

        // Writing through the repository skips the service, so the stored IsQualified flag can be
        // made to disagree with the still-qualified detail. RefreshIsQualifiedAsync then
        // recomputes the flag from the details and restores true.
        var repository = _app.Get<IStretchRecordRepository>();
        var entity = await repository.GetAsync(record.Id);
        entity.IsQualified = false;
        await repository.UpdateAsync(entity);
        await Records.RefreshIsQualifiedAsync(record.Id);
        Assert.True((await Records.GetAsync(record.Id)).IsQualified);
        _app.Revoke("Stretch.StretchRecord");
        // With the base record permission gone, reset is refused.
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => Records.ResetDataAsync(record.Id));
    }

    [Fact]
    public async Task Check_alarm_applies_the_device_anchor_stress_limit()
    {
        var client = await CreateClientAsync("D1");
        var detail = Detail("D1", Today, 100);
        // Equal loads keep load in range, and elongation is 100 of 100, so the record is qualified
        // on upload. Only after the device gets a limit of 5 does CheckAlarmAsync re-judge its
        // record, and anchor stress is the flag that fails.
        detail.TheoryLoad = detail.ActualLoad = 100;
        var record = await _app.UploadAsync(detail);
        await Clients.UpdateAsync(client.Id, new() { DeviceNo = "D1", MaxAnchorStress = 5 });
        await Records.CheckAlarmAsync(client.Id);
        var checkedRecord = await Records.GetAsync(record.Id);
        Assert.Equal((true, StretchAlarmType.AnchorStress, false), (record.IsQualified, checkedRecord.AlarmType, checkedRecord.IsQualified));
    }

    [Fact]
    public async Task Counts_and_reports_take_each_record_in_its_day_and_month()
    {
        // This is 23:00 on the last day of the previous month. On 15 March, AddDays(-14) gives 1
        // March, and going back one hour gives 23:00 on the last day of February.
        // Today.AddMonths(-1) always lands in the previous month, so this time always falls inside
        // the report window that starts there.
        var lastMonth = Today.AddDays(1 - Today.Day).AddHours(-1);
        await _app.UploadAsync(Detail("D1", Today.AddHours(1), 100));
        await _app.UploadAsync(Detail("D1", Today.AddHours(2), 120));
        await _app.UploadAsync(Detail("D1", lastMonth, 120));
        var count = await Records.GetCountAsync();
        // Of the three uploads, only the one at 100 passes and the two at 120 fail. The upload
        // from last month counts in All but not in Today or Month.
        Assert.Equal((2, 2, 3, 1), (count.Today, count.Month, count.All, count.Qualified));
        var days = await Records.GetReportListAsync();
        // The daily report has one entry per day, from the same day last month through today
        // inclusive, so its last entry is today.
        Assert.Equal((Today.AddMonths(-1), (Today - Today.AddMonths(-1)).Days + 1), (days[0].Day, days.Count));
        // Today's two records split into one qualified and one unqualified.
        Assert.Equal((2, 1, 1), (days[^1].Count, days[^1].QualifiedCount, days[^1].UnQualifiedCount));
        Assert.Equal(1, days.Single(d => d.Day == lastMonth.Date).Count);
        // A period whose start and end are both that date still takes in the 23:00 record, so the
        // end date covers the whole day.
        var period = await Records.GetCountReportAsync(lastMonth.Date, lastMonth.Date);
        Assert.Equal((1, 0, 1), (period.Count, period.QualifiedCount, period.UnQualifiedCount));
        // The alert count equals the two failing records, neither of them closed, and drops to 0
        // without ViewAlert.
        Assert.Equal(2, await Records.GetAlertCountAsync());
        _app.Revoke("Stretch.StretchRecord.ViewAlert");
        Assert.Equal(0, await Records.GetAlertCountAsync());
    }

    [Fact]
    public async Task Retransmission_publishes_the_record_in_its_tenant()
    {
        var tenantId = Guid.NewGuid();
        // The record is filed under tenantId instead of the current tenant, which is none.
        var record = await _app.Get<IStretchDataUploadAppService>().CreateDefaultAsync(tenantId, new() { DeviceNo = "D1" });
        // With no current tenant, the repository's tenant filter matches only records whose
        // TenantId equals the null current id, so this record is not found.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Records.RetransmissionAsync(record.Id));
        // Disposing the handle from Change restores the previous tenant, so the switch lasts only
        // for the using block. The scoped tenant seen here is the one the record service uses.
        using (_app.Get<ICurrentTenant>().Change(tenantId))
        {
            await Records.RetransmissionAsync(record.Id);
        }

        // OfType picks the record event out of everything the recording bus holds, which also
        // includes local events. Exactly one StretchRecordEto is expected, carrying the record's
        // tenant.
        var eto = Assert.Single(_app.Get<RecordingDistributedEventBus>().Events.OfType<StretchRecordEto>());
        Assert.Equal((record.Id, tenantId, "D1"), (eto.Id, eto.TenantId, eto.DeviceNo));
    }

    [Fact]
    public async Task Updating_a_temporary_detail_files_it_once_as_a_record()
    {
        var service = _app.Get<IStretchTemporaryDetailAppService>();
        var input = new UpdateStretchTemporaryDetailDto { DeviceNo = "D1", Hole = "1", RecordTime = Today };
        var temporary = await service.CreateAsync(input);
        var other = await service.CreateAsync(new() { DeviceNo = "D2", Hole = "2" });
        // Filtering by device and hole returns only the matching temporary detail.
        Assert.Equal([other.Id], (await service.GetListAsync(new() { DeviceNo = "D2", Hole = "2" })).Items.Select(x => x.Id));
        await service.DeleteAsync(other.Id);
        // Updating the temporary detail files it as a record with its device and time, and it then
        // drops out of the temporary list.
        await service.UpdateAsync(temporary.Id, input);
        var record = Assert.Single((await Records.GetListAsync(new())).Items);
        Assert.Equal(("D1", Today), (record.DeviceNo, record.RecordTime));
        Assert.Empty((await service.GetListAsync(new())).Items);
        // Updating the same id again still succeeds even though it is no longer listed, and it
        // files a second record.
        await service.UpdateAsync(temporary.Id, input);
        Assert.Equal(2, (await Records.GetListAsync(new())).TotalCount);
    }

    [Fact]
    public async Task Sms_alarm_goes_out_for_an_unqualified_detail_of_a_device_with_phone_numbers()
    {
        // Phone numbers are stored as one comma-separated string and come out split into the
        // message's PhoneNumbers.
        await CreateClientAsync("D1", "13800000001,13800000002");
        await CreateClientAsync("D2");
        // Only the detail at 120 is out of range, so this two-detail record yields one message.
        await _app.UploadAsync(Detail("D1", Today, 120), Detail("D1", Today, 100));
        // D2's failing detail sends nothing because D2 has no phone numbers, which leaves exactly
        // one message overall.
        await _app.UploadAsync(Detail("D2", Today, 120));
        var sms = Assert.Single(_app.Get<RecordingDistributedEventBus>().Events.OfType<SimpleSmsMessage>());
        Assert.Equal(["13800000001", "13800000002"], sms.PhoneNumbers);
        // The first ExtendData value is the bridge and the last is the failing detail's hole
        // location, both built by the Detail helper.
        Assert.Equal(("Rig D1", Today, "B-D1", "N120"), (sms.ClientName, sms.AlertTime, sms.ExtendData.Values.First(), sms.ExtendData.Values.Last()));
    }

    [Fact]
    public async Task Toolbar_counts_open_unqualified_records()
    {
        var record = await _app.UploadAsync(Detail("D1", Today, 120));
        await _app.UploadAsync(Detail("D1", Today, 130));
        var service = _app.Get<IMessageNumberAppService>();
        var info = Assert.Single(await service.GetListAsync());
        // One contributor reports both open failing records under the Stretch key.
        Assert.Equal(("Stretch", "张拉", 2), (info.Key, info.Name, info.Count));
        // Closing one of the two drops the count to 1, so closed records are not counted.
        await Records.CloseAsync(record.Id, true, null, "Li", Today, "", "", "");
        Assert.Equal(1, Assert.Single(await service.GetListAsync()).Count);
        _app.Revoke("Stretch.StretchRecord.ViewAlert");
        Assert.Equal(0, Assert.Single(await service.GetListAsync()).Count);
        _app.Revoke("Stretch.StretchRecord");
        // Without the base permission the contributor yields null, and the message number service
        // leaves null results out, so the list is empty rather than showing a zero count.
        Assert.Empty(await service.GetListAsync());
    }
}
