/*
 * Start screen that lists saved logins, most recently accessed first, with a button to add one and
 * a long press to edit one; both open LoginListItemEditDialogViewController for result with
 * request code 849. The list is rebuilt on every OnResume and after a successful dialog result:
 * loadLoginView reads all logins through DbHelper, probes network reachability, and binds a new
 * LoginListViewItemAdapter. A tap copies the chosen login's user name and password into the
 * sign-in fields. When reached through sign-out with the "Exit" extra, the user name is prefilled
 * and the password cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Android.Screens.HomeScreen;
using ObnoRo.Common.Authentication;
using Android.Net;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace ObnoRo.Android.Screens.LoginScreen
{
    [Activity(Label = "LoginListViewController", Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class LoginListViewController : ActionBarActivity
    {
        Toolbar mToolbar;
        Button buttonNewLogin;
        ListView loginListView;
        /// <summary>
        /// Rows in display order; the click handlers index into it by position, and the adapter is
        /// given this same list.
        /// </summary>
        List<Login> loginList;
        private bool isInternetConnected;
        /// <summary>
        /// Set the first time the list handlers are added, so later reloads skip adding them.
        /// </summary>
        private bool listHandlersAttached;
        private EditText txtUserName;
        private EditText txtPassword;
        private CheckBox chkbxSaveLoginDetails;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView (Resource.Layout.loginlist);

            mToolbar = FindViewById<Toolbar>(Resource.Id.wtbar_logintoolbar);
            mToolbar.Title = "ObnoRo";

            SetSupportActionBar(mToolbar);

            // Sign-out in TabbedMenuViewController sends "Exit" with the user's full name as
            // "UserName".
            if (Intent.GetBooleanExtra("Exit", false) == true)
                {
                    txtUserName = (EditText)FindViewById(Resource.Id.autocompletetextview_lsl_txtTOMName);
                    txtPassword = (EditText)FindViewById(Resource.Id.autocompletetextview_lsl_txtUserPass);
                    chkbxSaveLoginDetails = (CheckBox)FindViewById(Resource.Id.checkboxsaveloginnameandpassword);

                    txtUserName.Text = Intent.GetStringExtra("UserName");
                    txtPassword.Text = "";
                    chkbxSaveLoginDetails.Checked = true;
                    txtPassword.Enabled = true;
                }

            buttonNewLogin = FindViewById<Button>(Resource.Id.buttonloginlist_btnNewLogin);

            buttonNewLogin.Click += delegate
            {

                Intent loginListItemEditDialogViewController = new Intent(this, typeof(LoginListItemEditDialogViewController));
				loginListItemEditDialogViewController.PutExtra("btn", "Add");
                // Add and edit share request code 849; OnActivityResult does not check the code.
                StartActivityForResult(loginListItemEditDialogViewController, 849);
            };

            loginList = new List<Login>();
        }

        protected override void OnResume()
        {
            base.OnResume();
            loadLoginView();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void loadLoginView()
        {
            // The indicator is hidden in finally, so it closes even when loading throws.
            Dialog.ShowBusyIndicator(this);

            // On a reload the old rows and adapter are dropped before the list is rebuilt.
            if (loginListView != null)
            {
                loginList.Clear();
                loginListView.Adapter = null;
            }

            try
            {
                loginListView = FindViewById<ListView>(Resource.Id.listviewloginlist);
                loginListView.ChoiceMode = ChoiceMode.None;

                createLoginListView();
            }
            catch (Exception)
            {
                var errmsg = "Failed to load login list. Please try again later.";
                showError(errmsg);
            }
            finally
            {
                Dialog.HideBusyIndicator();
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void createLoginListView()
        {
            DbHelper dbh = new DbHelper();
            loginList = dbh.getAllLogins().OrderByDescending(o => o.LastAccessTime).ToList();

            // Android rejects network calls made directly on the main thread, so the probe runs as
            // a task; Wait still blocks this method until it finishes, for up to the probe's 5000
            // ms timeout.
            var checkInternetConnectionTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                return Helper.Common.CheckInternetConnection();
            });
            checkInternetConnectionTask.Wait();
            isInternetConnected = checkInternetConnectionTask.Result;

            // The adapter uses the flag to decide whether to download each server logo.
            var adapter = new LoginListViewItemAdapter(this, loginList, isInternetConnected);

            loginListView.Adapter = adapter;
            // The handlers read loginList, so they are attached once and serve every reload.
            if (listHandlersAttached)
                return;
            listHandlersAttached = true;
            loginListView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                // Reads from the current loginList field, so positions match the list bound by the
                // latest reload.
                var login = loginList.ElementAt(e.Position);

                txtUserName = (EditText)FindViewById(Resource.Id.autocompletetextview_lsl_txtTOMName);
                txtPassword = (EditText)FindViewById(Resource.Id.autocompletetextview_lsl_txtUserPass);
                chkbxSaveLoginDetails = (CheckBox)FindViewById(Resource.Id.checkboxsaveloginnameandpassword);

                txtUserName.Text = login.Username;
                txtPassword.Text = login.Password;
                chkbxSaveLoginDetails.Checked = true;
                txtPassword.Enabled = true;
            };
            // A long press opens the editor in Edit mode, identifying the record by its Name.
            loginListView.ItemLongClick += (object sender, AdapterView.ItemLongClickEventArgs e) =>
            {
                var login = loginList.ElementAt(e.Position);
                var loginTitleName = login.Name;
                Intent loginListItemEditDialogViewController = new Intent(this, typeof(LoginListItemEditDialogViewController));
                loginListItemEditDialogViewController.PutExtra("btn", "Edit");
                loginListItemEditDialogViewController.PutExtra("loginTitle", loginTitleName);

                StartActivityForResult(loginListItemEditDialogViewController, 849);
            };

    }

        /// <summary>
        /// Same error dialog as in the editor, with "ErrorMsg" as both argument key and fragment
        /// tag.
        /// </summary>
        public void showError(string err)
        {
            ErrorMessageCustomDialogView customDialog = new ErrorMessageCustomDialogView();
            Bundle customBundle = new Bundle();
            customBundle.PutString("ErrorMsg", err);
            customDialog.Arguments = customBundle;
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            customDialog.Show(transaction, "ErrorMsg");
        }
        // Listen for results

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            bool success = true;
            
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an edit sends "updated", so only an edit shows this confirmation; an insert
            // just reloads below.
            if (resultCode == Result.Ok)
            {
                if (data.GetBooleanExtra("updated", false) == true)
                    showError("Login successfully updated.");

            }
            // data is null when the dialog closes without setting a result. An "ErrorMessage"
            // extra is shown instead of reloading; otherwise "Successful" defaults to true, so a
            // normal Ok result from the editor reloads the list.
            if (data != null)
            {
                try
                {
                    var error = data.GetStringExtra("ErrorMessage");
                    if (error != null)
                        showError(error);
                    else
                    {
                        success = data.GetBooleanExtra("Successful", true);
                        if (success)
                        {
                            loadLoginView();
                        }
                    }
                }
                catch (System.Exception e)
                {
					// Failures here only go to trace output.
					System.Diagnostics.Trace.WriteLine(e.Message);
                }
            }
        }
	}
}
