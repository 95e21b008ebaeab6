/*
 * Body of the items/search call, with account and keyword filter.
 */
namespace ObnoRo.Common.Items {
    public class ItemSearchRequest : ServiceRequest {
        public string AccountId { get; set; }
        public string Keywords { get; set; }
    }
}
