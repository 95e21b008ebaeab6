/*
 * Body of templates/removeitem, naming one template row.
 */
namespace ObnoRo.Common.Templates {
    public class TemplateRemoveItemRequest : ServiceRequest {
        public string TemplateRowId { get; set; }
    }
}
