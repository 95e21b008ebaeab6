/*
 * Summary of one document in list and details replies, with ids and number, total, customer and
 * supplier, the order date, optional despatch, delivery and invoice dates, a delivery date string
 * and a type.
 */
using System;

namespace ObnoRo.Common.Documents
{
    public class DocumentHeader
    {
        public String DocumentId { get; set; }
        public String DocumentNumber { get; set; }
        public Decimal Total { get; set; }
        public String CustomerId { get; set; }
        public String CustomerName { get; set; }
        public String SupplierId { get; set; }
        public String SupplierName { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime? DespatchDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public String DeliveryDateString { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public String Type { get; set; }
    }
}
