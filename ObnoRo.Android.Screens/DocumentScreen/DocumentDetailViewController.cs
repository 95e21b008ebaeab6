/*
 * Shows one document's header and its line rows on a portrait screen. OnCreate sets up the
 * toolbar, reads the document id from the launching intent and hooks the list. Each OnResume then
 * awaits a fetch through DocumentService, using the login screen's shared application context,
 * fills the header text views, copies the rows into documentDetail and binds a new
 * DocumentDetailItemListItemAdapter. Failures go to showError, which opens an error dialog
 * fragment carrying the message. The adapter draws each row with its unit, quantity, unit price
 * and rounded line total.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using System.Linq;
using System.Diagnostics;
using Android.Support.V7.App;
using Android.App;
using Android.Support.V4.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using ObnoRo.Common.Documents;
using ObnoRo.Common;
using ObnoRo.Common.Extensions;
using ObnoRo.Android.Screens.LoginScreen;
using System.Net;
using Android.Support.V7.Widget;
using Android.Util;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Android.Screens.OrderScreen;

namespace ObnoRo.Android.Screens.DocumentScreen
{
    /// <summary>
    /// Up navigation returns to the order list, and the screen is held in portrait.
    /// </summary>
    [Activity(Label = "DocumentItemDetail", ParentActivity = typeof(OrderListViewController), Theme = "@style/MyTheme",ScreenOrientation  = ScreenOrientation.Portrait )]
    public class DocumentDetailItemListViewController : ActionBarActivity
    {
        global::Android.Support.V7.Widget.Toolbar mToolbar;

        /// <summary>
        /// Holds the rows of the latest successful load and stays null until then; the adapter is
        /// given this same list instance.
        /// </summary>
        List<DocumentRow> documentDetail;
        /// <summary>
        /// This is the key passed to DocumentService.Details.
        /// </summary>
        string documentId;

        DocumentDetailItemListItemAdapter adapter;
        ListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.document_detail_item_list);
            mToolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            mToolbar.Title = "Document Details";
            SetSupportActionBar(mToolbar);

            // This must run before OnResume, because the load reads documentId.
            getIntentValues();

            listView = FindViewById<ListView>(Resource.Id.DocumentDetailList);
            listView.ItemClick += ListView_ItemClick;

        }

        public void getIntentValues()
        {
            // GetStringExtra returns null when the launching intent has no "documentHeader" extra.
            documentId = Intent.GetStringExtra("documentHeader");
        }

        void ListView_ItemClick(object sender, ListView.ItemClickEventArgs e)
        {
            // The position indexes documentDetail directly, because the adapter's item ids equal
            // positions.
            var selected = documentDetail[e.Position];

        }


        /// <summary>
        /// Since the override is async void, Android continues its lifecycle once the await starts.
        /// The load result is ignored, so UpdateView runs whether or not the load succeeded.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
           await getDocumentDetails();
            UpdateView();
        }

        /// <summary>
        /// This only refreshes an adapter that already exists; before the first successful load
        /// there is none, so nothing happens.
        /// </summary>
        private void UpdateView()
        {
            if (adapter != null)
                adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns true only when the server call succeeds. Every handled path dismisses the
        /// progress dialog before returning, the catch included.
        /// </summary>
        private async Task<bool> getDocumentDetails()
        {
            ProgressDialog progress = null;
            try
            {

                // The indeterminate dialog is shown before the connectivity check, so every branch
                // below has a dialog to dismiss.
                progress = ProgressDialog.Show(this, "Please wait...", "Loading Document detail...", true);

                if (Helper.Common.CheckInternetConnection())
                {

                    var customerNameView = FindViewById<TextView>(Resource.Id.OrderListCurrentMonthTextView);
                    var deliveryDateView = FindViewById<TextView>(Resource.Id.CustomerName);
                    var rowCountView = FindViewById<TextView>(Resource.Id.DeliveryDate);
                    var TotalView = FindViewById<TextView>(Resource.Id.Total);

                    // appCont is static state held by the login screen, and its Server value
                    // chooses where the request goes.
                    var service = new DocumentService(LoginDialogViewController.appCont);
                    var response = await service.Details(LoginDialogViewController.appCont.Server, documentId);



                    if (response.Success)
                    {

                        this.mToolbar.Title = "Document Details (" + response.Header.DocumentNumber + ")";

                        customerNameView.Text = response.Header.CustomerName;

                        // The date is formatted day first, so day 5 of month 3 shows as 05/03
                        // followed by the four-digit year.
                        deliveryDateView.Text = response.Header.DeliveryDate.Value.ToString("dd/MM/yyyy");

                        // Total uses its default ToString with no fixed decimals, unlike the
                        // adapter's two-place format.
                        TotalView.Text ="$"+ response.Header.Total.ToString();
                        // The rows are copied into a new list, so a null or empty Rows gives an
                        // empty list rather than null.
                        documentDetail = new List<DocumentRow>();

                        if (response.Rows != null && response.Rows.Count() > 0)
                        {
                            foreach (var item in response.Rows)
                            {
                                documentDetail.Add(item);
                            }
                        }

                        // The row-count label shows how many rows were copied, which is 0 when
                        // Rows was null or empty.
                        rowCountView.Text = documentDetail.Count.ToString();

                        // The adapter is created on every load, so with zero rows the list shows
                        // none of an earlier load's rows.
                        if (documentDetail != null)
                        {

                            adapter = new DocumentDetailItemListItemAdapter(this, documentDetail);
                            listView.Adapter = adapter;
                            // The list view is registered for a context menu again on every
                            // successful load.
                            RegisterForContextMenu(listView);
                        }
                        progress.Dismiss();
                    }
                    else
                    {
                        // The error's ToString becomes the text of the dialog.
                        showError(response.Error.ToString());
                        progress.Dismiss();
                        return false;
                    }

                }
                else
                {
                    showError("Internet Network is not available. Please try again.");
                    progress.Dismiss();
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception, whether from the fetch or from the view updates, is reported with
                // the same network message.
                showError("Internet Network is not available. Please try again.");
                if (progress != null)
                    progress.Dismiss();
                return false;
            }
            return true;
        }

        /// <summary>
        /// This uses the framework FragmentManager. The dialog reads its text from the "ErrorMsg"
        /// argument key, and the same string tags the fragment.
        /// </summary>
        public void showError(string err)
        {
            var transaction = FragmentManager.BeginTransaction();
            var dialog = new ErrorMessageCustomDialogView();

            // Supply error input as an argument.
            var args = new Bundle();
            args.PutString("ErrorMsg", err);
            dialog.Arguments = args;

            dialog.Show(transaction, "ErrorMsg");
        }
    }

    /// <summary>
    /// The adapter wraps the caller's list without copying it, so changes to that list show after
    /// NotifyDataSetChanged.
    /// </summary>
    public class DocumentDetailItemListItemAdapter : BaseAdapter<DocumentRow>
    {
        // your data set
        public List<DocumentRow> mItems;
        private Context mContext;

        public DocumentDetailItemListItemAdapter(Context context, List<DocumentRow> items)
        {
            mItems = items;
            mContext = context;
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        /// <summary>
        /// Ids are plain positions, so they change whenever the data shifts.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override DocumentRow this[int position]
        {
            get { return mItems[position]; }
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = LayoutInflater.From(mContext).Inflate(Resource.Layout.DocumentListViewItemDetail, null);

            var itemNameView = view.FindViewById<TextView>(Resource.Id.DocumentItemName);
            var quantityView = view.FindViewById<TextView>(Resource.Id.Quantity);
            var priceView = view.FindViewById<TextView>(Resource.Id.Price);
            var totalPriceView = view.FindViewById<TextView>(Resource.Id.TotalPrice);


            var row = mItems[position];


            // The unit comes first in brackets: Uom "kg" and name "Apple" give " (kg) Apple".
            itemNameView.Text = " (" + row.Uom.ToString() + ") " + row.ItemName.ToString();


            quantityView.Text = row.Quantity.ToString();
            // The unit price is rounded to two places and padded, so 3.456 per kg shows as "$3.46/
            // kg".
            priceView.Text = "$" + string.Format("{0:0.00}", Math.Round(row.Price, 2)) + "/ " + row.Uom;
            Decimal price = row.Price;
            // The line total multiplies the unrounded price by the quantity and rounds only the
            // product. Price 3.456 with quantity 3 gives 10.368, shown as $10.37.
            Decimal quantity = Convert.ToDecimal(row.Quantity);
            totalPriceView.Text = "$" + string.Format("{0:0.00}", Math.Round(price * quantity, 2));

            return view;
        }

    }
}
