/*
 * Binds a list of document headers to list rows, one row per header. Each row shows the document
 * number, a date from ToSmartDateString, a total clipped to fit, a party name and a type badge.
 * Whether the party shown is the customer or the supplier depends on the login screen's static
 * role checks, the isSales flag and the title passed in by the owning screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Support.V7.App;
using Android.Support.V4.Widget;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using ObnoRo.Android.Screens.LoginScreen;
using ObnoRo.Common;
using ObnoRo.Common.Extensions;
using ObnoRo.Android.Screens.Helper;
using System;
using ObnoRo.Common.Documents;

namespace ObnoRo.Android.Screens.DocumentScreen
{
	public class DocumentListViewItemAdapter : BaseAdapter<DocumentHeader>
	{

		public List<DocumentHeader> mItems;
		private Context mContext;
		/// <summary>
		/// The title is searched for "Document" to choose the supplier name for users who are
		/// neither admin nor parent.
		/// </summary>
		private String title;
		/// <summary>
		/// The constructor always overwrites this initial value.
		/// </summary>
		bool isSales = true;

		public DocumentListViewItemAdapter(Context context, List<DocumentHeader> items, bool isSales, String parentActivityTitle)
		{
			mItems = items;
			mContext = context;
			this.isSales = isSales;
			this.title = parentActivityTitle;
		}

		public override int Count
		{
			get { return mItems.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override DocumentHeader this[int position]
		{
			get { return mItems[position]; }
		}


		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null) // no view to re-use, create new
				view = LayoutInflater.From(mContext).Inflate(Resource.Layout.DocumentListViewItem, null);


            var totalPriceTextView = view.FindViewById<TextView>(Resource.Id.DocumentTotal);
            var documentNumberView = view.FindViewById<TextView>(Resource.Id.DocumentNo);
            var DeliveryDateView = view.FindViewById<TextView>(Resource.Id.DocumentDeliveryDate);
            var CustomerNameView = view.FindViewById<TextView>(Resource.Id.DocumentClientName);
			var typeView = view.FindViewById<TextView>(Resource.Id.DocumentType);

            ObnoRo.Common.Documents.DocumentHeader document = mItems[position];

            documentNumberView.Text = document.DocumentNumber;
            DeliveryDateView.Text = document.DeliveryDate.Value.ToSmartDateString();

            // Results of 11 or more characters keep their first 7 and get "..." added.
            // "$1000000.00" is the shortest such result, so any total from 1000000 upward is cut;
            // 12345678.9 becomes "$123456...".
            string totalresult = "$" + string.Format("{0:0.00}", Math.Round(document.Total, 2));
            if (totalresult.Length >= 11)
            {
                totalresult = totalresult.Substring(0, 7) + "...";
            }
            totalPriceTextView.Text = totalresult;


            String companyName = "";

            // The order of checks matters. isAdmin is tested before isAdminOrParent, so an admin
            // always sees the customer name.
            if (LoginDialogViewController.isAdmin())
            {
                companyName = document.CustomerName;
            }
            else if (!LoginDialogViewController.isAdminOrParent())
            {
                // string.Contains here is an ordinal, case-sensitive match, so "document" in lower
                // case does not count.
                if (title.Contains("Document"))
                    companyName = document.SupplierName;
                else
                    companyName = document.CustomerName;
            }
            else if (isSales)
            {
                companyName = document.CustomerName;
            }
            else
            {
                companyName = document.SupplierName;
            }

            // Names longer than 26 characters are cut to 23 characters plus "...", so the shown
            // text is exactly 26 characters.
            if (companyName.Length > 26)
            {
                companyName = companyName.Substring(0, 23) + "...";
            }
            CustomerNameView.Text = companyName;
			typeView.Text = document.Type;

			// The codes OR, IN and CR each get their own badge, and any other code falls back to
			// the quote badge. The comparison is case-sensitive.
			if (document.Type.Equals ("OR")) {
				typeView.SetBackgroundResource (Resource.Drawable.OrBlock);
			} else if (document.Type.Equals ("IN")) {
				typeView.SetBackgroundResource (Resource.Drawable.InBlock);
			} else if (document.Type.Equals ("CR")) {
				typeView.SetBackgroundResource (Resource.Drawable.CrBlock);
			} else
				typeView.SetBackgroundResource (Resource.Drawable.QuoteBlock);

			return view;
		}

	}
}
