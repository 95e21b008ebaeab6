/*
 * Request holding one document id, which DocumentService sends for both the details and the delete
 * calls.
 */
using System;

namespace ObnoRo.Common.Documents
{
    public class DocumentDetailsRequest : ServiceRequest
    {
        public String DocumentId { get; set; }
    }
}
