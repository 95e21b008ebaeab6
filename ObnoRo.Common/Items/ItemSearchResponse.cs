/*
 * Reply to items/search. Items starts empty, and the service also replaces a null from the JSON.
 */
using System.Linq;
using System.Collections.Generic;

namespace ObnoRo.Common.Items {
    public class ItemSearchResponse : ServiceResponse {
        public ItemSearchResponse() {
            Items = Enumerable.Empty<Item>();
        }

        public IEnumerable<Item> Items { get; set; }
    }
}
