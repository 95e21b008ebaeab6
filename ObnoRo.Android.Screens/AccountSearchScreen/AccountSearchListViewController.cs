/*
 * Searches the server for accounts that match the typed text and returns the chosen active account
 * to the screen that opened it. The caller's identity arrives as the "Parent" intent extra. A
 * search-key press in the text box runs populateAccounts, which fetches the accounts, orders
 * active before inactive, and installs a new adapter over the shared accounts list. A row tap
 * indexes that same list, so the list and the adapter must stay in step. Depending on Parent, the
 * chosen account goes back either as result extras or through static fields on the parent screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Views.InputMethods;
using Android.Util;
using ObnoRo.Common;
using ObnoRo.Common.Accounts;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Android.Screens.LoginScreen;
using ObnoRo.Android.Screens.DocumentScreen;
using ObnoRo.Android.Screens.OrderScreen;
using ObnoRo.Android.Screens.TemplateScreen;
namespace ObnoRo.Android.Screens.AccountSearchScreen
{
    [Activity(Label = "AccountSearchListViewController", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class AccountSearchListViewController : ActionBarActivity
    {
        global::Android.Support.V7.Widget.Toolbar mToolbar;
        int mPreviousVisibleItem;
        AccountService accountService;
        List<Account> accounts;
        ListView listView;
        AccountSearchListItemAdapter adapter;
        TextView txtSearch;
        /// <summary>
        /// Caller code from the "Parent" extra, or 0 when the extra is absent. Item click and back
        /// handling compare it against the Helper.Common parent constants.
        /// </summary>
        int Parent;
        TextView txtNoItemFound;
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            AccountSearchListItemAdapter adapter;
            Parent = this.Intent.GetIntExtra("Parent", 0);
            SetContentView(Resource.Layout.AccountSearchListViewController);

            string accountId = this.Intent.GetStringExtra("pa");

            mToolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar1);
            mToolbar.Title = "Accounts";
            SetSupportActionBar(mToolbar);

            //Find your controls in view
            listView = FindViewById<ListView>(Resource.Id.mList);
            listView.ItemClick += ListView_ItemClick;
            accountService = new AccountService(LoginDialogViewController.appCont);
            txtSearch = FindViewById<EditText>(Resource.Id.txtSearch);
            txtSearch.EditorAction += HandleEditorAction;

            txtNoItemFound = FindViewById<TextView>(Resource.Id.txtNoItemFound);
            // populateAccounts reads the search box, so with empty text it returns false without
            // querying.
            populateAccounts();

            if (accounts != null && accounts.Count > 0)
            {
                adapter = new AccountSearchListItemAdapter(this, accounts);
                listView.Adapter = adapter;
            }
        }

        void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            // Only the IME search action is acted on; any other key leaves the event unhandled.
            if (e.ActionId == ImeAction.Search)
            {
                string searchStr = txtSearch.Text;
                if (String.IsNullOrEmpty(searchStr))
                {
                    e.Handled = false;
                    return;
                }
                // For example "ab" is rejected with a message, while "abc" triggers a server
                // search.
                if (searchStr.Length < 3)
                {
                    showError("Please enter at least 3 characters to perform search.");
                    return;
                }
                populateAccounts();
                e.Handled = true;
            }
            
        }

        public async void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes accounts directly. This works because populateAccounts built the
            // adapter over this same list.
            if (accounts[e.Position].IsActive)
            {
                Intent intent = null;
                // Order creation gets the account through result extras. The document filter and
                // template screens get it through their static selection fields instead.
                if (Parent == Helper.Common.parentOrderCreateViewController)
                {
                    intent = new Intent(this, typeof(OrderCreateViewController));
                    intent.PutExtra("accountID", accounts[e.Position].AccountId);
                    intent.PutExtra("accountName", accounts[e.Position].Name);
                }
                else if (Parent == Helper.Common.parentDocumentFilterViewController)
                {
                    intent = new Intent(this, typeof(DocumentFilterViewController));
                    DocumentFilterViewController.selectedAccountID = accounts[e.Position].AccountId;
                    DocumentFilterViewController.selectedAccountName = accounts[e.Position].Name;
                }
                else if (Parent == Helper.Common.parentTemplateListViewController)
                {
                    intent = new Intent(this, typeof(TemplateListViewController));
                    TemplateListViewController.selectedAccountID = accounts[e.Position].AccountId;
                    TemplateListViewController.selectedAccountName = accounts[e.Position].Name;
                }

                // If Parent matches none of the three constants, intent stays null and the result
                // carries no data.
                SetResult(Result.Ok, intent);
                Finish();
            }
            else
            {
                showError("An Inactive account cannot be selected. Please select an active account.");
            }
        }

        /// <summary>
        /// Returns true only when the server answered successfully. False covers no network, empty
        /// search text, a failed response and any exception.
        /// </summary>
        public async Task<bool> populateAccounts()
        {
            ProgressDialog loadingDialog = null;
            try
            {
                // The connection check comes first; without a connection no dialog is shown and
                // only the message appears.
                if (Helper.Common.CheckInternetConnection())
                {
                    txtNoItemFound.Visibility = ViewStates.Gone;
                    EditText searchText = FindViewById<EditText>(Resource.Id.txtSearch);
                    // An empty box skips the query entirely, so the ternary below passes the typed
                    // text.
                    if (searchText != null && searchText.Text != "")
                    {
                        loadingDialog = ProgressDialog.Show(this, "Please wait...", "Loading Accounts...", true);
                        var accountService = new AccountService(LoginDialogViewController.appCont);

                        var response = await accountService.List(LoginDialogViewController.appCont.Server, LoginDialogViewController.appCont.UserAccountId.ToString(),
                                                                                 searchText.Text == string.Empty ? null : searchText.Text, 0);

                        // Every path that shows loadingDialog must dismiss it, the catch below
                        // included.
                        if (response.Success)
                        {
                            if (response.Accounts != null)
                            {
                                int count = 0;
                                // Only checks whether the sequence yields at least one element;
                                // the loop stops after the first.
                                foreach (var x in response.Accounts)
                                {
                                    count++;
                                    break;
                                }

                                if (count > 0)
                                {

                                    // Accounts are split and rejoined with all active ones first,
                                    // keeping server order within each group. The adapter's
                                    // headers assume this grouping; for example [inactive A,
                                    // active B] becomes [B, A].
                                    List<Account> inactiveAccounts = new List<Account>();



                                    if (response.Accounts != null)
                                    {
                                        accounts = new List<Account>();
                                    }
                                    foreach (var item in response.Accounts)
                                    {
                                        if (item.IsActive)
                                        {
                                            accounts.Add(item);
                                        }
                                        else
                                        {
                                            inactiveAccounts.Add(item);
                                        }
                                    }

                                    if (inactiveAccounts.Count > 0)
                                    {
                                        foreach (var item in inactiveAccounts)
                                        {
                                            accounts.Add(item);
                                        }
                                    }
                                    // accounts is non-empty here because count was positive, so
                                    // every non-empty result replaces the adapter.
                                    if (accounts != null && accounts.Count > 0)
                                    {
                                        adapter = new AccountSearchListItemAdapter(this, accounts);
                                        listView.Adapter = adapter;
                                    }
                                }
                                else
                                {
                                    // A successful search with no results gets a fresh empty
                                    // adapter and the no-item message, so rows from an earlier
                                    // search disappear.
                                    accounts = new List<Account>();

                                    adapter = new AccountSearchListItemAdapter(this, accounts);

                                    listView.Adapter = adapter;
                                    adapter.NotifyDataSetChanged();

                                    txtNoItemFound.Visibility = ViewStates.Visible;
                                }
                            }
                            else
                            {
                                // A null account collection clears the list without showing the
                                // no-item message.
                                accounts = new List<Account>();

                                adapter = new AccountSearchListItemAdapter(this, accounts);

                                listView.Adapter = adapter;
                                adapter.NotifyDataSetChanged();
                            }
                            loadingDialog.Dismiss();
                            return true;

                        }
                        else
                        {
                            // On a failed response the list is cleared and the server's error text
                            // is shown.
                            loadingDialog.Dismiss();
                            accounts = new List<Account>();

                            adapter = new AccountSearchListItemAdapter(this, accounts);

                            listView.Adapter = adapter;
                            adapter.NotifyDataSetChanged();

                            showError(response.Error.ToString());

                            return false;
                        }

                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    showError("Internet Network is not available. Please try again.");

                    return false;
                }
            }
            catch (Exception)
            {
                // loadingDialog is still null if the exception came before the dialog was shown.
                if (loadingDialog != null)
                {
                    loadingDialog.Dismiss();
                }
                // Any exception, not only a network failure, reports the same network message.
                showError("Internet Network is not available. Please try again.");

                return false;
            }

        }

        public override void OnBackPressed()
        {
            // Returning to order creation sends Update=false with an Ok result, so that screen
            // gets a result even when no account was picked.
            if (Parent == Helper.Common.parentOrderCreateViewController)
            {
                Intent intent = new Intent(this, typeof(OrderCreateViewController));
                intent.PutExtra("Update", false);
                SetResult(Result.Ok, intent);
                this.Finish();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        public void showError(String err)
        {
            // The message travels in the fragment arguments under "ErrorMsg", and the same string
            // is used as the fragment tag.
            ErrorMessageCustomDialogView dialog = new ErrorMessageCustomDialogView();
            Bundle bundle = new Bundle();
            bundle.PutString("ErrorMsg", err);
            dialog.Arguments = bundle;
            var fragmentTransaction = this.FragmentManager.BeginTransaction();
            dialog.Show(fragmentTransaction, "ErrorMsg");
        }
    }
}
