/*
 * Line sent in create and update requests, with row id, item id, quantity and comment but no price
 * or name.
 */
using System;

namespace ObnoRo.Common.Documents
{
    public class DocumentItem
    {
        public String DocumentRowId { get; set; }
        public String ItemId { get; set; }
        public Single Quantity { get; set; }
        public String Comment { get; set; }
    }
}
