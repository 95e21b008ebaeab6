/*
 * Filter sent by DocumentService.List, holding the account, an optional filtered account, a scope
 * number, the document type codes and an optional date range.
 */
using System;
using System.Collections.Generic;

namespace ObnoRo.Common.Documents
{
    public class DocumentListRequest : ServiceRequest
    {
        public String AccountId { get; set; }
        public String FilteredAccountId { get; set; }
        public Int32 Scope { get; set; }
        public IEnumerable<String> DocumentTypes { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
}
