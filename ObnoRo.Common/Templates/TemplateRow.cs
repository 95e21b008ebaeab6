/*
 * One line of an account's template, keyed by TemplateRowId and priced as a decimal.
 */
namespace ObnoRo.Common.Templates {
    public class TemplateRow {
        public string TemplateRowId { get; set; }
        public string ItemId { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public string Uom { get; set; }
        public string Quality { get; set; }
        public decimal Price { get; set; }
    }
}
