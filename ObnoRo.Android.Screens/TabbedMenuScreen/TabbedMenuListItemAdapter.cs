/*
 * Adapter for the navigation drawer: each row shows a menu label and an icon chosen by matching
 * the label text.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

namespace ObnoRo.Android.Screens.TabbedMenuScreen
{
	public class TabbedMenuListItemAdapter : BaseAdapter<string>
    {

        /// <summary>
        /// Labels supplied by TabbedMenuViewController, in drawer order.
        /// </summary>
        public List<string> mItems;
        private Context mContext;
 
        public TabbedMenuListItemAdapter(Context context, List<string> items)
        {
            this.mItems = items;
            this.mContext = context;
        }
 
        public override int Count 
        {
            get { return mItems.Count; }
        }
 
        public override long GetItemId(int position)
        {
            return position;
        }
 
        public override string this [int position] 
        {
            get { return mItems [position]; }
        }
 
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView; 
			// A recycled row is reused; otherwise the drawer row layout is inflated.
			if (row == null) { 
				row = LayoutInflater.From (mContext).Inflate (Resource.Layout.lydrawerlistrow, null, false); 
			}
 
            TextView txtName = row.FindViewById<TextView>(Resource.Id.listrow_textview);
 
            String label = mItems[position];
 
            txtName.Text = label;

            ImageView imgView = row.FindViewById<ImageView>(Resource.Id.listrow_textview_image);

            // Icons are chosen by exact label text, so these cases must match the strings the menu
            // screen adds; an unmatched label leaves the image the row already had, which for a
            // recycled row is the previous label's icon.
            switch (label) {
                 case "Documents":
                     imgView.SetImageResource(Resource.Drawable.imgdocument);
                     break;
                 case "Orders":
                     imgView.SetImageResource(Resource.Drawable.imgshoppingcart);
                     break;
                 case "Template":
                     imgView.SetImageResource(Resource.Drawable.imgtemplate);
                     break;
                 case "Help":
                     imgView.SetImageResource(Resource.Drawable.imghelp);
                     break;
                 case "Terms and Conditions":
                     imgView.SetImageResource(Resource.Drawable.imgterms);
                     break;
            }

            return row;
        }
	}
}
