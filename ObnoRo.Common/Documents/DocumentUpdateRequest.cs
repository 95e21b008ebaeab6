/*
 * Request for documents/update, where DocumentService.Update sets DeliveryDateHasChanged to mark
 * whether DeliveryDate holds a caller-supplied date.
 */
using System;
using System.Collections.Generic;

namespace ObnoRo.Common.Documents
{
    public class DocumentUpdateRequest : ServiceRequest
    {
        public String DocumentId { get; set; }
        public DateTime DeliveryDate { get; set; }
        public Boolean DeliveryDateHasChanged { get; set; }
        public IEnumerable<DocumentItem> DocumentItems { get; set; }
    }
}
