/*
 * One line of a document in a details reply, with item identity, quantity, comment, price and Uom.
 */
using System;

namespace ObnoRo.Common.Documents
{
    public class DocumentRow
    {
        public String DocumentRowId { get; set; }
        public String ItemId { get; set; }
        public String ItemNumber { get; set; }
        public String ItemName { get; set; }
        public Single Quantity { get; set; }
        public String Comment { get; set; }
        public Decimal Price { get; set; }
        public String Uom { get; set; }
    }
}
