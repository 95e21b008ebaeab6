/*
 * Client-side wrapper for the document endpoints. Each method builds a request through the
 * inherited CreateRequest, fills it from its arguments and posts it with PostAsync to a path on
 * the given server. List and Details replace a null collection in the reply with an empty
 * sequence, so callers can enumerate without null checks. The other calls return the reply
 * unchanged. The injected IContextInfoProvider is passed on to ServiceBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObnoRo.Common.Documents
{
    public class DocumentService : ServiceBase
    {
        public DocumentService(IContextInfoProvider contextInfo)
            : base(contextInfo)
        {

        }

        public async Task<DocumentListResponse> List(string server, string accountId, bool includeInvoices, bool includeOrders, bool includeCreditNotes, bool includeQuotes, DateTime? fromDate, DateTime? toDate, string filterAccountId, Int32 scope)
        {
            var request = CreateRequest<DocumentListRequest>();
            request.AccountId = accountId;
            // Maps each include flag to its type code and keeps only the enabled ones, in table
            // order. For example, with only includeOrders and includeCreditNotes true the result
            // is OR, CR, and with all flags false it is empty. The query is lazy, so it is
            // evaluated when the request is enumerated or serialized.
            request.DocumentTypes = new[]
            {
                new { include = includeInvoices, type="IN" },
                new { include = includeOrders, type="OR" },
                new { include = includeQuotes, type="QT" },
                new { include = includeCreditNotes, type="CR" },
            }.Where(t => t.include).Select(t => t.type);
            request.FromDate = fromDate;
            request.ToDate = toDate;
            request.FilteredAccountId = filterAccountId;
            request.Scope = scope;
            var response = await PostAsync<DocumentListResponse>(server, "documents/list", request);
            if (response.Documents == null)
            {
                response.Documents = Enumerable.Empty<DocumentHeader>();
            }
            return response;
        }

        public async Task<DocumentDetailsResponse> Details(String server, String documentId)
        {
            var request = CreateRequest<DocumentDetailsRequest>();
            request.DocumentId = documentId;
            var response = await PostAsync<DocumentDetailsResponse>(server, "documents/details", request);
            if (response.Rows == null)
            {
                response.Rows = Enumerable.Empty<DocumentRow>();
            }
            return response;
        }

        public async Task<CheckDeliveryDateResponse> CheckDeliveryDate(string server, string accountId, DateTime deliveryDate)
        {
            var request = CreateRequest<CheckDeliveryDateRequest>();
            request.AccountId = accountId;
            request.DeliveryDate = deliveryDate;
            return await PostAsync<CheckDeliveryDateResponse>(server, "documents/checkdeliverydate", request);
        }

        /// <summary>
        /// The items collection is assigned to the request unchanged.
        /// </summary>
        public async Task<ServiceResponse> Create(string server, string accountId, string documentType, DateTime deliveryDate, IEnumerable<DocumentItem> items)
        {
            var request = CreateRequest<DocumentCreateRequest>();
            request.AccountId = accountId;
            request.DocumentType = documentType;
            request.DeliveryDate = deliveryDate;
            request.DocumentItems = items;
            return await PostAsync<ServiceResponse>(server, "documents/create", request);
        }

        public async Task<ServiceResponse> Update(string server, string documentId, DateTime? deliveryDate, IEnumerable<DocumentItem> items)
        {
            var request = CreateRequest<DocumentUpdateRequest>();
            request.DocumentId = documentId;
            // A null deliveryDate sends DateTime's default value with DeliveryDateHasChanged
            // false. A supplied date sends that date with the flag true, so the flag is what tells
            // the two cases apart.
            request.DeliveryDate = deliveryDate.GetValueOrDefault();
            request.DeliveryDateHasChanged = deliveryDate.HasValue;
            request.DocumentItems = items;
            return await PostAsync<ServiceResponse>(server, "documents/update", request);
        }

        public async Task<ServiceResponse> Delete(string server, string documentId)
        {
            // Delete reuses DocumentDetailsRequest, which carries only the document id.
            var request = CreateRequest<DocumentDetailsRequest>();
            request.DocumentId = documentId;
            return await PostAsync<ServiceResponse>(server, "documents/delete", request);
        }
    }
}
