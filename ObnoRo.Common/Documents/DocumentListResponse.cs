/*
 * Reply to a list call, holding the matching document headers.
 */
using System.Collections.Generic;

namespace ObnoRo.Common.Documents
{
    public class DocumentListResponse : ServiceResponse
    {
        public IEnumerable<DocumentHeader> Documents { get; set; }
    }
}
