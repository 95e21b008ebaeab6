/*
 * Editable document row that adds a change flag, a quality string and a client-side id.
 */
using System;

namespace ObnoRo.Common.Documents
{
    public class DocumentEditingLine : DocumentRow
    {
        public Boolean HasChanged { get; set; }
        public String Quality { get; set; }
        public String LocalId { get; set; }

        /// <summary>
        /// Each new line gets a fresh GUID string as LocalId, so lines whose DocumentRowId is null
        /// still have distinct ids.
        /// </summary>
        public DocumentEditingLine()
        {
            this.LocalId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Copies every DocumentRow field, and chaining to this() assigns a new LocalId, while
        /// HasChanged and Quality keep their defaults.
        /// </summary>
        public DocumentEditingLine(DocumentRow row)
            :this()
        {
            this.Comment = row.Comment;
            this.DocumentRowId = row.DocumentRowId;
            this.ItemId = row.ItemId;
            this.ItemName = row.ItemName;
            this.ItemNumber = row.ItemNumber;
            this.Price = row.Price;
            this.Quantity = row.Quantity;
            this.Uom = row.Uom;
        }

    }
}
