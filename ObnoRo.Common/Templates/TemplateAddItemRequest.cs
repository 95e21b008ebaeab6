/*
 * Body of templates/additem, naming the account and item.
 */
namespace ObnoRo.Common.Templates {
    public class TemplateAddItemRequest : ServiceRequest {
        public string AccountId { get; set; }
        public string ItemId { get; set; }
    }
}
