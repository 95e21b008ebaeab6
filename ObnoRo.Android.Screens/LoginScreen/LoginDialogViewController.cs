/*
 * Shows a password dialog for one saved login and signs the user in with it. OnCreateView reads
 * the "loginTitle" argument, loads the stored logins through DbHelper and keeps the one whose Name
 * matches, then wires the login button and raises the keyboard on the password field. Login_Click
 * awaits isLogin, which checks the password and calls AuthenticationService.Login with the stored
 * server and username. On success isLogin fills the static appCont session and writes the record's
 * logo and access time back through DbHelper. The dialog closes and opens the tabbed menu only
 * after isLogin returns true; failures go to showError and leave the dialog open.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Common.Authentication;
using AppContext = ObnoRo.Android.Screens.Helper.AppContext;

namespace ObnoRo.Android.Screens.LoginScreen
{
    public class LoginDialogViewController : DialogFragment
    {
        /// <summary>
        /// Session of the signed-in user, shared statically with the list screen and read by
        /// isAdmin and isAdminOrParent; it stays null until a login succeeds.
        /// </summary>
        public static AppContext appCont;
        View view;
        string loginTitle;

        /// <summary>
        /// The saved record chosen in OnCreateView; isLogin reads its ServerIdentifier and Username
        /// and, after a successful sign-in, changes its logo and access time before saving it.
        /// </summary>
        Login login;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Dialog.SetTitle("Login");
            string loginTitle = Arguments.GetString("loginTitle");
            DbHelper dbHelper = new DbHelper();
            List<Login> logins = dbHelper.getAllLogins();



            if(logins!=null && logins.Count>0){
                
                // Matches on exact, case-sensitive Name equality and takes the first hit in the
                // order getAllLogins returns; for example, two records both named "Main" resolve
                // to the earlier one.
                var loginsList = logins.Where(loginitem => loginitem.Name.Equals(loginTitle));

                login = loginsList.ToList()[0];
            }

            view = inflater.Inflate(Resource.Layout.DialogLoginDialog, container, false);

            Button btnLogin = view.FindViewById<Button>(Resource.Id.btnLogin);
            btnLogin.Click += Login_Click;

            EditText password = view.FindViewById<EditText>(Resource.Id.password);
            password.RequestFocus();
            Dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
            return view;
        }

        /// <summary>
        /// isLogin shows its own error on failure, so nothing else happens here and the dialog
        /// stays open for another try.
        /// </summary>
        private async void Login_Click(object sender, EventArgs e)
        {
            if (await isLogin())
            {
                Dismiss();
                Intent i = new Intent(Activity, typeof(ObnoRo.Android.Screens.TabbedMenuScreen.TabbedMenuViewController));
                StartActivity(i);
                return;
            }
        }

        public async Task<bool> isLogin()
        {
            TextView passwordField = view.FindViewById<EditText>(Resource.Id.password);
            
            // Only a truly empty string is rejected here; a password made of spaces goes on to the
            // server.
            if (passwordField.Text.Equals(""))
            {
                passwordField.SetError("Your Password cannot be empty", null);
                passwordField.RequestFocus();
                return false;
            }
            ProgressDialog progressDialog = null;
            try
            {
                if (Helper.Common.CheckInternetConnection()){
                    progressDialog = ProgressDialog.Show(Activity, "Please wait...", "Logging in...", true);
                    // Provisional session holding just the username, used only for the Login call;
                    // it is replaced below once the server accepts the credentials.
                    AppContext ac = new AppContext("", login.Username, "");
                    AuthenticationService service = new AuthenticationService(ac);

                    LoginResponse response = await service.Login(login.ServerIdentifier, login.Username, passwordField.Text);

                    if (response.Success && response.CanLogin)
                    {
                        var sdkVersion = Build.VERSION.Sdk;
                        global::Android.OS.BuildVersionCodes osVersion = Build.VERSION.SdkInt;
                        string osVersionString = osVersion.ToString();
                        // Device description made of the brand, the model and the SDK level's enum
                        // name joined by " - ", passed into the session built on the next line.
                        var phoneInfo = Build.Brand + " - " + Build.Model + " - " + osVersionString;

                        ac = new AppContext(sdkVersion, response.UserId.ToString(), phoneInfo);
                        service = new AuthenticationService(ac);

                        appCont = ac;

                        appCont.IsAdmin = response.IsAdmin;
                        appCont.IsParent = response.IsParent;


                        appCont.UserId = response.UserId;
                        appCont.UserAccountName = response.AccountName;
                        appCont.UserAccountId = response.AccountId;
                        appCont.UserFullname = response.FirstName + " " + response.LastName;

                        appCont.SupplierName = response.SupplierName;
                        appCont.SupplierLogoUrl = response.SupplierLogoUrl;
                        
                        appCont.Server = login.ServerIdentifier;

                        // An existing server logo is kept; the supplier logo from the response is
                        // copied only when none is stored yet.
                        if (login.ServerLogoUrl == null)
                        {
                            login.ServerLogoUrl = response.SupplierLogoUrl;
                        }

                        login.LastAccessTime = System.DateTime.Now;
                        appCont.LoggedInTime = System.DateTime.Now;

                        DbHelper dbhelper = new DbHelper();

                        // createdb is called before updateData writes the changed logo and
                        // LastAccessTime back to the stored record.
                        dbhelper.createdb();

                        string errorMessage = "";
                        dbhelper.updateData(login,ref errorMessage);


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
                            err_msg ="UserName and password does not match. Please input correct credentials and try again.";
                        }
                    }

                    showError(err_msg);

                    return false;
                }
                else
                {
                    showError("Internet Network is not available. Please try again.");

                    return false;
                }
            }
            catch (Exception ex)
            {
                // progressDialog is still null when the exception comes before it was shown, for
                // example from the connectivity check.
                if (progressDialog != null)
                {
                    progressDialog.Dismiss();
                }

                showError(ex.Message);

                return false;
            }
            
        }

        /// <summary>
        /// Reads the session from the latest successful sign-in on either screen.
        /// </summary>
        public static bool isAdmin()
        {

            return appCont.IsAdmin;
        }
        public static bool isAdminOrParent()
        {

            return appCont.IsAdminOrParent;
        }

        /// <summary>
        /// Shows the message in an ErrorMessageCustomDialogView, passed under the "ErrorMsg"
        /// argument key and shown through this dialog's FragmentManager.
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
