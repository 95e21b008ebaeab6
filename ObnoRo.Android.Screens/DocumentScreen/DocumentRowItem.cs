using System;
using Android.OS;
using ObnoRo.Common.Documents;

namespace ObnoRo.Android.Screens.DocumentScreen
{
    /// <summary>
    /// A document line handed between the order screens as a parcelable Intent extra.
    /// </summary>
    public class DocumentRowItem : Java.Lang.Object, IParcelable
    {
        public string ItemId { get; set; }
        public string ItemName { get; set; }
        public float Quantity { get; set; }
        public string Comment { get; set; }
        public decimal Price { get; set; }

        public DocumentRowItem(DocumentRow row)
        {
            ItemId = row.ItemId;
            ItemName = row.ItemName;
            Quantity = row.Quantity;
            Comment = row.Comment;
            Price = row.Price;
        }
    }
}
