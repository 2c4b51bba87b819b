/*
 * Builds a menu badge count for stretch records. Callers without the "Stretch.StretchRecord"
 * permission get null. For others it builds a query over records that are neither qualified nor
 * closed and counts them through the repository's async executer. The count is returned with a
 * localized menu name under the fixed key "Stretch".
 */
using Zalvotia.Ics.MessageNumber.Toolbars;
using Zalvotia.Ics.Stretch.Clients;
using Zalvotia.Ics.Stretch.Localization;
using Zalvotia.Ics.Stretch.Records;
using Volo.Abp.Domain.Repositories;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.Stretch.MessageNumber
{
    public class MessageNumberAppServiceContributor : IMessageNumberAppServiceContributor, ITransientDependency
    {
        #region 声明变量

        private readonly IAuthorizationService AuthorizationService;

        private readonly IStringLocalizer L;

        private readonly IStretchRecordRepository _repository;

        private readonly IStretchClientRepository _clientRepository;

        #endregion

        #region 构造函数
        public MessageNumberAppServiceContributor(
            IAuthorizationService authorizationService,
            IStringLocalizer<StretchResource> l, 
            IStretchRecordRepository repository,
            IStretchClientRepository clientRepository)
        {
            AuthorizationService = authorizationService;
            L = l;
            _repository = repository;
            _clientRepository = clientRepository;
        }

        #endregion

        public async Task<MessageNumberInfo> GetInfoAsync()
        {
            // Without the base permission the method returns null instead of an info object, so no
            // count query runs at all.
            if (!await AuthorizationService.IsGrantedAsync("Stretch.StretchRecord"))
            {
                return null;
            }

            // The query is only composed up to this point; nothing reaches the database until
            // CountAsync executes it when the result object is built.
            var query = await _repository.GetQueryableAsync();

            query = query.Where(_ => _.IsQualified == false)
                .Where(_ => _.IsClosed == false);

            if (!await AuthorizationService.IsGrantedAsync("Stretch.StretchRecord.ViewAlert"))
            {
                query = query.Where(_ => _.IsQualified == true);
            }

            // Key is the constant "Stretch", and Name is resolved through the StretchResource
            // localizer using the "Menu:Stretch" entry.
            return new MessageNumberInfo
            {
                Key = "Stretch",
                Name = L["Menu:Stretch"],
                Count = await _repository.AsyncExecuter.CountAsync(query),
            };
        }

    }
}
