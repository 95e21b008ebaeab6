/*
 * Reply to a details call, with a found flag, the document header and its rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObnoRo.Common.Documents
{
    public class DocumentDetailsResponse : ServiceResponse
    {
        public Boolean HasDocument { get; set; }
        public DocumentHeader Header { get; set; }
        public IEnumerable<DocumentRow> Rows { get; set; }
        /// <summary>
        /// Each read builds a new instance, so changing one result does not affect another, and
        /// Rows is an empty sequence rather than null so it can be enumerated directly.
        /// </summary>
        public static DocumentDetailsResponse Empty
        {
            get
            {
                return new DocumentDetailsResponse()
                {
                    HasDocument = false,
                    Header = null,
                    Rows = Enumerable.Empty<DocumentRow>()
                };
            }
        }
    }
}
