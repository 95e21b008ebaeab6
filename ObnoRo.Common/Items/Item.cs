/*
 * One result of the item search: identifiers, display fields, a decimal Price and an InTemplate
 * flag.
 */
namespace ObnoRo.Common.Items {
    public class Item {
        public string ItemId { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public string UOM { get; set; }
        public string Quality { get; set; }
        public decimal Price { get; set; }
        public bool InTemplate { get; set; }
    }
}
