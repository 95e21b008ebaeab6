/*
 * Lets the user edit an existing order. OnCreate loads the document's header and rows from the
 * document service, fills the account and delivery date fields, and builds a list adapter over
 * three collections: documentDetailList (rows), quantityTexts (the quantity text for each row) and
 * orderItems (what is sent on save). Tapping a row opens a row editor, and the floating button
 * opens an item search. Both screens return through OnActivityResult, which updates these
 * collections, appends "*" to the toolbar title and enables the save menu item. Picking a date
 * asks the server to check it, and saving posts orderItems with the delivery date after a
 * confirmation that shows the total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ObnoRo.Android.Screens.DocumentScreen;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Common;
using ObnoRo.Common.Documents;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Clans.Fab;
using AlertDialog = Android.App.AlertDialog;



namespace ObnoRo.Android.Screens.OrderScreen
{
    /// <summary>
    /// Portrait-only activity. ParentActivity makes the order list the target for up navigation.
    /// </summary>
    [Activity(Label = "DocumentDetailEdit", Theme = "@style/MyTheme", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, ParentActivity = typeof(OrderListViewController))]
    public class OrderEditViewController : ActionBarActivity, DatePickerDialog.IOnDateSetListener
    {
        public static Helper.AppContext appCont;

        /// <summary>
        /// Assigned in OnCreateOptionsMenu. OnActivityResult and OnDateSet call SetEnabled on it,
        /// so they rely on the options menu having been created first.
        /// </summary>
        IMenuItem menuSaveButton;

        /// <summary>
        /// Positions in this list match ListView positions and quantityTexts indices. Items added
        /// from search are inserted at index 0.
        /// </summary>
        List<DocumentRow> documentDetailList;
        string documentId;
        string documentNumber;
        OrderEditListViewItemAdapter adapter;
        ListView listView;
        /// <summary>
        /// Stays null when the loaded document has no rows, until the first item is added from
        /// search.
        /// </summary>
        string[] quantityTexts;
        /// <summary>
        /// Collects the ids of items added through item search in this screen. It is only appended
        /// to here.
        /// </summary>
        List<string> itemIDAddedtoTemplate;
        /// <summary>
        /// Holds one entry for each loaded row, plus one for each search-added row once it comes
        /// back from the row editor. postOrder sends this list, and calculateTotalPrice sums it.
        /// </summary>
        public List<DocumentItem> orderItems;
        string accountId;
        FloatingActionButton fab;
        global::Android.Support.V7.Widget.Toolbar mToolbar;

        /// <summary>
        /// Taken from the intent rather than from the loaded header. Item search and the delivery
        /// date check use this id.
        /// </summary>
        string selectedAccountID;
        string selectedAccountName;
        EditText txtAccountName, txtDeliveryDate;
        /// <summary>
        /// Holds the loaded delivery date as dd/MM/yyyy text. OnDateSet compares the new text
        /// against it to decide whether the date changed.
        /// </summary>
        string originalDeliveryDate = "";
        //Calendar picker
        int deliveryDay;
        int deliveryMonth;
        int deliveryYear;

        TextView txtTotalItemCount;
        TextView txtTotalPrice;


        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.orderItems = new List<DocumentItem>();

            this.itemIDAddedtoTemplate = new List<string>();

            this.documentId = this.Intent.GetStringExtra("DocumentID");
            this.selectedAccountID = this.Intent.GetStringExtra("selectedAccountID");
            this.selectedAccountName = this.Intent.GetStringExtra("selectedAccountName");

            SetContentView(Resource.Layout.DocumentDetailEdit);
            mToolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.my_awesome_toolbar);
            mToolbar.Title = "Update Order";
            SetSupportActionBar(mToolbar);

            // All three being 0 means no date is known yet, and the date field's click handler
            // then opens the picker on today.
            deliveryDay = 0;
            deliveryMonth = 0;
            deliveryYear = 0;

            listView = FindViewById<ListView>(Resource.Id.listView1);
            txtDeliveryDate = FindViewById<EditText>(Resource.Id.editDocDetailDeliveryDate);
            txtAccountName = FindViewById<EditText>(Resource.Id.editDocDetailAccountName);
            txtAccountName.Enabled = false;

            txtTotalItemCount = FindViewById<TextView>(Resource.Id.totaltemcount);
            txtTotalPrice = FindViewById<TextView>(Resource.Id.totalprice);

            listView.ItemClick += ListView_ItemClick;

            // Coordinates focus with the adapter's static fields. The first touch scroll sets
            // isScrollonFocusFirst and clears isFocused. When scrolling stops, the edit text
            // recorded for the first visible row gets focus, and the flag is reset so the next
            // scroll starts over.
            listView.ScrollStateChanged += delegate (object sender, AbsListView.ScrollStateChangedEventArgs e) {

                if (e.ScrollState == ScrollState.TouchScroll && OrderEditListViewItemAdapter.isScrollonFocusFirst == false)
                {
                    OrderEditListViewItemAdapter.isScrollonFocusFirst = true;
                    OrderEditListViewItemAdapter.isFocused = false;

                }

                if (e.ScrollState == ScrollState.Idle) //The view is not scrolling.
                {
                    int firstItemVisible = (e.View as ListView).FirstVisiblePosition;

                    // Searches slots 0 to documentDetailList.Count - 1 of the adapter's holder
                    // arrays. The break keeps focus on the first slot whose recorded position
                    // matches the first visible row.
                    for (int i = 0; i < documentDetailList.Count; i++)
                    {
                        if (OrderEditListViewItemAdapter.editTextHolderPosition[i] == firstItemVisible)
                        {
                            OrderEditListViewItemAdapter.editTextHolder[i].RequestFocus();
                            break;
                        }
                    }


                    OrderEditListViewItemAdapter.isScrollonFocusFirst = false;

                }

            };

            // When loading fails, getDocumentDetail has already shown an error, and the date click
            // handler and floating button below are not wired.
            bool status = await getDocumentDetail();

            if (status == true)
            {
                txtDeliveryDate.Click += (sender, args) =>
                {
                    FragmentTransaction fragTransaction = this.FragmentManager.BeginTransaction();
                    DateTime deliveryDate;
                    // Before the header is loaded all parts are 0, so the picker opens on today.
                    // After loading, the parts hold the header date with a 1-based month, and the
                    // fragment subtracts 1 from it.
                    if (deliveryYear == 0 && deliveryMonth == 0 && deliveryDay == 0)
                    {
                        deliveryDate = DateTime.Now;
                    }
                    else
                    {
                        deliveryDate = new DateTime(deliveryYear, deliveryMonth, deliveryDay);
                    }
                    // The activity is passed as both the context and the listener, so the chosen
                    // date arrives in OnDateSet.
                    DatePickerDialogFragment pickerFrag = new DatePickerDialogFragment(this, deliveryDate, this);

                    pickerFrag.Show(fragTransaction, null);
                };

                fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
                // The button is hidden without animation, then ShowFab runs 300 ms later to show
                // it and install slide animations for later show and hide.
                fab.Hide(false);

                fab.PostDelayed(ShowFab, 300);

                fab.Click += Fab_Click;
            }
        }

        /// <summary>
        /// Copies the row's typed quantity from quantityTexts into the row. TryParse leaves 0 when
        /// the text is empty or not a number. If an orderItem exists for the row's item id, its
        /// quantity and comment take precedence. The row is wrapped in a DocumentRowItem and sent
        /// with its position under request code 0.
        /// </summary>
        void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent intent = new Intent(this, typeof(OrderDetailItemEditViewController));
            float quantity = 0;
            float.TryParse(quantityTexts[e.Position], out quantity);
            documentDetailList.ElementAt(e.Position).Quantity = quantity;

            // Only the first match is used. The foreach with break just takes that first element.
            var matchingItems = orderItems.Where(item => item.ItemId == documentDetailList.ElementAt(e.Position).ItemId);
            DocumentItem orderItem = null;
            if (matchingItems != null && matchingItems.Count() > 0)
            {
                foreach (var match in matchingItems)
                {
                    orderItem = match;
                    break;
                }
            }
            if (orderItem != null)
            {
                documentDetailList.ElementAt(e.Position).Comment = orderItem.Comment;
                documentDetailList.ElementAt(e.Position).Quantity = orderItem.Quantity;
            }

            DocumentRowItem documentRowItem = new DocumentRowItem(documentDetailList.ElementAt(e.Position));

            intent.PutExtra("Position", e.Position);
            intent.PutExtra("DocumentRowItem", documentRowItem);
            StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// Both child screens use request code 0, so the extras tell the results apart: a
        /// DocumentRowItem extra comes from the row editor, and itemID, itemName, itemPrice and
        /// itemUOM together come from item search. A result other than Ok is ignored. An "Update"
        /// extra of false returns early, and a missing one counts as true.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                bool isUpdated = data.GetBooleanExtra("Update", true);

                if (isUpdated == false)
                {
                    return;
                }

                DocumentRowItem documentRowItem = (DocumentRowItem)data.GetParcelableExtra("DocumentRowItem");

                if (documentRowItem != null) //1st time updated item
                {
                    // The position was sent with the request in ListView_ItemClick and indexes
                    // both quantityTexts and documentDetailList, which must stay aligned.
                    int arrayIndex = data.GetIntExtra("Position", 0);

                    var matchingItems = orderItems.Where(item => item.ItemId == documentRowItem.ItemId);

                    if (matchingItems != null && matchingItems.Count() > 0)
                    {
                        // Only a quantity that differs from the stored item marks the order as
                        // changed. A comment change alone is copied but adds no "*".
                        if (matchingItems.ElementAt(0).Quantity.Equals(documentRowItem.Quantity) == false)
                        {
                            // The "*" suffix is the unsaved-changes flag that OnBackPressed
                            // checks. The Contains test keeps it to a single star.
                            if (!mToolbar.Title.Contains("*"))
                            {
                                mToolbar.Title = mToolbar.Title + "*";
                                this.menuSaveButton.SetEnabled(true);
                            }
                        }

                        matchingItems.ElementAt(0).Quantity = documentRowItem.Quantity;
                        matchingItems.ElementAt(0).Comment = documentRowItem.Comment;
                        documentDetailList[arrayIndex].Comment = documentRowItem.Comment;

                        // quantityTexts holds the quantity text shown per row; zero or less is stored as
                        // an empty string so the field shows blank.
                        if (documentRowItem.Quantity > 0)
                        {
                            quantityTexts[arrayIndex] = documentRowItem.Quantity.ToString();
                        }
                        else
                        {
                            quantityTexts[arrayIndex] = "";
                        }

                    }
                    else
                    {
                        // No orderItem exists for this item id, which is the case for a row added
                        // from search and edited for the first time. The order is marked changed,
                        // and a new DocumentItem is appended without a DocumentRowId.
                        if (!mToolbar.Title.Contains("*"))
                        {
                            mToolbar.Title = mToolbar.Title + "*";
                            this.menuSaveButton.SetEnabled(true);
                        }

                        var orderItem = new DocumentItem();
                        orderItem.Quantity = documentRowItem.Quantity;
                        orderItem.Comment = documentRowItem.Comment;

                        if (documentRowItem.Quantity > 0)
                        {
                            quantityTexts[arrayIndex] = documentRowItem.Quantity.ToString();
                        }
                        else
                        {
                            quantityTexts[arrayIndex] = "";
                        }

                        documentDetailList[arrayIndex].Comment = documentRowItem.Comment;

                        orderItem.ItemId = documentRowItem.ItemId; //get from itemlist

                        orderItems.Add(orderItem);
                    }

                    // A new adapter is built rather than notified so it picks up the current
                    // quantityTexts array.
                    adapter = new OrderEditListViewItemAdapter(this, documentDetailList, quantityTexts, orderItems, ref this.txtTotalItemCount, ref this.txtTotalPrice, ref this.mToolbar, ref this.menuSaveButton, ref this.txtDeliveryDate);

                    listView.Adapter = adapter;
                    return;
                }

                // Result from item search. All four extras must be present, or the result is
                // ignored.
                if (data.GetStringExtra("itemID") != null && data.GetStringExtra("itemName") != null && data.GetStringExtra("itemPrice") != null && data.GetStringExtra("itemUOM") != null)
                {

                    // Items are matched by id. An id already in the list leads to the toast below
                    // instead of a second row.
                    var matchingRows = documentDetailList.Where(docRow => docRow.ItemId == data.GetStringExtra("itemID"));

                    if (matchingRows == null || matchingRows.Count() == 0)
                    {
                        if (!mToolbar.Title.Contains("*"))
                        {
                            mToolbar.Title = mToolbar.Title + "*";
                            this.menuSaveButton.SetEnabled(true);
                        }

                        var itemDocument = new DocumentRow();
                        itemDocument.ItemId = data.GetStringExtra("itemID");

                        itemIDAddedtoTemplate.Add(data.GetStringExtra("itemID"));

                        itemDocument.ItemName = data.GetStringExtra("itemName");
                        itemDocument.Uom = data.GetStringExtra("itemUOM");
                        // Convert.ToDecimal parses the price string with the current culture and
                        // throws FormatException on text that is not a number.
                        itemDocument.Price = Convert.ToDecimal(data.GetStringExtra("itemPrice"));
                        // The new row has quantity 0 and no orderItem, so it adds nothing to
                        // calculateTotalPrice until it is edited.
                        itemDocument.Quantity = 0;

                        // New items go to the top, so every quantity in quantityTexts must move down one
                        // slot to stay aligned with its row.
                        documentDetailList.Insert(0, itemDocument);

                        // Example: rows [A, B] with quantityTexts ["2", "5"]; after inserting C at 0,
                        // shiftedQuantityTexts becomes ["", "2", "5"] for [C, A, B].
                        string[] shiftedQuantityTexts = new string[documentDetailList.Count()];

                        // With one row the list was empty before and quantityTexts may never have been
                        // created, so a fresh one-slot array is used.
                        if (documentDetailList.Count() == 1)
                        {
                            quantityTexts = new string[1];
                            quantityTexts[0] = "";
                        }
                        else
                        {
                            shiftedQuantityTexts[0] = "";

                            // Copies the old index i into i + 1, leaving slot 0 blank for the new
                            // row.
                            for (int i = 0; i < quantityTexts.Length; i++)
                            {
                                shiftedQuantityTexts[i + 1] = quantityTexts[i];
                            }
                            quantityTexts = shiftedQuantityTexts;
                        }


                        adapter = new OrderEditListViewItemAdapter(this, documentDetailList, quantityTexts, orderItems, ref this.txtTotalItemCount, ref this.txtTotalPrice, ref this.mToolbar, ref this.menuSaveButton, ref this.txtDeliveryDate);

                        listView.Adapter = adapter;
                    }
                    else
                    {
                        var toast = Toast.MakeText(this, "Item already exists in the order list.", ToastLength.Long);
                        toast.SetGravity(GravityFlags.CenterVertical, 0, 0);
                        toast.Show();
                    }
                }
            }

            
        }

        /// <summary>
        /// Shows a modal progress dialog, then fetches the document with DocumentService.Details
        /// using the login screen's app context and server. Any exception from that call is
        /// reported as the network being unavailable. On success, it fills the header fields, the
        /// delivery date parts and the original date text, then builds quantityTexts and orderItems
        /// in row order, so index i refers to the same row in each. Returns true only on success.
        /// </summary>
        public async Task<bool> getDocumentDetail()
        {
            var progress = ProgressDialog.Show(this, "Please wait...", "Loading Order Items...", true);

            DocumentService documentDetailService = new DocumentService(LoginScreen.LoginDialogViewController.appCont);
            DocumentDetailsResponse documentDetailResp;
            try
            {
                documentDetailResp = await documentDetailService.Details(LoginScreen.LoginDialogViewController.appCont.Server, this.documentId);
            }
            catch (Exception)
            {
                progress.Dismiss();
                showError("Internet Network is not available. Please try again.");
                return false;
            }

            if (documentDetailResp.Success)
            {
                this.accountId = documentDetailResp.Header.CustomerId;
                this.documentNumber = documentDetailResp.Header.DocumentNumber;

                this.txtAccountName.Text = documentDetailResp.Header.CustomerName;
                // This dd/MM/yyyy format must match the ParseExact calls in postOrder and
                // checkDeliveryDate and the text comparison in OnDateSet.
                this.txtDeliveryDate.Text = documentDetailResp.Header.DeliveryDate.Value.ToString("dd/MM/yyyy");
                this.originalDeliveryDate = documentDetailResp.Header.DeliveryDate.Value.ToString("dd/MM/yyyy");
                deliveryYear = documentDetailResp.Header.DeliveryDate.Value.Year;
                deliveryMonth = documentDetailResp.Header.DeliveryDate.Value.Month;
                deliveryDay = documentDetailResp.Header.DeliveryDate.Value.Day;
                this.documentDetailList = documentDetailResp.Rows.ToList();

                // The document number goes into the title here, and later changes append "*" to
                // this text.
                mToolbar.Title = "Update Order " + "(" + this.documentNumber + ")";

                // With no rows, quantityTexts and the adapter are left unset while the list is still
                // empty.
                if (documentDetailResp.Rows != null && documentDetailResp.Rows.Count() > 0)
                {
                    this.quantityTexts = new string[documentDetailResp.Rows.Count()];
                    int count = 0;
                    foreach (var row in this.documentDetailList)
                    {
                        // Loaded quantities keep their text even when zero. Only values that come
                        // back from the row editor are blanked at zero or below.
                        this.quantityTexts[count] = row.Quantity.ToString();

                        var documentItem = new DocumentItem();
                        documentItem.DocumentRowId = row.DocumentRowId;
                        documentItem.Quantity = row.Quantity;
                        documentItem.ItemId = row.ItemId;
                        documentItem.Comment = row.Comment;

                        this.orderItems.Add(documentItem);
                        count++;
                    }

                    this.adapter = new OrderEditListViewItemAdapter(this, this.documentDetailList, this.quantityTexts, orderItems, ref this.txtTotalItemCount, ref this.txtTotalPrice, ref this.mToolbar, ref this.menuSaveButton, ref this.txtDeliveryDate);
                    this.listView.Adapter = adapter;
                }

                progress.Dismiss();

                return true;
            }
            else
            {
                showError("" + documentDetailResp.Error);
                progress.Dismiss();

                return false;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }



        /// <summary>
        /// Opens item search with the selected account and a Parent marker from Helper.Common under
        /// request code 0. The chosen item comes back to the itemID branch of OnActivityResult.
        /// </summary>
        void Fab_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(ObnoRo.Android.Screens.ItemSearchScreen.ItemSearchListViewController));

            //For retreive item list
            intent.PutExtra("selectedAccountID", selectedAccountID);
            intent.PutExtra("selectedAccountName", selectedAccountName);

            intent.PutExtra("Parent", Helper.Common.parentOrderEditViewController);

            StartActivityForResult(intent, 0);
        }

        void ShowFab()
        {
            fab.Show(true);

            // Installed only after the first Show, so that first appearance uses the library's
            // default animation.
            fab.SetShowAnimation(AnimationUtils.LoadAnimation(this, Resource.Animation.fab_slide_in_from_right));
            fab.SetHideAnimation(AnimationUtils.LoadAnimation(this, Resource.Animation.fab_slide_out_to_right));
        }

        /// <summary>
        /// The adapter is null when the document loaded without rows and nothing has been added
        /// yet.
        /// </summary>
        private void UpdateView()
        {
            if (this.adapter != null)
            {
                this.adapter.NotifyDataSetChanged();
            }
        }

        //CONTEXT MENU START

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            // Builds the list's context menu. The header shows the row's DocumentRowId, and the
            // entries come from the menu string array, each with an item id equal to its array
            // index.
            if (v.Id == Resource.Id.listView1)
            {
                var info = (AdapterView.AdapterContextMenuInfo)menuInfo;
                string title = this.documentDetailList[info.Position].DocumentRowId;
                menu.SetHeaderTitle(title);
                string[] menuItems = Resources.GetStringArray(Resource.Array.menu);

                for (int i = 0; i < menuItems.Length; i++)
                {
                    menu.Add(0, i, i, menuItems[i]);
                }
            }
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            // The ItemId is mapped back to the menu string array by index, matching how
            // OnCreateContextMenu added the entries.
            var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
            var menuItemIndex = item.ItemId;
            string[] menuItems = Resources.GetStringArray(Resource.Array.menu);
            string menuItemName = menuItems[menuItemIndex];
            string documentRowId = this.documentDetailList[info.Position].DocumentRowId;

            if (menuItemName == "Edit")
            {
            }
            else if (menuItemName == "Delete")
            {
                global::Android.App.AlertDialog.Builder confirmBuilder = new AlertDialog.Builder(this);
                confirmBuilder.SetTitle(documentRowId);
                confirmBuilder.SetMessage("Are you sure to delete this login?");
                confirmBuilder.SetPositiveButton("Yes", delegate { });
                confirmBuilder.SetNegativeButton("No", delegate { });

                confirmBuilder.Show();
            }

            return true;
        }

        //CONTEXT MENU END
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The save item is taken as the menu's first item. It starts disabled until a row
            // edit, an added item or a date change enables it. Its title is set again as a span at
            // 1.5 times the normal size.
            MenuInflater.Inflate(Resource.Menu.orderEditMenu, menu);


            this.menuSaveButton = menu.GetItem(0);
            this.menuSaveButton.SetEnabled(false); //default state disabled

            var spannableTitle = new SpannableString(this.menuSaveButton.ToString());
            int length = spannableTitle.Length();
            spannableTitle.SetSpan(new RelativeSizeSpan(1.5f), 0, length, SpanTypes.ExclusiveExclusive);
            this.menuSaveButton.SetTitle(spannableTitle);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Save asks for confirmation showing the document number, the total from
        /// calculateTotalPrice and the date text. "Yes" starts postOrder without using its bool
        /// result, so the outcome shows only through its own dialogs or navigation.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Resource.Id.menu_order_edit_save)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);

                builder.SetTitle("Update Order");

                builder.SetMessage("Are you sure to update the order #" + documentNumber + " for total price of $" + calculateTotalPrice().ToString() + " on delivery date " + txtDeliveryDate.Text + "?");

                builder.SetPositiveButton("Yes", delegate { postOrder(); });

                builder.SetNegativeButton("No", delegate { });

                builder.Show();
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Parses the date text back with dd/MM/yyyy. It sends documentId, the date and orderItems
        /// through DocumentService.Update. On success it starts the tabbed menu with a notification
        /// message. On failure it shows the server error. A WebException is reported as the network
        /// being unavailable.
        /// </summary>
        private async Task<bool> postOrder()
        {
            try
            {
                string server = LoginScreen.LoginDialogViewController.appCont.Server;

                string deliveryDateString = this.txtDeliveryDate.Text;
                DateTime deliveryDate = DateTime.ParseExact(deliveryDateString, "dd/MM/yyyy", null);

                // Compares whole dates only. A non-admin may save today but gets an error for
                // yesterday, while an admin may save either.
                if (!LoginScreen.LoginDialogViewController.appCont.IsAdmin && deliveryDate.Date < DateTime.Now.Date)
                {
                    showError("Delivery date cannot be in the past.");
                    return false;
                }

                DocumentService documentService = new DocumentService(LoginScreen.LoginDialogViewController.appCont);
                ServiceResponse response = await documentService.Update(server, this.documentId, deliveryDate, this.orderItems);

                if (response.Success == true)
                {
                    Intent intent = new Intent(this, typeof(ObnoRo.Android.Screens.TabbedMenuScreen.TabbedMenuViewController));
                    intent.PutExtra("NotificationMessage", "Order updated successfully.");
                    this.StartActivity(intent);

                    return true;
                }
                else
                {
                    showError("" + response.Error);
                    return false;
                }
            }
            catch (WebException)
            {
                showError("Internet Network is not available. Please try again.");
                return false;
            }
        }

        #region "date"

        /// <summary>
        /// Keeps the context, starting date and listener from its constructor and builds a
        /// DatePickerDialog from them when shown.
        /// </summary>
        public class DatePickerDialogFragment : DialogFragment
        {
            private readonly global::Android.Content.Context _context;
            private DateTime _date;
            private readonly DatePickerDialog.IOnDateSetListener _listener;

            public DatePickerDialogFragment(global::Android.Content.Context context, DateTime date, DatePickerDialog.IOnDateSetListener listener)
            {
                _context = context;
                _date = date;
                _listener = listener;
            }

            public override Dialog OnCreateDialog(Bundle savedState)
            {
                // DatePickerDialog uses 0-based months, hence Month - 1. MinDate from SetMinDate
                // keeps the picker from offering days before the start of the next day.
                return new DatePickerDialog(_context, _listener, _date.Year, _date.Month - 1, _date.Day) { DatePicker = { MinDate = SetMinDate() } };
            }
        }

        /// <summary>
        /// Converts the 0-based month to a 1-based one and stores the parts used the next time the
        /// picker opens. It writes the date text and, if that text differs from
        /// originalDeliveryDate, enables save and appends "*". Picking the original date again does
        /// not remove an existing star. It then awaits checkDeliveryDate, whose result is used only
        /// through its dialogs.
        /// </summary>
        public async void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            DateTime date;

            // Example: monthOfYear 0 and dayOfMonth 5 give January 5 of the chosen year.
            date = new DateTime(year, monthOfYear + 1, dayOfMonth);

            this.deliveryDay = dayOfMonth;
            this.deliveryMonth = monthOfYear + 1;
            this.deliveryYear = year;

            this.FindViewById<EditText>(Resource.Id.editDocDetailDeliveryDate).Text = date.ToString("dd/MM/yyyy");

            if (!this.FindViewById<EditText>(Resource.Id.editDocDetailDeliveryDate).Text.Equals(this.originalDeliveryDate))
            {
                this.menuSaveButton.SetEnabled(true);

                if (!mToolbar.Title.Contains("*"))
                {
                    this.mToolbar.Title = this.mToolbar.Title + "*";
                }
            }

            await checkDeliveryDate();
        }



        /// <summary>
        /// Passes the message to ErrorMessageCustomDialogView in its arguments under "ErrorMsg" and
        /// shows the dialog with the same tag.
        /// </summary>
        public void showError(String err)
        {
            var dialog = new ErrorMessageCustomDialogView();
            var bundle = new Bundle();
            bundle.PutString("ErrorMsg", err);
            dialog.Arguments = bundle;
            var trans = this.FragmentManager.BeginTransaction();
            dialog.Show(trans, "ErrorMsg");
            return;
        }

        /// <summary>
        /// Returns milliseconds since 1970-01-01 for the start of the next day in whole days, which
        /// DatePicker.MinDate expects. Example: if 19,000 full days and some hours have passed
        /// since 1970, sinceEpoch.Days is 19000, days is 19001, and the result is 19001 × 86,400,000 ms,
        /// midnight at the start of day 19001.
        /// </summary>
        public static long SetMinDate()
        {

            DateTime now = DateTime.Now;
            DateTime unixEpoch = new DateTime(1970, 1, 1);
            TimeSpan sinceEpoch = now - unixEpoch;
            int days = sinceEpoch.Days + 1;
            return (long)TimeSpan.FromDays(days).TotalMilliseconds;
        }

        /// <summary>
        /// Asks the server about the selected account and the date in the field. Success true with
        /// Status 0 returns true without a message. Success true with Status 1, or Success false
        /// with Status 2, shows response.Error and returns false. Any other combination, including
        /// a null response, returns false without a message.
        /// </summary>
        private async Task<bool> checkDeliveryDate()
        {
            ProgressDialog progress = null;
            try
            {

                DocumentService documentService = new DocumentService(LoginScreen.LoginDialogViewController.appCont);

                // The dialog is created inside the try after the service, so the catch must check
                // it for null before dismissing.
                progress = ProgressDialog.Show(this, "Please wait...", "Checking delivery date...", true);
                string server = LoginScreen.LoginDialogViewController.appCont.Server;
                string deliveryDateString = this.FindViewById<EditText>(Resource.Id.editDocDetailDeliveryDate).Text;
                DateTime deliveryDate = DateTime.ParseExact(deliveryDateString, "dd/MM/yyyy", null);
                CheckDeliveryDateResponse response = await documentService.CheckDeliveryDate(server, this.selectedAccountID, deliveryDate);

                if (response != null)
                {
                    if (response.Success.Equals(true) && response.Status.Equals(0))
                    {
                        // do Nothing

                        progress.Dismiss();
                        return true;
                    }
                }

                if (response != null)
                {
                    if (response.Success.Equals(true) && response.Status.Equals(1))
                    {
                        // Tell User about no Stock order. And change delivery date
                        this.showError("" + response.Error);

                        progress.Dismiss();
                        return false;
                    }
                }
                if (response != null)
                {
                    if (response.Success.Equals(false) && response.Status.Equals(2))
                    {
                        // Tell User about no Stock order. And change delivery date
                        this.showError("" + response.Error);

                        progress.Dismiss();
                        return false;
                    }
                }

                progress.Dismiss();
                return false;

            }
            catch (WebException)
            {
                if (progress != null)
                {
                    progress.Dismiss();
                }
                this.showError("Internet Network is not available. Please try again.");
                return false;
            }
        }

        #endregion
        /// <summary>
        /// A "*" in the title means there are unsaved changes, so the user is asked before leaving.
        /// base.OnBackPressed is not called, and in both paths leaving means starting the tabbed
        /// menu activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (this.mToolbar.Title.Contains("*"))
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);

                builder.SetTitle("Confirmation");

                builder.SetMessage("You have made changes to this order. Are you sure to discard it?");

                builder.SetPositiveButton("Yes", delegate {
                    Intent intent = new Intent(this, typeof(ObnoRo.Android.Screens.TabbedMenuScreen.TabbedMenuViewController));
                    this.StartActivity(intent);
                });

                builder.SetNegativeButton("No", delegate { });

                builder.Show();
            }
            else {
                Intent intent = new Intent(this, typeof(ObnoRo.Android.Screens.TabbedMenuScreen.TabbedMenuViewController));
                this.StartActivity(intent);
            }
        }

        /// <summary>
        /// Adds up price × quantity for each orderItem, taking the price from the first row with
        /// the same item id. Example: price 2.50 × quantity 4 plus price 10 × quantity 1 gives
        /// 10.00 + 10.00 = 20.00. A null or empty orderItems gives 0.00, and search-added rows not
        /// yet edited have no orderItem, so they add nothing.
        /// </summary>
        public decimal calculateTotalPrice()
        {
            if (orderItems != null && orderItems.Count > 0)
            {
                var totalPrice = new decimal(0);

                foreach (var orderItem in orderItems)
                {
                    var matchingRows = documentDetailList.Where(docRow => docRow.ItemId == orderItem.ItemId);
                    totalPrice += matchingRows.ToArray()[0].Price * Convert.ToDecimal(orderItem.Quantity);
                }

                return totalPrice;
            }
            else
            {
                return 0.00m;
            }

        }
    }

}
