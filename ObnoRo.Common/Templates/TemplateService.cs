/*
 * Reads and edits an account's template on a named server. Get fetches its rows, AddItem posts an
 * account and item, and RemoveItem posts a row identifier. Each builds its request with the shared
 * credentials through CreateRequest and returns what PostAsync gives back, so callers check
 * Success and Error rather than catching exceptions.
 */
using System;
using System.Threading.Tasks;

namespace ObnoRo.Common.Templates {
    public class TemplateService : ServiceBase {
        public TemplateService(IContextInfoProvider contextInfo) : base(contextInfo) { }

        /// <summary>
        /// Retrieves a complete template with all rows for an account
        /// </summary>
        public async Task<TemplateGetResponse> Get(string server, string accountId) {
            var request = CreateRequest<TemplateGetRequest>();
            request.AccountId = accountId;
            var response = await PostAsync<TemplateGetResponse>(server, "templates/get", request);
            // Rows is null when the server leaves it out or the call fails, so it becomes an empty
            // sequence.
            response.Rows = EnsureEmptyCollection(response.Rows);
            return response;
        }

        /// <summary>
        /// Removal goes by TemplateRowId from a TemplateRow, not by item id. The plain
        /// ServiceResponse carries only Success and Error.
        /// </summary>
        public async Task<ServiceResponse> RemoveItem(string server, string templateRowId) {
            var request = CreateRequest<TemplateRemoveItemRequest>();
            request.TemplateRowId = templateRowId;
            return await PostAsync<ServiceResponse>(server, "templates/removeitem", request);
        }

        /// <summary>
        /// Adds a new item to a template
        /// </summary>
        /// <param name="server">Server.</param>
        /// <param name="accountId">Account identifier.</param>
        /// <param name="itemId">Item identifier.</param>
        public async Task<ServiceResponse> AddItem(string server, string accountId, string itemId) {
            var request = CreateRequest<TemplateAddItemRequest>();
            request.AccountId = accountId;
            request.ItemId = itemId;
            // The reply holds no rows, so seeing the changed template needs another Get.
            return await PostAsync<ServiceResponse>(server, "templates/additem", request);
        }
    }
}
