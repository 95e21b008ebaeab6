/*
 * Body of the accounts/list call, with filters beside the shared fields.
 */
namespace ObnoRo.Common.Accounts {
    public class AccountListRequest : ServiceRequest {
        public string AccountId { get; set; }
        public string Keywords { get; set; }
        public int Scope { get; set; }
    }
}
