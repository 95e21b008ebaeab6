using System;

namespace ObnoRo.Android.Screens.DocumentScreen
{
    /// <summary>
    /// What the documents list asks for: the document types and an optional date range (null
    /// means no limit on that side).
    /// </summary>
    public class DocumentFilter
    {
        public bool Invoices { get; set; }
        public bool Orders { get; set; }
        public bool Quotes { get; set; }
        public bool CreditNotes { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
}
