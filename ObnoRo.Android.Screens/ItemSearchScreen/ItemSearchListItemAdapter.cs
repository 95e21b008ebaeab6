/*
 * Binds a list of Item objects to the rows of a ListView on the item search screen. A row view
 * that Android hands back for reuse is refilled; otherwise the ItemSearchItemView layout is
 * inflated. Each row shows the unit of measure with the name, the price and the quality. The
 * constructor stores the caller's list itself, so later changes to that same list show up once the
 * adapter is notified.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ObnoRo.Common.Items;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Text;
using Android.Text.Style;
using ObnoRo.Android.Screens.Helper;

namespace ObnoRo.Android.Screens.ItemSearchScreen
{
    public class ItemSearchListItemAdapter : BaseAdapter<Item>
    {
        public List<Item> mItems;
        private Context mContext;

        public ItemSearchListItemAdapter(Context context, List<Item> items)
        {
            mItems = items;
            mContext = context;
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        public override long GetItemId(int position)
        {
            // The row position is used as the id, so ids stay tied to rows only while the list
            // order is unchanged.
            return position;
        }

        public override Item this[int position]
        {
            get { return mItems[position]; }
        }



        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            View row = convertView;
            // convertView is null when no recycled row is available, and a new row is inflated
            // only then.
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.ItemSearchItemView, null, false);
            }





            TextView itemName = row.FindViewById<TextView>(Resource.Id.itemName);
            TextView itemPrice = row.FindViewById<TextView>(Resource.Id.itemPrice);
            TextView itemQuality = row.FindViewById<TextView>(Resource.Id.itemQuality);


            Item item = mItems[position];

            string itemNameString = "(" + item.UOM + ") " + item.ItemName;
            // Example: "(EA) " plus a 30-character name is 35 characters, which is over 33, so it
            // becomes the first 30 characters plus "...", 33 in all. Text of 33 characters or
            // fewer is shown unchanged.
            if (itemNameString.Length > 33)
            {
                itemNameString = itemNameString.Substring(0, 30) + "...";
            }
            itemName.Text = itemNameString;

            // The price is rounded to two places and then formatted with exactly two decimals, so
            // 4.5 shows as "$4.50".
            itemPrice.Text = "$" + string.Format("{0:0.00}", Math.Round(item.Price, 2));
            itemQuality.Text = item.Quality;




            return row;
        }
    }
}
