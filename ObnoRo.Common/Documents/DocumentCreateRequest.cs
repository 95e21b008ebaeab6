/*
 * Request that DocumentService.Create posts to documents/create, carrying the account, a document
 * type code, the delivery date and the item lines.
 */
using System;
using System.Collections.Generic;

namespace ObnoRo.Common.Documents
{
    public class DocumentCreateRequest : ServiceRequest
    {
        public String AccountId { get; set; }
        public String DocumentType { get; set; }
        public DateTime DeliveryDate { get; set; }
        public IEnumerable<DocumentItem> DocumentItems { get; set; }
    }
}
