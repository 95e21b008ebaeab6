/*
 * Serves as the launcher screen that lists saved logins and starts sign-in from them.
 * populateLogins reloads every record through DbHelper into the logins list and a fresh adapter,
 * so a tap or context-menu position indexes that list directly. A tap on a record with a stored
 * password calls isLogin here, while one with an empty password opens LoginDialogViewController to
 * ask for it. Either way, a successful sign-in fills LoginDialogViewController.appCont and opens
 * the tabbed menu. The floating button and the Edit menu item open the edit screen for a result,
 * and OnActivityResult reloads the list and reports the outcome; Delete asks for confirmation,
 * removes the record and reloads.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Common.Authentication;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using AppContext = ObnoRo.Android.Screens.Helper.AppContext;

namespace ObnoRo.Android.Screens.LoginScreen
{
    /// <summary>
    /// MainLauncher makes this the activity started from the launcher icon, locked to portrait.
    /// </summary>
    [Activity(Label = "Tom Order", Icon = "@drawable/TomIconWhite", Theme = "@style/Theme.NoTitle", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginListViewController : Activity
    {

        /// <summary>
        /// Connectivity state handed to the list adapter; it is rechecked on every populateLogins
        /// call.
        /// </summary>
        public bool isInternetConnected = true;

        int mPreviousVisibleItem;


        private Clans.Fab.FloatingActionButton fab;
        /// <summary>
        /// Kept identical to the adapter's data, so it must be reloaded together with the adapter
        /// whenever records change, or positions would point at the wrong login.
        /// </summary>
        private List<Login> logins;
        private ListView listView;

        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LoginListView);
            logins = null;
            listView = FindViewById<ListView>(Resource.Id.lstLogins);
            listView.ItemClick += ListView_ItemClick;


            AppContext ac = new AppContext("21", "abcd", "Android S4");

            ImageView image = FindViewById<ImageView>(Resource.Id.solsaviaHeaderLogo);
            image.SetImageResource(Resource.Drawable.TomLogoHori);

            

            fab = FindViewById<Clans.Fab.FloatingActionButton>(Resource.Id.fab);
            fab.Click += newLogin_Click;

            AuthenticationService service = new AuthenticationService(ac);


            isInternetConnected = Helper.Common.CheckInternetConnection();

            populateLogins();

            // When the activity is started with the Exit extra set, the sign-out toast names the
            // user from the UserName extra.
            if (Intent.GetBooleanExtra("Exit", false))
            {
                var userName = Intent.GetStringExtra("UserName");
                Toast.MakeText(this, "The user " + userName + " has successfully signed out", ToastLength.Long).Show();
            }
            
        }

        private async void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            System.Console.WriteLine("Log....Item clicked");
            // A record saved without a password goes to the dialog, identified only by its Name,
            // and the dialog looks the record up again by that name. A record with a password
            // signs in at once with the stored one.
            if (logins[e.Position].Password.Equals(""))
            {
                LoginDialogViewController loginDlgfrag = new LoginDialogViewController();
                Bundle loginDlgArgs = new Bundle();
                loginDlgArgs.PutString("loginTitle", logins[e.Position].Name);
                loginDlgfrag.Arguments = loginDlgArgs;
                global::Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction();
                loginDlgfrag.Show(ft, "dialog fragment");
                return;
            }

            Login login = logins[e.Position];
            // isLogin has already shown an error when it returns false, so only success needs
            // handling here.
            if (await isLogin(login))
            {
                System.Console.WriteLine("Log.... Request sent to tabbed view controller");
                Intent i = new Intent(this, typeof(ObnoRo.Android.Screens.TabbedMenuScreen.TabbedMenuViewController));
                StartActivity(i);
                return;
            }

        }

        void newLogin_Click(object sender, EventArgs e)
        {

            Intent i = new Intent(this, typeof(LoginListItemEditDialogViewController));
            // The "btn" extra tells the edit screen whether it creates ("New") or edits ("Edit");
            // both requests use code 0 and come back through OnActivityResult.
            i.PutExtra("btn", "New");
            StartActivityForResult(i, 0);
        }

        /// <summary>
        /// Reads all records again and builds a new adapter rather than updating the old one, so
        /// list positions and logins stay aligned after any insert, edit or delete.
        /// </summary>
        public void populateLogins()
        {

            DbHelper dHelper = new DbHelper();
            logins = dHelper.getAllLogins();
            isInternetConnected = Helper.Common.CheckInternetConnection();
            if (logins != null && logins.Count > 0)
            {

                LoginListViewItemAdapter adapter = new LoginListViewItemAdapter(this, logins, isInternetConnected);
                listView.Adapter = adapter;
                // The context menu is registered only when there is at least one record.
                RegisterForContextMenu(listView);
                return;

            }

            // A null or empty result becomes a new empty list, so logins is never left null after
            // this method.
            logins = new List<Login>();

            LoginListViewItemAdapter emptyAdapter = new LoginListViewItemAdapter(this, logins, isInternetConnected);
            listView.Adapter = emptyAdapter;

        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an OK result is handled; the list is reloaded before the toast so it already
            // shows the new or changed record.
            if (resultCode == Result.Ok)
            {
                populateLogins();
                var inserted = data.GetBooleanExtra("inserted", false);
                var updated = data.GetBooleanExtra("updated", false);

                // Neither flag set means the save was refused for a duplicate title; updated true
                // reports an edit, otherwise inserted true reports a creation. For example,
                // inserted true and updated false gives "created".
                if(inserted.Equals(false) && updated.Equals(false))
                {
                    Toast.MakeText(this, "Login could not be created. Login with same title already exists.", ToastLength.Long).Show();
                    return;
                }

                Toast.MakeText(this, updated ? "Login was successfully updated." : "Login was successfully created.", ToastLength.Long).Show();
            }
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {

            if (v.Id == Resource.Id.lstLogins)
            {
                AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)menuInfo;

                var login = logins[info.Position];

                string title = login.Name;

                menu.SetHeaderTitle(title);

                // Each menu item's id and order equal its index in the login_menu array, which
                // OnContextItemSelected uses to look the name back up.
                string[] menuItemList = Resources.GetStringArray(Resource.Array.login_menu);

                for (int i = 0; i < menuItemList.Length; i++)
                {
                    menu.Add(0, i, i, menuItemList[i]);
                }

            }

        }


        public override bool OnContextItemSelected(IMenuItem item)
        {
            AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;

            int menuItemIndex = item.ItemId;
            string[] menuItemList = Resources.GetStringArray(Resource.Array.login_menu);
            // The chosen action is matched by its text, so the array entries must read exactly
            // "Edit" and "Delete"; any other entry does nothing yet still reports the selection as
            // handled.
            string menuItemName = menuItemList[menuItemIndex];
            string selectedLoginName = logins[info.Position].Name;


            if (menuItemName == "Edit")
            {

                Intent i = new Intent(this, typeof(LoginListItemEditDialogViewController));
                i.PutExtra("btn", "Edit");
                i.PutExtra("loginTitle", selectedLoginName);
                StartActivityForResult(i, 0);
            }


            else if (menuItemName == "Delete")
            {

                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle(selectedLoginName);
                builder.SetMessage("Are you sure to delete this login?");

                // On Yes the record is deleted by its Id and the list rebuilt; the captured
                // position is read before the reload changes the list.
                builder.SetPositiveButton("Yes", (senderAlert, args) => {
                    DbHelper db = new DbHelper();
                    string selected_login_id = logins[info.Position].Id.ToString();
                    db.deleteLogin(selected_login_id);
                    populateLogins();

                });

                builder.SetNegativeButton("No", (senderAlert, args) => {
                });

                builder.Show();
            }


            return true;
        }


        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// FinishAffinity closes this task's activities and the process is then ended, so pressing
        /// back here quits the app rather than returning anywhere.
        /// </summary>
        public override void OnBackPressed()
        {
            FinishAffinity();
            global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
            base.OnDestroy();
        }

        /// <summary>
        /// Signs in with the login's stored password and fills the shared session in
        /// LoginDialogViewController.appCont. It works the same way as the dialog's isLogin, except
        /// that an exception shows the generic network message.
        /// </summary>
        public async Task<bool> isLogin(Login login)
        {
            ProgressDialog progressDialog = null;

            try
            {
                System.Console.WriteLine("Log....Is Logged in Clicked");
                // Unlike the dialog version, the progress dialog is shown before the connectivity
                // check, which is why the offline branch below has to dismiss it too.
                progressDialog = ProgressDialog.Show(this, "Please wait...", "Logging in...", true);

                if (Helper.Common.CheckInternetConnection()){

                    System.Console.WriteLine("Log....Google Request Sent");

                    AppContext ac = new AppContext("", login.Username, "");
                    AuthenticationService service = new AuthenticationService(ac);

                    System.Console.WriteLine("Log... Request Sent");
                    // Signs in with the password saved in the record, not one typed by the user.
                    LoginResponse response = await service.Login(login.ServerIdentifier, login.Username, login.Password);

                    System.Console.WriteLine("Log.... Response received");

                    if (response.Success && response.CanLogin)
                    {
                        var sdkVersion = Build.VERSION.Sdk;
                        global::Android.OS.BuildVersionCodes osVersion = Build.VERSION.SdkInt;
                        string osVersionString = osVersion.ToString();
                        var phoneInfo = Build.Brand + " - " + Build.Model + " - " + osVersionString;

                        ac = new AppContext(sdkVersion, response.UserId.ToString(), phoneInfo);
                        service = new AuthenticationService(ac);

                        // Writes into the dialog class's static session so isAdmin and
                        // isAdminOrParent read this user.
                        LoginDialogViewController.appCont = ac;

                        LoginDialogViewController.appCont.IsAdmin = response.IsAdmin;
                        LoginDialogViewController.appCont.IsParent = response.IsParent;


                        LoginDialogViewController.appCont.UserId = response.UserId;
                        LoginDialogViewController.appCont.UserAccountName = response.AccountName;
                        LoginDialogViewController.appCont.UserAccountId = response.AccountId;
                        LoginDialogViewController.appCont.UserFullname = response.FirstName + " " + response.LastName;

                        LoginDialogViewController.appCont.SupplierName = response.SupplierName;
                        LoginDialogViewController.appCont.SupplierLogoUrl = response.SupplierLogoUrl;

                        LoginDialogViewController.appCont.Server = login.ServerIdentifier;

                        // Keeps an existing server logo; the supplier logo from the response fills
                        // it only when none is stored.
                        if (login.ServerLogoUrl == null)
                        {
                            login.ServerLogoUrl = response.SupplierLogoUrl;
                        }

                        login.LastAccessTime = System.DateTime.Now;
                        LoginDialogViewController.appCont.LoggedInTime = System.DateTime.Now;

                        DbHelper dbhelper = new DbHelper();

                        dbhelper.createdb();

                        string errorMessage = "";
                        // Saves the changed logo and LastAccessTime back to the record after
                        // createdb.
                        dbhelper.updateData(login, ref errorMessage);


                        progressDialog.Dismiss();
                        return true;
                    }

                    progressDialog.Dismiss();

                    string err_msg = "";

                    // Success false shows the server's Error text; Success true with CanLogin
                    // false shows the fixed credentials message.
                    if (response.Success.Equals(false))
                    {
                        err_msg = response.Error.ToString();
                    }

                    if (response.Success.Equals(true))
                    {
                        if (response.CanLogin.Equals(false))
                        {
                            err_msg = "UserName and password does not match. Please input correct credentials and try again.";
                        }
                    }

                    showError(err_msg);
                    return false;

                }
                else
                {
                    progressDialog.Dismiss();
                    showError("Internet Network is not available. Please try again.");
                    return false;
                }

            }
            catch (System.Exception)
            {
                // Every exception, including one from the server call, is reported as a network
                // problem; the null check covers a failure before the progress dialog appeared.
                System.Console.WriteLine("Log.... Exception entered received");
                if (progressDialog != null)
                {
                    progressDialog.Dismiss();
                }
                showError("Internet Network is not available. Please try again.");
                return false;

            }
            
        }

        /// <summary>
        /// Same error presentation as the dialog's showError, but through this activity's
        /// FragmentManager.
        /// </summary>
        public void showError(string err)
        {
            ErrorMessageCustomDialogView errCustomDialog = new ErrorMessageCustomDialogView();
            Bundle errArgs = new Bundle();
            errArgs.PutString("ErrorMsg", err);
            errCustomDialog.Arguments = errArgs;
            global::Android.App.FragmentTransaction ft = this.FragmentManager.BeginTransaction();
            errCustomDialog.Show(ft, "ErrorMsg");
        }


    }
}
