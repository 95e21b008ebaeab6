/*
 * Searches items on a named server. Search builds a credentialed request with the account and
 * keywords, posts it to items/search through PostAsync, and swaps a null item set for an empty
 * one.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ObnoRo.Common.Items {
    public class ItemService : ServiceBase {
        public ItemService(IContextInfoProvider contextInfo) : base(contextInfo) { }
            
        public async Task<ItemSearchResponse> Search(string server, string accountId, string keywords) {
            var request = CreateRequest<ItemSearchRequest>();
            request.AccountId = accountId;
            request.Keywords = keywords;
            var response = await PostAsync<ItemSearchResponse>(server, "items/search", request);
            // Error responses made by ServiceBase get their Items from this type's constructor,
            // but explicit JSON nulls still need this step.
            response.Items = EnsureEmptyCollection(response.Items);
            return response;
        }
    }
}
