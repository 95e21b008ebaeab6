/*
 * Body of templates/get, naming the account.
 */
namespace ObnoRo.Common.Templates {
    public class TemplateGetRequest : ServiceRequest {
        public string AccountId { get; set; }
    }
}
