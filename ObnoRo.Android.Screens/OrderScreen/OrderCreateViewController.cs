/*
 * Runs the screen where a user builds an order for one account: it loads that account's template
 * rows from TemplateService into a ListView and records the user's edits in orderItems, with the
 * text of each row's quantity box kept in quantityTexts. The item editor, item search and account
 * search screens are all started with request code 0, so OnActivityResult tells their results
 * apart by which extras are present. The tobeUpdated flag links OnActivityResult to OnResume,
 * which runs after it and reloads the template only while the flag is true. The date picker sets
 * the delivery date, which DocumentService checks, and the save menu confirms, posts through
 * DocumentService.Create and then moves to the tabbed menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views.Animations;
using Android.Views;
using Android.Support.V7.App;
using ObnoRo.Android.Screens.DocumentScreen;
using ObnoRo.Common.Documents;
using ObnoRo.Android.Screens.LoginScreen;
using Android.Support.V4.View;
using System.Runtime.CompilerServices;
using ObnoRo.Common.Templates;
using ObnoRo.Android.Screens.Helper;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using ObnoRo.Android.Screens.ItemSearchScreen;
using ObnoRo.Android.Screens.AccountSearchScreen;
using AlertDialog = Android.App.AlertDialog;

namespace ObnoRo.Android.Screens.OrderScreen
{
    /// <summary>
    /// Locked to portrait. The class also acts as the date listener passed to
    /// DatePickerDialogFragment, so picked dates come back through OnDateSet.
    /// </summary>
    [Activity(Label = "OrderCreateViewController", Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OrderCreateViewController : ActionBarActivity, DatePickerDialog.IOnDateSetListener
    {
        TemplateService service;
        ListView listView;
        /// <summary>
        /// Template rows for the selected account, plus items added from search, which go in at
        /// index 0. A row's index here is its ListView position.
        /// </summary>
        List<TemplateRow> templateRows;
        /// <summary>
        /// Rebuilt each time rows or quantities change. It receives the total views, toolbar, save
        /// item and date field by ref.
        /// </summary>
        OrderAddItemListViewItemAdapter adapter;
        /// <summary>
        /// One entry per item the user has edited. Entries with quantity zero can stay here until
        /// postOrder removes them.
        /// </summary>
        public List<DocumentItem> orderItems;
        public string selectedAccountID;
        public string selectedAccountName;
        /// <summary>
        /// While true, the next OnResume fetches the template again and replaces the rows and
        /// quantity texts. Results that have already refreshed the list set it to false so that
        /// refresh is kept.
        /// </summary>
        private bool tobeUpdated = true;
        private string[] quantityTexts;
        private Clans.Fab.FloatingActionButton fab;
        private global::Android.Support.V7.Widget.Toolbar mToolbar;
        private EditText txtAccountName;
        private EditText txtDeliveryDate;
        private TextView txtTotalItemCount;
        private TextView txtTotalPrice;
        /// <summary>
        /// Null until OnCreateOptionsMenu runs. OnActivityResult and OnDateSet both call it.
        /// </summary>
        private IMenuItem menuSaveButton;

        /// <summary>
        /// All three zero means no date has been picked yet. Month is stored 1-based, ready for the
        /// DateTime constructor.
        /// </summary>
        private int deliveryDay;
        private int deliveryMonth;
        private int deliveryYear;

        /// <summary>
        /// OnCreate only builds the views. The template itself is loaded by OnResume, which
        /// follows.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.OrderCreateView);
            mToolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            mToolbar.Title = "Create Order";
            SetSupportActionBar(mToolbar);
            initializeData();
        }

        /// <summary>
        /// Resets the date and order state and wires every view handler. Which fields are enabled
        /// at the start depends on the user's role.
        /// </summary>
        public void initializeData()
        {
            deliveryDay = 0;
            deliveryMonth = 0;
            deliveryYear = 0;
            fab = FindViewById<Clans.Fab.FloatingActionButton>(Resource.Id.SaveOrderFAB);
            // Hidden with no animation, then shown 300 ms later by ShowFab, which also installs
            // the show and hide animations for later use.
            fab.Hide(false);
            fab.PostDelayed(ShowFab, 300);
            tobeUpdated = true;
                                       
            orderItems = new List<DocumentItem>();
            service = new TemplateService(LoginDialogViewController.appCont);

            listView = FindViewById<ListView>(Resource.Id.orderAddItemListView);
            // Coordinates focus with static fields on the adapter. The first touch scroll clears
            // isFocused. When scrolling stops, the loop looks for the stored EditText whose
            // position equals the first visible row and focuses it. The loop runs to
            // templateRows.Count, so the adapter's static arrays must hold at least that many
            // entries.
            listView.ScrollStateChanged += (sender, e) =>
            {
                if (e.ScrollState == ScrollState.TouchScroll)
                {
                    if (OrderAddItemListViewItemAdapter.isScrollonFocusFirst == false)
                    {
                        OrderAddItemListViewItemAdapter.isScrollonFocusFirst = true;
                        OrderAddItemListViewItemAdapter.isFocused = false;
                    }
                }
                else if (e.ScrollState == ScrollState.Idle)
                {
                    AbsListView view = e.View;
                    int firstVisiblePosition = view.FirstVisiblePosition;

                    int positionId;
                    for (positionId = 0; positionId < templateRows.Count; positionId++)
                    {
                        if (OrderAddItemListViewItemAdapter.editTextHolderPosition[positionId].Equals(firstVisiblePosition))
                        {
                            OrderAddItemListViewItemAdapter.editTextHolder[positionId].RequestFocus();
                            break;
                        }
                    }

                    OrderAddItemListViewItemAdapter.isScrollonFocusFirst = false;
                }
            };
            listView.ItemClick += ListView_ItemClick;
            txtTotalItemCount = FindViewById<TextView>(Resource.Id.totalItemCount);
            txtTotalPrice = FindViewById<TextView>(Resource.Id.totalPrice);
            txtDeliveryDate = FindViewById<EditText>(Resource.Id.deliveryDate);
            txtAccountName = FindViewById<EditText>(Resource.Id.accountName);
            // A customer always orders for their own account, so the account is filled in and
            // adding items is allowed at once. Admin or parent users must pick an account first,
            // and the button stays disabled until they do.
            if (!LoginDialogViewController.appCont.IsAdminOrParent)
            {
                selectedAccountName = LoginDialogViewController.appCont.UserAccountName;
                selectedAccountID = LoginDialogViewController.appCont.UserAccountId;
                txtAccountName.Text = selectedAccountName;
                fab.Enabled = true;
            }
            else
            {
                
                txtAccountName.Text = "";
                fab.Enabled = false;
            }
            if (!LoginDialogViewController.isAdminOrParent())
            {
               // Defaults to tomorrow in dd/MM/yyyy, the same format that postOrder and
               // checkDeliveryDate read back with ParseExact.
               FindViewById<TextView>(Resource.Id.deliveryDate).Text = DateTime.Now.AddDays(1).ToString("dd/MM/yyyy");
            }
            else
            {
                // The date stays disabled until an account is chosen. Tapping the account field
                // opens account search, whose result comes back with accountID and accountName
                // extras.
                txtDeliveryDate.Enabled = false;
                FindViewById<TextView>(Resource.Id.deliveryDate).Text = "";
                txtAccountName.Click += (object sender, EventArgs args) =>
                {
                    var accSearch = new Intent(this, typeof(AccountSearchListViewController));
                    accSearch.PutExtra("Parent", Helper.Common.parentOrderCreateViewController);
                    StartActivityForResult(accSearch, 0);
                };
            }
            // The picker opens on the stored date, or on tomorrow when nothing has been picked yet
            // (all three parts zero).
            txtDeliveryDate.Click += (object sender, EventArgs args) =>
            {
                FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                DateTime selectedDate = DateTime.Now;
                if(deliveryYear == 0 && deliveryMonth == 0 && deliveryDay ==0)
                {
                selectedDate = DateTime.Now.AddDays(1);
                }
                else
                {
                selectedDate = new System.DateTime(deliveryYear, deliveryMonth, deliveryDay);
                }
                DatePickerDialogFragment frag = new DatePickerDialogFragment(this, selectedDate, this);
                frag.Show(ft, null);
            };
            fab.Click += Fab_Click;
        }

        /// <summary>
        /// Sends the tapped template row to the item editor, along with any quantity and comment
        /// already entered for that item. The editor returns a DocumentRowItem and the same
        /// Position, which OnActivityResult's first branch uses.
        /// </summary>
        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var detailEditIntent = new Intent(this, typeof(OrderDetailItemEditViewController));
            DocumentRow docRow = new DocumentRow();

            // Compares by ItemId. Where is lazy, so the query runs again for Count and again for
            // foreach, and only the first match is used.
            var matchingItems = orderItems.Where(item => item.ItemId == templateRows.ElementAt(e.Position).ItemId);

            DocumentItem matchedDocumentItem = null;
            if (matchingItems != null && matchingItems.Count() > 0)
            {
                foreach (DocumentItem item in matchingItems)
                {
                    matchedDocumentItem = item;
                    break;
                }
            }
            if (matchedDocumentItem != null)
            {
                docRow.Comment = matchedDocumentItem.Comment;
                docRow.Quantity = matchedDocumentItem.Quantity;
            }

            docRow.ItemId = templateRows.ElementAt(e.Position).ItemId;
            docRow.Price = templateRows.ElementAt(e.Position).Price;
            docRow.ItemName = templateRows.ElementAt(e.Position).ItemName;
            var documentRowItem = new DocumentRowItem(docRow);

            detailEditIntent.PutExtra("DocumentRowItem", documentRowItem);
            detailEditIntent.PutExtra("Position", e.Position);

            StartActivityForResult(detailEditIntent, 0);
        }

        /// <summary>
        /// Results with any code other than Ok are ignored. With an Update extra of false, the
        /// method only stops the reload. Otherwise it picks one of three branches by the extras
        /// present: DocumentRowItem from the item editor, item fields from item search, or account
        /// fields from account search.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                bool isUpdated = data.GetBooleanExtra("Update", true);
                if (isUpdated == false)
                {
                    tobeUpdated = false;
                }
                else
                {
                    // An edited line updates the existing DocumentItem with the same ItemId, or a
                    // new one is added. Both paths turn Save on only when a delivery date is
                    // present, then rebuild the adapter so the new quantity and totals appear.
                    if (data.GetParcelableExtra("DocumentRowItem") != null)
                    {
                        tobeUpdated = false;
                        // Position is the list row index from ListView_ItemClick. quantityTexts is
                        // indexed by that row, so it has to stay aligned with templateRows.
                        int position = data.GetIntExtra("Position", 0);
                        var documentRowItem = (DocumentRowItem)data.GetParcelableExtra("DocumentRowItem");

                        var matchedItems = orderItems.Where(item => item.ItemId == documentRowItem.ItemId);
                        if (matchedItems != null && matchedItems.Count() > 0)
                        {
                            // Save needs both a date and an order line. This branch checks the
                            // date, and OnDateSet checks the lines.
                            if (menuSaveButton.IsEnabled.Equals(false) && txtDeliveryDate.Text != "")
                            {
                                menuSaveButton.SetEnabled(true);
                            }
                            matchedItems.ElementAt(0).Quantity = documentRowItem.Quantity;
                            matchedItems.ElementAt(0).Comment = documentRowItem.Comment;
                            if (documentRowItem.Quantity > 0)
                            {
                                // quantityTexts holds the quantity text shown in each row. A quantity of
                                // zero or less shows as an empty box, not "0".
                                quantityTexts[position] = documentRowItem.Quantity.ToString();
                            }
                            else
                            {
                                quantityTexts[position] = "";
                            }
                        }
                        else
                        {
                            if (menuSaveButton.IsEnabled.Equals(false) && txtDeliveryDate.Text != "")
                            {
                                menuSaveButton.SetEnabled(true);
                            }
                            var docItem = new DocumentItem();
                            docItem.Quantity = documentRowItem.Quantity;
                            docItem.Comment = documentRowItem.Comment;
                            if (documentRowItem.Quantity > 0)
                            {
                                quantityTexts[position] = documentRowItem.Quantity.ToString();
                            }
                            else
                            {
                                quantityTexts[position] = "";
                            }
                            docItem.ItemId = documentRowItem.ItemId;
                            orderItems.Add(docItem);
                        }

                        // Built again instead of notified, so the adapter gets the current
                        // quantityTexts and orderItems.
                        adapter = new OrderAddItemListViewItemAdapter(this, templateRows, quantityTexts, orderItems, ref txtTotalItemCount, ref txtTotalPrice, ref mToolbar, ref menuSaveButton, ref txtDeliveryDate);
                        listView.Adapter = adapter;
                    }
                    else if (data.GetStringExtra("itemID") != null && data.GetStringExtra("itemName") != null && data.GetStringExtra("itemPrice") != null && data.GetStringExtra("itemUOM") != null)
                    {
                        var itemInTemplate = data.GetBooleanExtra("itemInTemplate", false);
                        var matchingRows = templateRows.Where(docRow => docRow.ItemId == data.GetStringExtra("itemID"));
                        if (!itemInTemplate)
                        {
                            if (matchingRows == null || matchingRows.Count() == 0)
                            {
                                tobeUpdated = false;
                                var template = new TemplateRow();
                                template.ItemId = data.GetStringExtra("itemID");
                                template.ItemName = data.GetStringExtra("itemName");
                                template.Uom = data.GetStringExtra("itemUOM");
                                if (data.GetStringExtra("itemPrice") != null)
                                {
                                    // The price arrives as a string and is parsed with the current
                                    // culture.
                                    template.Price = Convert.ToDecimal(data.GetStringExtra("itemPrice"));
                                }
                                else
                                {
                                    template.Price = 0.00m;
                                }
                                // The new item goes to the top of the list. quantityTexts below is
                                // shifted one slot to match, so row quantities keep their rows.
                                templateRows.Insert(0, template);

                                // Example of the shift: with 3 old rows the new array has 4 slots.
                                // Slot 0 is empty for the inserted item, and old slots 0..2 move
                                // to 1..3.
                                if (templateRows.Count() == 1)
                                {
                                    quantityTexts = new string[1];
                                    quantityTexts[0] = "";
                                }
                                else
                                {
                                    string[] shiftedQuantityTexts = new string[templateRows.Count()];
                                    shiftedQuantityTexts[0] = "";
                                    for (int i = 0; i < quantityTexts.Length; i++)
                                    {
                                        shiftedQuantityTexts[i + 1] = quantityTexts[i];
                                    }
                                    quantityTexts = shiftedQuantityTexts;
                                }
                                var adapter = new OrderAddItemListViewItemAdapter(this, templateRows, quantityTexts, orderItems, ref txtTotalItemCount, ref txtTotalPrice, ref mToolbar, ref menuSaveButton, ref txtDeliveryDate);
                                listView.Adapter = adapter;
                                // Returning here skips the duplicate message below.
                                return;
                            }
                        }
                        // Reached when search marks the item as already in the template, or when a
                        // row with that ID is already listed.
                        Toast toast = Toast.MakeText(this, "Item already exists in the order list.", ToastLength.Long);
                        toast.SetGravity(GravityFlags.CenterVertical, 0, 0);
                        toast.Show();
                        return;
                    }

                    else if (data.GetStringExtra("accountID") != null && data.GetStringExtra("accountName") != null)
                    {
                        selectedAccountID = data.GetStringExtra("accountID");
                        selectedAccountName = data.GetStringExtra("accountName");
                        // A new account means a different template. Setting tobeUpdated makes
                        // OnResume fetch that account's rows; the lines entered for the old account
                        // are dropped, so Save waits for a line of the new one.
                        tobeUpdated = true;
                        orderItems.Clear();
                        menuSaveButton.SetEnabled(false);
                        if (selectedAccountID != null || selectedAccountID != "")
                        {
                            fab.Enabled = true;
                            txtDeliveryDate.Enabled = true;
                        }
                        txtAccountName.Text = selectedAccountName;

                        DateTime deliveryYearMonthDay;
                        if(deliveryYear == 0 && deliveryMonth == 0 && deliveryDay ==0)
                        {
                            deliveryYearMonthDay = DateTime.Now;
                        }
                        else
                        {
                            deliveryYearMonthDay = new System.DateTime(deliveryYear, deliveryMonth, deliveryDay);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The picker gives a zero-based month, so a monthOfYear of 0 is stored as 1. Save is
        /// enabled here only if order lines exist. The server check that follows reports problems
        /// through an error dialog, and its bool result is not used here.
        /// </summary>
        public async void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            if (!menuSaveButton.IsEnabled && (orderItems != null && orderItems.Count > 0))
            {
                menuSaveButton.SetEnabled(true);
            }
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            deliveryDay = dayOfMonth;
            deliveryMonth = monthOfYear + 1;
            deliveryYear = year;
            FindViewById<TextView>(Resource.Id.deliveryDate).Text = selectedDate.ToString("dd/MM/yyyy");

            await checkDeliveryDate();
        }

        /// <summary>
        /// Android calls OnResume after OnActivityResult, so a flag cleared by a result stops this
        /// reload. tobeUpdated is not cleared after loading.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            if (selectedAccountID != String.Empty)
            {
                if (tobeUpdated)
                {
                    await getTemplates();
                    UpdateView();
                }
            }
        }

        /// <summary>
        /// Makes the current adapter redraw its rows. Does nothing before the first adapter exists.
        /// </summary>
        private void UpdateView()
        {
            if (adapter != null)
            {
                adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The first menu item is Save. It starts disabled and is enabled later by OnActivityResult
        /// or OnDateSet. Its whole title is drawn at 1.5 times its size through a span.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.CreateOrder, menu);
            menuSaveButton = menu.GetItem(0);
            menuSaveButton.SetEnabled(false);

            var spannableTitle = new SpannableString(menuSaveButton.ToString());
            int length = spannableTitle.Length();
            spannableTitle.SetSpan(new RelativeSizeSpan(1.5f), 0, length, SpanTypes.ExclusiveExclusive);
            menuSaveButton.SetTitle(spannableTitle);
            
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Save asks for confirmation first. The message shows the total from calculateTotalPrice
        /// and the date text, and only "Yes" posts the order.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                
                case Resource.Id.saveOrder:
                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                    builder.SetTitle("Create Order");
                    builder.SetMessage("Are you sure to create an order for total price of $" + calculateTotalPrice().ToString() + " on delivery date " + txtDeliveryDate.Text + "?");
                    builder.SetPositiveButton("Yes", (o, e) => { 
                        callpostOrder();
                        });
                    builder.SetNegativeButton("No", (o, e) => { return; });
                    builder.Show();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Wraps the Task-returning postOrder so the dialog's button lambda can start it.
        /// </summary>
        public async void callpostOrder() { await postOrder(); }
        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Opens item search for the selected account. Its result is handled by the item-search
        /// branch of OnActivityResult.
        /// </summary>
        private void Fab_Click(object sender, EventArgs e)
        {
            var itemSearchIntent = new Intent(this, typeof(ItemSearchListViewController));
            itemSearchIntent.PutExtra("selectedAccountID", selectedAccountID);
            itemSearchIntent.PutExtra("selectedAccountName", selectedAccountName);
            itemSearchIntent.PutExtra("Parent", Helper.Common.parentOrderCreateViewController);
            StartActivityForResult(itemSearchIntent, 0);
        }

        /// <summary>
        /// Runs once, through PostDelayed. The animations it sets apply to later show and hide
        /// calls.
        /// </summary>
        private void ShowFab()
        {
            fab.Show(true);
            fab.SetShowAnimation(AnimationUtils.LoadAnimation(this, Resource.Animation.show_from_bottom));
            fab.SetHideAnimation(AnimationUtils.LoadAnimation(this, Resource.Animation.hide_to_bottom));
        }

        /// <summary>
        /// Holds the context, listener and start date, then builds the dialog on demand. The start
        /// date's 1-based month is turned into the picker's zero-based month, and days before
        /// SetMinDate cannot be picked.
        /// </summary>
        public class DatePickerDialogFragment : DialogFragment
        {
            private readonly Context _context;
            private readonly DatePickerDialog.IOnDateSetListener _listener;
            private DateTime _date;

            public DatePickerDialogFragment(Context context, DateTime date, DatePickerDialog.IOnDateSetListener listener)
            {
                _context = context;
                _date = date;
                _listener = listener;
            }

            public override Dialog OnCreateDialog(Bundle savedState)
            {
                return new DatePickerDialog(_context, _listener, _date.Year, _date.Month - 1, _date.Day) { DatePicker = { MinDate = SetMinDate() } };
            }
        }

        /// <summary>
        /// Shows a blocking progress dialog while service.Get runs. Any exception from the call is
        /// reported as a network error and returns false. On success, templateRows gets a new list,
        /// quantityTexts is sized to match with all entries null, and a new adapter replaces the
        /// old one. An unsuccessful result returns false with no message and leaves the old rows in
        /// place.
        /// </summary>
        async Task<bool> getTemplates()
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Loading Order template...", true);

            TemplateGetResponse result;
            try
            {
                result = await service.Get(LoginDialogViewController.appCont.Server, selectedAccountID);
            }
            catch (Exception)
            {
                progressDialog.Dismiss();
                showError("Internet Network is not available. Please try again.");
                return false;
            }
            if (result.Success)
            {
                templateRows = new List<TemplateRow>();
                if (result.Rows != null && result.Rows.Count() > 0)
                {
                    foreach (var row in result.Rows)
                    {
                        templateRows.Add(row);
                    }
                }
                    
                // The adapter is built even for an empty template, so no rows of an earlier
                // account stay on the list.
                if (templateRows != null)
                {
                    // A fresh array drops every quantity text from before. orderItems is not
                    // touched here.
                    quantityTexts = new string[templateRows.Count];
                    adapter = new OrderAddItemListViewItemAdapter(this, templateRows, quantityTexts, orderItems, ref txtTotalItemCount, ref txtTotalPrice, ref mToolbar, ref menuSaveButton, ref txtDeliveryDate);
                    listView.Adapter = adapter;
                }
                progressDialog.Dismiss();
                return true;
            }
            else
            {
                progressDialog.Dismiss();
                return false;
            }

        }

        /// <summary>
        /// Checks run in order. First the date text is parsed, and the outer catch returns false
        /// with no message if parsing fails. Then non-admin users are refused a past date, and an
        /// order whose lines all have zero or less is refused. After that come the connection check
        /// and the rule against ordering for the user's own account, and only then is anything
        /// posted. An empty orderItems passes the quantity check.
        /// </summary>
        private async Task<bool> postOrder()
        {
            try
            {
                var selectedDate = txtDeliveryDate.Text;
                var deliveryDate = DateTime.ParseExact(selectedDate, "dd/MM/yyyy", null);

                if (!LoginDialogViewController.appCont.IsAdmin)
                {
                    if(deliveryDate.Date < DateTime.Now.Date)
                    {
                        showError("Delivery date cannot be in the past.");
                        return false;
                    }
                }

                if (orderItems != null && orderItems.Count > 0)
                {
                    int totalOrderQuantity = 0;
                    // The loop stops at the first positive quantity, so the counter is only ever 0
                    // or 1 and works as a flag.
                    foreach (var docItem in orderItems)
                    {
                        if (docItem.Quantity > 0)
                        {
                            totalOrderQuantity++;
                            break;
                        }
                    }

                    if (totalOrderQuantity == 0)
                    {
                        showError("An empty order cannot be placed.");
                        return false;
                    }
                }

                ProgressDialog progressDialog = null;
                try
                {
                    if (!Helper.Common.CheckInternetConnection())
                    {
                        showError("Internet Network is not available. Please try again.");
                        return false;
                    }

                    if (LoginDialogViewController.appCont.UserAccountId.Equals(selectedAccountID) && LoginDialogViewController.appCont.IsAdminOrParent)
                    {
                        showError("Order can be only created for the customer.");
                        return false;
                    }

                    progressDialog = ProgressDialog.Show(this, "Please wait...", "Posting order...", true);

                    var documentService = new DocumentService(LoginDialogViewController.appCont);

                    var server = LoginDialogViewController.appCont.Server;

                    // Zero-quantity lines are gathered first and removed afterwards, because
                    // removing from a list while a foreach walks it throws. Only quantities of
                    // exactly zero are removed.
                    List<DocumentItem> zeroQuantityItems = new List<DocumentItem>();
                    foreach (DocumentItem docItem in orderItems)
                    {
                        if (docItem.Quantity == 0)
                        {
                            zeroQuantityItems.Add(docItem);
                        }
                    }
                    if (zeroQuantityItems != null && zeroQuantityItems.Count > 0)
                    {
                        foreach (var docItem in zeroQuantityItems)
                        {
                            var matchedItems = orderItems.Where(item => item.ItemId == docItem.ItemId);
                            orderItems.Remove(matchedItems.ToArray()[0]);
                        }
                    }
                    var result = await documentService.Create(server, selectedAccountID, "OR", deliveryDate, orderItems);

                    // On success the tabbed menu opens with a notification message, and the
                    // progress dialog is then closed.
                    if (result.Success)
                    {
                        var tabMenu = new Intent(this, typeof(TabbedMenuScreen.TabbedMenuViewController));
                        tabMenu.PutExtra("NotificationMessage", "Order created successfully");
                        StartActivity(tabMenu);
                        progressDialog.Dismiss();
                        return true;
                    }
                    else
                    {
                        if (result.Success.Equals(false))
                        {
                            showError(result.Error);
                        }
                        progressDialog.Dismiss();
                        return false;
                    }
                }
                catch (Exception)
                {
                    if (progressDialog != null)
                    {
                        progressDialog.Dismiss();
                    }
                    showError("Internet Network is not available. Please try again.");
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The response is read in three cases. Success with Status 0 means the date is valid and
        /// returns true. Success with Status 1, or failure with Status 2, shows the server's Error
        /// and returns false. Any other combination, or a null response, returns false with no
        /// message. Only WebException is caught here.
        /// </summary>
        private async Task<bool> checkDeliveryDate()
        {
            ProgressDialog progressDialog = null;
            try
            {
                if (!Helper.Common.CheckInternetConnection())
                {
                    showError("Internet Network is not available. Please try again.");
                    return false;
                }

                var docSvc = new DocumentService(LoginDialogViewController.appCont);
                progressDialog = ProgressDialog.Show(this, "Please wait...", "Checking delivery date...", true);

                var server = LoginDialogViewController.appCont.Server;
                var selectedDate = txtDeliveryDate.Text;
                var deliveryDate = DateTime.ParseExact(selectedDate, "dd/MM/yyyy", null);

                CheckDeliveryDateResponse response = await docSvc.CheckDeliveryDate(server, selectedAccountID, deliveryDate);
                if (response != null)
                {
                    if (response.Success.Equals(true))
                    {
                        if (response.Status.Equals(0))
                        {
                            progressDialog.Dismiss();
                            return true;
                        }
                    }

                    if (response != null)
                    {
                        if (response.Success.Equals(true))
                        {
                            if (response.Status.Equals(1))
                            {
                                showError(response.Error.ToString());
                                progressDialog.Dismiss();
                                return false;
                            }
                        }
                    }

                    if (response != null)
                    {
                        if (response.Success.Equals(false))
                        {
                            if (response.Status.Equals(2))
                            {
                                showError(response.Error.ToString());
                                progressDialog.Dismiss();
                                return false;
                            }
                        }
                    }
                    progressDialog.Dismiss();
                    return false;
                }
                else
                {
                    progressDialog.Dismiss();
                    return false;
                }
            }
            catch (System.Net.WebException)
            {
                if (progressDialog != null)
                {
                    progressDialog.Dismiss();
                }
                showError("Internet Network is not available. Please try again.");
                return false;
            }
        }

        /// <summary>
        /// Passes the message to the custom dialog in a Bundle under "ErrorMsg" and shows it with
        /// the same tag.
        /// </summary>
        public void showError(string err)
        {
            ErrorMessageCustomDialogView errorDialog = new ErrorMessageCustomDialogView();
            var bundle = new Bundle();
            bundle.PutString("ErrorMsg", err);
            errorDialog.Arguments = bundle;
            FragmentTransaction ft = FragmentManager.BeginTransaction();
            errorDialog.Show(ft, "ErrorMsg");
        }

        /// <summary>
        /// Gives the start of the next whole day after the Unix epoch, in milliseconds, for
        /// DatePicker.MinDate. Example: a difference of 100.5 days has Days of 100, plus 1 gives
        /// 101, and 101 × 86,400,000 is 8,726,400,000 ms.
        /// </summary>
        public static long SetMinDate()
        {
            DateTime today = DateTime.Now;
            DateTime unixEpoch = new DateTime(1970, 1, 1);
            var difference = today - unixEpoch;
            var days = difference.Days + 1;
            // The cast is to long. The value is whole days in milliseconds, which fits easily.
            return (long)TimeSpan.FromDays(days).TotalMilliseconds;
        }

        /// <summary>
        /// A "*" in the toolbar title counts as unsaved changes. This class only sets the title to
        /// "Create Order", and the toolbar is handed by ref to the adapter. Both paths start the
        /// tabbed menu instead of calling base.OnBackPressed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (mToolbar.Title.Contains("*"))
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle("Confirmation");
                builder.SetMessage("You have made changes to this order. Are you sure to discard it?");
                builder.SetPositiveButton("Yes", (o, e) => 
                {
                    var tabMenuIntent = new Intent(this, typeof(TabbedMenuScreen.TabbedMenuViewController));
                    StartActivity(tabMenuIntent);
                });
                builder.SetNegativeButton("No", (o, e) => { return; });
                builder.Show();
            }
            else
            {
                var tabMenuIntent = new Intent(this, typeof(TabbedMenuScreen.TabbedMenuViewController));
                StartActivity(tabMenuIntent);
            }
        }

        /// <summary>
        /// Adds price times quantity for each order line, taking the price from the first template
        /// row with that ItemId. Zero-quantity lines add nothing. Example: 2.50 × 3 plus 1.125 × 1
        /// gives 8.625, and Math.Round's default rounding to even makes that 8.62. Returns 0.00
        /// when there are no lines.
        /// </summary>
        public decimal calculateTotalPrice()
        {
            if (orderItems != null && orderItems.Count > 0)
            {
                decimal totalPrice = 0m;
                foreach (var orderItem in orderItems)
                {
                    var matchingRows = templateRows.Where(docRow => docRow.ItemId == orderItem.ItemId);
                    totalPrice = totalPrice + (matchingRows.ToArray()[0].Price * Convert.ToDecimal(orderItem.Quantity));
                }
                return Math.Round(totalPrice, 2);
            }
            return 0.00m;
        }
    }
}
