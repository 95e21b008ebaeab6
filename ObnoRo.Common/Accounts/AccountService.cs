/*
 * Lists accounts from a named server. List gets a request carrying the shared credentials from
 * CreateRequest, adds the filters, posts it to accounts/list through PostAsync, and returns the
 * reply with Accounts never null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ObnoRo.Common.Accounts {
    public class AccountService : ServiceBase {
        public AccountService(IContextInfoProvider contextInfo) : base(contextInfo) { }

        public async Task<AccountListResponse> List(string server, string accountId, string keywords, int scope) {
            var request = CreateRequest<AccountListRequest>();
            request.AccountId = accountId;
            request.Keywords = keywords;
            request.Scope = scope;
            var response = await PostAsync<AccountListResponse>(server, "accounts/list", request);
            // A failed call returns an error response whose Accounts is null, so this step covers
            // failures as well as an omitted list.
            response.Accounts = EnsureEmptyCollection(response.Accounts);
            return response;
        }            
    }
}
