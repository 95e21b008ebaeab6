/*
 * Activity that searches the items of one account and hands the chosen item back to the screen
 * that opened it. The launching intent supplies a "Parent" code and the account id and name.
 * Parent decides which screen class the result intent names, and for the template parent the item
 * is first added on the server through TemplateService. A search runs when the keyboard's search
 * action fires with at least 3 characters. populateItems then replaces both items and the adapter,
 * and a tap on a row maps its position back into items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Support.V7.App;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Common.Items;
using ObnoRo.Common;
using ObnoRo.Android.Screens.OrderScreen;
using Android.Support.V7.Widget;
using ObnoRo.Common.Templates;
using ObnoRo.Android.Screens.TemplateScreen;
using ObnoRo.Android.Screens.LoginScreen;
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using AlertDialog = Android.App.AlertDialog;

namespace ObnoRo.Android.Screens.ItemSearchScreen
{
    using Common = ObnoRo.Android.Screens.Helper.Common;

    [Activity(Label = "ItemsViewController", Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]

    public class ItemSearchListViewController : ActionBarActivity
    {
        private Toolbar mToolbar;
        private TemplateService templateService;
        public string selectedAccountID = "";
        public string selectedAccountName = "";
        private List<Item> items;
        private ListView listView;
        private ItemSearchListItemAdapter adapter;

        private EditText txtSearch;

        /// <summary>
        /// Compared against the Common.parent* constants to choose the return path; GetIntExtra
        /// gives 0 when the "Parent" extra is absent.
        /// </summary>
        private int Parent;
        private Item currentItem;
        AlertDialog.Builder builder;
        TextView txtNoItemFound;

        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ItemSearchListView);
            
            Parent = this.Intent.GetIntExtra("Parent", 0);
     
            selectedAccountID = this.Intent.GetStringExtra("selectedAccountID");
            selectedAccountName = this.Intent.GetStringExtra("selectedAccountName");
            mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            mToolbar.Title = "Items";
            SetSupportActionBar(mToolbar);

            listView = FindViewById<ListView>(Resource.Id.itemsListView);
            listView.ItemClick += ListView_ItemClick;

            // Uses the static appCont from LoginDialogViewController, the same object whose Server
            // value is passed to each service call here.
            templateService = new TemplateService(LoginDialogViewController.appCont);
      
            txtSearch =(EditText) FindViewById(Resource.Id.search);
            txtSearch.EditorAction += HandleEditorAction;
            txtNoItemFound = (TextView)FindViewById(Resource.Id.txtNoItemFound);
            if (items != null && items.Count > 0)
            {
                adapter = new ItemSearchListItemAdapter(this, items);
                listView.Adapter = adapter;
            }

        }
        /// <summary>
        /// Acts only on the keyboard's Search action. Empty text shows an error, clears the list by
        /// installing an adapter over a new empty list, and shows the no-items label. One or two
        /// characters only show an error and leave the current list in place. For example, "ab" is
        /// rejected and "abc" searches.
        /// </summary>
        void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if (e.ActionId == global::Android.Views.InputMethods.ImeAction.Search)
            {
                String search = txtSearch.Text;
                if (String.IsNullOrEmpty(search))
                {
                    e.Handled = false;
                    showError("Search cannot be performed on empty text.");
                    txtNoItemFound.Visibility = ViewStates.Visible;


                    items = new List<Item>();


                    adapter = new ItemSearchListItemAdapter(this, items);

                    listView.Adapter = adapter;
                    adapter.NotifyDataSetChanged();
                }
                else if (search.Length < 3)
                {

                    showError("Please enter at least 3 characters to perform search.");
                }
                else
                {


                    // populateItems is not awaited, so the handler returns while the search is
                    // still running; Handled true marks the search action as consumed.
                    populateItems();
                    e.Handled = true;
                }



            }

        }
        /// <summary>
        /// Position indexes into items, which is the list the current adapter was built over,
        /// because populateItems sets both of them together.
        /// </summary>
        public async void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Item item = items.ToArray()[e.Position];

            addItem(item);

        }


        /// <summary>
        /// Needs a network connection. For the template parent, the item is added on the server
        /// first; only a successful response produces an intent for TemplateListViewController, and
        /// a failure shows the server error and leaves intent null. The order parents get an intent
        /// without any server call. Any other Parent value also leaves intent null, so the method
        /// returns and the screen stays open.
        /// </summary>
        public async void addItem(Item item)
        {
            try
            {
                if (Common.CheckInternetConnection())
                {
                    Intent intent = null;
                    if (Parent == Common.parentTemplateListViewController)
                    {
                        ServiceResponse response = await templateService.AddItem(LoginDialogViewController.appCont.Server, selectedAccountID, item.ItemId);

                        if (response.Success)
                        {
                            intent = new Intent(this, typeof(TemplateListViewController));
                        }
                        else
                        {
                            showError(response.Error.ToString());
                        }

                    }
                    else if (Parent == Common.parentOrderCreateViewController)
                    {
                        intent = new Intent(this, typeof(OrderCreateViewController));
                    }
                    else if (Parent == Common.parentOrderEditViewController)
                    {
                        intent = new Intent(this, typeof(OrderEditViewController));
                    }
                    if (intent == null)
                    {
                        return;
                    }
                    // The item's fields go back as extras; the price is sent as text through
                    // ToString, so the receiver has to parse it.
                    currentItem = item;
                    
                    intent.PutExtra("itemID", currentItem.ItemId);
                    intent.PutExtra("itemName", currentItem.ItemName);
                    intent.PutExtra("itemPrice", currentItem.Price.ToString());
                    intent.PutExtra("itemUOM", currentItem.UOM);
                    intent.PutExtra("itemInTemplate", currentItem.InTemplate);
                    // SetResult has to come before Finish for the result to reach a caller that
                    // started this activity with StartActivityForResult.
                    SetResult(Result.Ok, intent);
                    Finish();
                }
                else
                {
                    showError("Internet Network is not available. Please try again.");
                }
            }
            catch (System.Net.WebException)
            {
                // Only WebException is caught here, so a network failure during AddItem shows the
                // same message as a missing connection.
                showError("Internet Network is not available. Please try again.");

            }
        }



        /// <summary>
        /// Returns true only when the server answers with success. It shows a modal progress dialog
        /// while awaiting ItemService.Search. On success it copies the results into a new items
        /// list under a new adapter, and with no results it also shows the no-items label. On a
        /// failed response it clears the list and shows the server error.
        /// </summary>
        public async Task<bool> populateItems()
        {
            bool isPopulated = false;
            ProgressDialog progressDialog = null;
            try
            {
                if (Common.CheckInternetConnection())
                {
                    txtNoItemFound.Visibility = ViewStates.Gone;
                    // This local shadows the txtSearch field, but it looks up the same view id, so
                    // it reads the same box.
                    EditText txtSearch = this.FindViewById<EditText>(Resource.Id.search);
                    if (txtSearch != null && txtSearch.Text != "")
                    {
                        ItemService itemService = new ItemService(LoginDialogViewController.appCont);

                        var serverUrl = LoginDialogViewController.appCont.Server;
                        var accountID = selectedAccountID;
                        progressDialog = ProgressDialog.Show(this, "Please wait...", "Loading Items...", true);
                        var response = await itemService.Search(serverUrl, accountID, txtSearch.Text);
                        if (response.Success)
                        {
                            if (response.Items != null)
                            { items = new List<Item>(); }
                            foreach (var item in response.Items)
                            {
                                items.Add(item);
                            }

                            if (items != null && items.Count > 0)
                            {
                                adapter = new ItemSearchListItemAdapter(this, items);
                                listView.Adapter = adapter;
                            }
                            else
                            {
                                // A new adapter over an empty list clears any rows from an earlier
                                // search.
                                items = new List<Item>();

                                adapter = new ItemSearchListItemAdapter(this, items);

                                listView.Adapter = adapter;
                                adapter.NotifyDataSetChanged();
                                txtNoItemFound.Visibility = ViewStates.Visible;
                            }
                            progressDialog.Dismiss();
                            isPopulated = true;
                        }
                        else
                        {
                            items = new List<Item>();

                            adapter = new ItemSearchListItemAdapter(this, items);

                            listView.Adapter = adapter;
                            adapter.NotifyDataSetChanged();
                            txtNoItemFound.Visibility = ViewStates.Visible;
                            showError(response.Error.ToString());
                            progressDialog.Dismiss();
                            isPopulated = false;
                        }
                    }
                    else
                    {
                        showError("Search cannot be performed on empty text.");
                        isPopulated = false;
                    }
                }
                else
                {
                    showError("Internet Network is not available. Please try again.");
                    isPopulated = false;
                }
            }
            catch (System.Net.WebException)
            {
                // progressDialog is still null if the exception came before Show, hence the check.
                if (progressDialog != null)
                {
                    progressDialog.Dismiss();
                }
                showError("Internet Network is not available. Please try again.");
                isPopulated = false;
            }

            return isPopulated;

        }

        /// <summary>
        /// Left empty, so no context menu entries are added.
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
         }
        /// <summary>
        /// Passes the message to ErrorMessageCustomDialogView through the "ErrorMsg" argument key
        /// and shows it with the framework FragmentManager under the same tag.
        /// </summary>
        public void showError(string err)
        {
            ErrorMessageCustomDialogView dialog = new ErrorMessageCustomDialogView();

            Bundle args = new Bundle();
            args.PutString("ErrorMsg", err);
            dialog.Arguments = args;

            FragmentTransaction tran = FragmentManager.BeginTransaction();
            dialog.Show(tran, "ErrorMsg");
        }

        /// <summary>
        /// For the two order parents it returns Ok with "Update" false, so the caller receives a
        /// result even though no item was chosen. Other parents get the default back behaviour,
        /// which finishes the activity without setting a result.
        /// </summary>
        public override void OnBackPressed()
        {

            if (Parent == Common.parentOrderCreateViewController)
            {

                Intent i = new Intent(this, typeof(OrderCreateViewController));
                i.PutExtra("Update", false);
                SetResult(Result.Ok, i);
                this.Finish();
            }
            else if (Parent == Common.parentOrderEditViewController)
            {
                Intent i = new Intent(this, typeof(OrderEditViewController));
                i.PutExtra("Update", false);
                SetResult(Result.Ok, i);
                this.Finish();
            }
            else
            {
                base.OnBackPressed();
            }
        }

    }
}
