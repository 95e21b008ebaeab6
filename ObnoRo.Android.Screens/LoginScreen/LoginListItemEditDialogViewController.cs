/*
 * Adds a saved login or edits an existing one, opened for result by LoginListViewController with
 * request code 849. The "btn" extra picks the mode: "Edit" loads the record whose Name equals the
 * "loginTitle" extra and remembers its Id, and any other value starts a blank entry. On save the
 * fields are validated in order, then DbHelper inserts or updates the record, and on success the
 * activity returns Result.Ok with an "inserted" or "updated" flag and finishes. The
 * remember-password switch decides both whether the password field is editable and whether a
 * password is stored.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Common.Authentication;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace ObnoRo.Android.Screens.LoginScreen
{
    [Activity(Label = "LoginListEditDialog", ParentActivity = typeof(LoginListViewController), Theme = "@style/MyTheme", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginListItemEditDialogViewController : ActionBarActivity
    {
        Toolbar mToolbar;
        /// <summary>
        /// Either "New" or "Edit"; set once in OnCreate and read when saving.
        /// </summary>
        private string editorMode;
        private string loginTitle;
        private EditText txtServerName;
        private EditText txtUserName;
        private EditText txtPassword;
        private EditText txtLoginTitle;
        private global::Android.Widget.Switch chkbxIsRememberPassword;
        /// <summary>
        /// Database Id of the record being edited; assigned only in Edit mode and written back on
        /// update.
        /// </summary>
        private int editID;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetContentView(Resource.Layout.loginlistitem);

            mToolbar = FindViewById<Toolbar>(Resource.Id.wtbar_logindialogtoolbar);
            mToolbar.Title = "Login Details";

            SetSupportActionBar(mToolbar);

            var btn = FindViewById<Button>(Resource.Id.buttonLgnListItmEdtDialog_btnAddLogin);
            txtServerName = FindViewById<EditText>(Resource.Id.edittextloginserver);
            txtUserName = FindViewById<EditText>(Resource.Id.edittextloginuserid);
            txtPassword = FindViewById<EditText>(Resource.Id.edittextloginpassword);
            txtLoginTitle = FindViewById<EditText>(Resource.Id.edittextlogintitle);
            chkbxIsRememberPassword = FindViewById<global::Android.Widget.Switch>(Resource.Id.checkboxloginsaveloginnameandpassword);

            var buttonCaption = Intent.GetStringExtra("btn");
            editorMode = "New";
            // The "btn" extra must be present, because Equals is called on it;
            // LoginListViewController sends "Add" or "Edit".
            if (buttonCaption.Equals("Edit"))
            {
                loginTitle = Intent.GetStringExtra("loginTitle");
                editorMode = "Edit";
                btn.Text = "Update";
                populateControls();
            }
            // New entries start with the switch on, and an edited entry keeps it on only if a
            // password was stored; for example, a record saved with an empty password opens with
            // the switch off and the field disabled.
            chkbxIsRememberPassword.Checked = editorMode == "New" || txtPassword.Text != "";
            txtPassword.Enabled = chkbxIsRememberPassword.Checked;

            // The handler is attached only after the initial state is set, so the assignment above
            // cannot trigger it and clear the loaded password.
            chkbxIsRememberPassword.CheckedChange += chkbxIsRememberPassword_CheckedChange;
            btn.Click += AddLogin_Click;
            txtLoginTitle.RequestFocus();
            this.Window.SetSoftInputMode(global::Android.Views.SoftInput.StateVisible);
        }

        /// <summary>
        /// Turning the switch off empties and disables the password field, so nothing is saved for
        /// it; turning it on only re-enables the field.
        /// </summary>
        private void chkbxIsRememberPassword_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                txtPassword.Enabled = true;
            }
            else
            {
                txtPassword.Text = "";
                txtPassword.Enabled = false;
            }
        }

        /// <summary>
        /// Reads every login and uses the first whose Name equals loginTitle; it expects a match,
        /// because index 0 of an empty result throws.
        /// </summary>
        public void populateControls()
        {
            DbHelper dbh = new DbHelper();
            var loginList = dbh.getAllLogins();
            var readLogins = from login in loginList
                             where login.Name.Equals(loginTitle)
                             select login;
            txtServerName.Text = readLogins.ToList()[0].ServerIdentifier;
            txtUserName.Text = readLogins.ToList()[0].Username;
            txtPassword.Text = readLogins.ToList()[0].Password;
            txtLoginTitle.Text = readLogins.ToList()[0].Name;
            editID = readLogins.ToList()[0].Id;

            // OnCreate recomputes the switch afterwards from the same non-empty-password test, so
            // both agree.
            if (txtPassword.Text != "")
            {
                chkbxIsRememberPassword.Checked = true;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void AddLogin_Click(object sender, EventArgs e)
        {
            // Validation stops at the first empty field, marking it with an error and focusing it;
            // the password is required only while its field is enabled.
            if (txtLoginTitle.Text.Equals(""))
            {
                txtLoginTitle.SetError("Your login title cannot be empty", null);
                txtLoginTitle.RequestFocus();
            }
            else if (txtServerName.Text.Equals(""))
            {
                txtServerName.SetError("Your Server Name cannot be empty", null);
                txtServerName.RequestFocus();
            }
            else if (txtUserName.Text.Equals(""))
            {
                txtUserName.SetError("Your User Name cannot be empty", null);
                txtUserName.RequestFocus();
            }
            else if (txtPassword.Text.Equals("") && txtPassword.Enabled)
            {
                txtPassword.SetError("Your Password cannot be empty", null);
                txtPassword.RequestFocus();
            }
            else
            {
                string serverName = txtServerName.Text;
                string username = txtUserName.Text;
                string loginName = txtLoginTitle.Text;
                string password = txtPassword.Text;
                bool isRememberPassword = chkbxIsRememberPassword.Checked;

                DbHelper dbh = new DbHelper();
                dbh.createdb();

                Login newLogin = new Login();
                newLogin.Username = username;
                // With the switch off an empty password is stored, whatever the field contains.
                if (isRememberPassword)
                {
                    newLogin.Password = password;
                }
                else
                {
                    newLogin.Password = "";
                }
                newLogin.Name = loginName;
                newLogin.ServerIdentifier = serverName;
                string errorMessage = "";
                // Edit mode updates the row with the remembered Id; if the update fails, the
                // message DbHelper wrote into errorMessage is shown and the dialog stays open.
                if (editorMode == "Edit")
                {
                    newLogin.Id = editID;
                    bool isRowUpdated = dbh.updateData(newLogin, ref errorMessage);
                    if (isRowUpdated)
                    {
                        Intent returnIntent = new Intent(this, typeof(LoginListViewController));
                        returnIntent.PutExtra("updated", isRowUpdated);
                        SetResult(Result.Ok, returnIntent);
                        Finish();
                    }
                    else
                    {
                        showError(errorMessage);
                    }
                }

                else
                {
                    // A positive result is the new row's Id and means success; -1 is reported as a
                    // duplicate login name, and any other value leaves the dialog open with no
                    // message.
                    var insertedID = dbh.insertData(newLogin, ref errorMessage);
                    if (insertedID > 0)
                    {
                        Intent returnIntent = new Intent(this, typeof(LoginListViewController));
                        returnIntent.PutExtra("inserted", insertedID > 0);
                        SetResult(Result.Ok, returnIntent);
                        Finish();
                    }
                    else if (insertedID == -1)
                    {
                        showError("This Login Name already exists.");

                    }
                }

            }
        }

        /// <summary>
        /// Shows the text in an ErrorMessageCustomDialogView, passed as the "ErrorMsg" argument;
        /// the fragment tag is also "ErrorMsg".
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
    }
}
