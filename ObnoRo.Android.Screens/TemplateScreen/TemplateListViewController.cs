/*
 * Shows and edits an account's template. OnResume sets the account name and, once accountID()
 * yields an id, loads the rows with TemplateService.Get; a long press asks to remove a row, calls
 * RemoveItem and reloads on success. Both server calls first check the network, show a progress
 * dialog until the call returns and show response.Error on failure, leaving the list as it was.
 * The rows field and the adapter are replaced together, so positions from the list view index the
 * shown rows. The host activity must be a TabbedMenuViewController.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ObnoRo.Common.Templates;
using ObnoRo.Android.Screens.AccountSearchScreen;
using ObnoRo.Android.Screens.ItemSearchScreen;
using ObnoRo.Android.Screens.LoginScreen;
using ObnoRo.Android.Screens.TabbedMenuScreen;
using Fragment = Android.Support.V4.App.Fragment;
using AlertDialog = Android.App.AlertDialog;

namespace ObnoRo.Android.Screens.TemplateScreen
{
    /// <summary>
    /// The template rows of the account: the user's own, or for admin and parent users the one
    /// picked through account search (it comes back in the statics). Loaded again on each resume,
    /// so an item added through item search shows.
    /// </summary>
    public class TemplateListViewController : Fragment
    {
        /// <summary>
        /// Static, so a pick made in account search is still here when this screen resumes; read
        /// only for admin and parent users.
        /// </summary>
        public static string selectedAccountID;
        public static string selectedAccountName;
        List<TemplateRow> rows = new List<TemplateRow>();
        ListView listView;
        TextView txtAccountName;
        Clans.Fab.FloatingActionButton fab;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_template_list, container, false);
            txtAccountName = view.FindViewById<TextView>(Resource.Id.templateAccountName);
            txtAccountName.Enabled = LoginDialogViewController.isAdminOrParent();
            txtAccountName.Click += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(AccountSearchListViewController));
                // Same Parent value as the item search start below, marking this screen as the
                // caller.
                intent.PutExtra("Parent", Helper.Common.parentTemplateListViewController);
                StartActivity(intent);
            };
            listView = view.FindViewById<ListView>(Resource.Id.templateListView);
            listView.ItemLongClick += ListView_ItemLongClick;
            fab = view.FindViewById<Clans.Fab.FloatingActionButton>(Resource.Id.templateFab);
            fab.Click += (sender, e) =>
            {
                // Item search saves the picked item in this account's template itself.
                Intent intent = new Intent(Activity, typeof(ItemSearchListViewController));
                intent.PutExtra("Parent", Helper.Common.parentTemplateListViewController);
                // Not null here, since OnResume disables the button while accountID() is null.
                intent.PutExtra("selectedAccountID", accountID());
                intent.PutExtra("selectedAccountName", txtAccountName.Text);
                StartActivity(intent);
            };
            return view;
        }

        string accountID()
        {
            // Other users get their own account from the session, whatever the statics hold.
            return LoginDialogViewController.isAdminOrParent() ? selectedAccountID : LoginDialogViewController.appCont.UserAccountId;
        }

        public override async void OnResume()
        {
            base.OnResume();
            txtAccountName.Text = LoginDialogViewController.isAdminOrParent() ? selectedAccountName : LoginDialogViewController.appCont.UserAccountName;
            // Nothing can be shown or added before an admin or parent user picks the account.
            fab.Enabled = accountID() != null;
            // With no id nothing loads, so rows from an earlier account stay listed.
            if (accountID() != null)
                await loadTemplate();
        }

        async Task loadTemplate()
        {
            var menu = (TabbedMenuViewController)Activity;
            if (!Helper.Common.CheckInternetConnection())
            {
                menu.showError("Internet Network is not available. Please try again.");
                return;
            }
            var progress = ProgressDialog.Show(menu, "Please wait...", "Loading Template...", true);
            var response = await new TemplateService(LoginDialogViewController.appCont).Get(LoginDialogViewController.appCont.Server, accountID());
            // Closed before the result is checked, so it also goes away when the call fails.
            progress.Dismiss();
            if (!response.Success)
            {
                menu.showError(response.Error);
                return;
            }
            rows = response.Rows.ToList();
            listView.Adapter = new TemplateListItemAdapter(Activity, rows);
        }

        void ListView_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // The row is taken now, before the dialog, so a reload while the dialog is open can't
            // change which row is removed.
            TemplateRow row = rows[e.Position];
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle("Remove Item");
            builder.SetMessage("Are you sure to remove " + row.ItemName + " from the template?");
            builder.SetPositiveButton("Yes", (o, args) => removeRow(row));
            // No only closes the dialog.
            builder.SetNegativeButton("No", (o, args) => { });
            builder.Show();
        }

        async void removeRow(TemplateRow row)
        {
            var menu = (TabbedMenuViewController)Activity;
            if (!Helper.Common.CheckInternetConnection())
            {
                menu.showError("Internet Network is not available. Please try again.");
                return;
            }
            var progress = ProgressDialog.Show(menu, "Please wait...", "Removing Item...", true);
            var response = await new TemplateService(LoginDialogViewController.appCont).RemoveItem(LoginDialogViewController.appCont.Server, row.TemplateRowId);
            progress.Dismiss();
            if (!response.Success)
                menu.showError(response.Error);
            else
                await loadTemplate();
        }
    }
}
