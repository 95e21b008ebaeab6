/*
 * Reply to templates/get. The service swaps a null Rows for an empty sequence.
 */
using System.Collections.Generic;

namespace ObnoRo.Common.Templates {
    public class TemplateGetResponse : ServiceResponse {
        public IEnumerable<TemplateRow> Rows { get; set; }
    }
}
