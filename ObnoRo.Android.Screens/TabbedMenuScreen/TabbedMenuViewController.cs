/*
 * Main screen after sign-in: a toolbar with a navigation drawer whose entries swap fragments in
 * one container, starting with the order list. Session details such as server, account, sign-in
 * time and supplier logo are read from the static LoginDialogViewController.appCont. The search
 * action opens the document filter seeded with the document list's current filter, and
 * SearchDocuments sends a chosen filter back to the list. Every screen change goes through
 * ReplaceFragment, and the action bar title doubles as the record of which screen is showing,
 * which OnBackPressed reads. Sign-out clears the filter screen's static values and returns to the
 * login list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

using ObnoRo.Android.Screens.DocumentScreen;
using ObnoRo.Android.Screens.HelpScreen;
using ObnoRo.Android.Screens.HomeScreen;
using ObnoRo.Android.Screens.LoginScreen;
using ObnoRo.Android.Screens.OrderScreen;
using ObnoRo.Android.Screens.TermsAndConditionsScreen;
using ObnoRo.Android.Screens.TemplateScreen;
using ObnoRo.Common;
using ObnoRo.Android.Screens.Helper;
using Android.Graphics;
using System.Net;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using ObnoRo.Android.Screens.AccountSearchScreen;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace ObnoRo.Android.Screens.TabbedMenuScreen
{
    [Activity(Label = "TabbedMenuTestController", Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class TabbedMenuViewController : ActionBarActivity
    {
        /// <summary>
        /// Set in OnCreateOptionsMenu; made visible when the document list is shown and hidden when
        /// other entries are chosen.
        /// </summary>
        IMenuItem menuSearchItem;
		private Toolbar mToolbar;
        private MyActionBarDrawerToggle mDrawerToggle;
        private DrawerLayout mDrawerLayout;
        private ListView mLeftDrawer;
        private LinearLayout mDrawerLinear;
        private List<string> mLeftDataSet;
        private FrameLayout mFragmentContainer;

        private ImageView supplierImgLogo;
        private TextView txtSignout;
		private Stack<global::Android.Support.V4.App.Fragment> mStackFragments;
        /// <summary>
        /// Last fragment handed to ReplaceFragment.
        /// </summary>
        private global::Android.Support.V4.App.Fragment mCurrentFragment;

        /// <summary>
        /// One instance of each screen fragment is created in OnCreate and reused on every switch.
        /// </summary>
        DocumentListViewController mDocumentListFragment;
        OrderListViewController mOrderListFragment;
        TemplateListViewController mTemplateListFragment;
        HelpViewController mHelpFragment;
        TermsAndConditionsViewController mTermsAndConditionsFragment;
        DocumentFilterViewController mDocumentFilterFragment;

        private TabbedMenuListItemAdapter mLeftAdapter;
        private TextView txtServerName;
        private TextView txtAccountName;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);
            Console.WriteLine("Log.... tabbed view controller Request received.");
            SetContentView(Resource.Layout.tabbedmenu);

            string pushMessage = "";
            // Text from a push notification, when present in the intent, is shown as a long toast.
            if (Intent.GetStringExtra("NotificationMessage") != null)
            {
                pushMessage = Intent.GetStringExtra("NotificationMessage");
                Toast.MakeText(this, pushMessage, ToastLength.Long).Show();
            }

            mToolbar = FindViewById<Toolbar>(Resource.Id.wtbar_toolbar);
            mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.wtbar_drawer_layout);
            mLeftDrawer = FindViewById<ListView>(Resource.Id.wtbar_left_drawer);
            mDrawerLinear = FindViewById<LinearLayout>(Resource.Id.wtbar_drawer_linear);
            supplierImgLogo = FindViewById<ImageView>(Resource.Id.wtbar_my_image);
            txtSignout = FindViewById<TextView>(Resource.Id.wtbar_signout_text);
            txtServerName = FindViewById<TextView>(Resource.Id.wtbar_serv_name_txt);
            txtAccountName = FindViewById<TextView>(Resource.Id.wtbar_acc_name_txt);
            // appCont must already be filled in before this activity starts, since every session
            // field is read from it here.
            txtServerName.Text = "You are logged into server '" + LoginDialogViewController.appCont.Server + "' as";
            TextView txtSigninTime = FindViewById<TextView>(Resource.Id.wtbar_signed_time_txt);
            txtSigninTime.Text = "since " + LoginDialogViewController.appCont.LoggedInTime.ToString();
            txtAccountName.Text = LoginDialogViewController.appCont.UserAccountName;
            mFragmentContainer = FindViewById<FrameLayout>(Resource.Id.wtbar_frag_container);
            
            //Fragments
            mDocumentListFragment = new DocumentListViewController();
            mOrderListFragment = new OrderListViewController();
            mTemplateListFragment = new TemplateListViewController();
            mHelpFragment = new HelpViewController();
            mTermsAndConditionsFragment = new TermsAndConditionsViewController();
            mDocumentFilterFragment = new DocumentFilterViewController();
			mStackFragments = new Stack<global::Android.Support.V4.App.Fragment>();
            //ListDrawer selection flag settings.
            mLeftDrawer.Tag = 0;
            // Set actionbar.
            SetSupportActionBar(mToolbar);
            // ListDrawer 
            mLeftDataSet = new List<string>();
            // The drawer's order and labels come from this list; ListView_ItemClick and the
            // adapter both switch on these exact strings.
            mLeftDataSet.Add("Orders");
            mLeftDataSet.Add("Documents");
            mLeftDataSet.Add("Template");
            mLeftDataSet.Add("Help");
            mLeftDataSet.Add("Terms and Conditions");
            mLeftAdapter = new TabbedMenuListItemAdapter(this, mLeftDataSet);
            mLeftDrawer.Adapter = mLeftAdapter;
            mLeftDrawer.ItemClick += ListView_ItemClick;
            
            // The toggle links the toolbar's home button to the drawer; SyncState below makes its
            // icon match the drawer's current state.
            mDrawerToggle = new MyActionBarDrawerToggle(this, mDrawerLayout, Resource.String.drawer_open, Resource.String.drawer_close);
            mDrawerLayout.SetDrawerListener(mDrawerToggle);

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);

            mDrawerToggle.SyncState();

            String strImageUrl = LoginDialogViewController.appCont.SupplierLogoUrl;

            // Up to three download attempts on WebException, with the reachability check repeated
            // before each; when the check fails no logo is loaded and no error is shown. With the
            // counter at 1, failures move it to 2 and then 3, and the third failure shows the
            // timeout message.
            int reconnectAttempt = 1;
            if (strImageUrl != null && strImageUrl != string.Empty)
            {
            retry:
                try
                {
                    if (Helper.Common.CheckInternetConnection())
                    {
                        setSupplierLogoImage(strImageUrl);
                    }
                }
                catch (WebException) {
                    if (reconnectAttempt < 3)
                    {
                        reconnectAttempt++;
                        goto retry;
                    }
                    else
                        showError("Request timed out. Menu Image could not be downloaded.");
                }
            }

            // The drawer starts closed and the order list is the first fragment shown.
            mDrawerLayout.CloseDrawer(mDrawerLinear);
            Console.WriteLine("Log.... set order list as visible activity.");
            ReplaceFragment(mOrderListFragment);
            SupportActionBar.SetTitle(Resource.String.orders_str);
            txtSignout.Click += txtSignOutEvent;
        }

        public void setSupplierLogoImage(String imageURL)
        {
            var bmpImage = Helper.Common.GetImageBitmapFromUrl(imageURL);
            supplierImgLogo.SetImageBitmap(bmpImage);
        }
        
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu, menu);
            menuSearchItem = menu.FindItem(Resource.Id.action_search);
            return base.OnCreateOptionsMenu(menu);
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toggle sees every selection first so the home button opens or closes the drawer;
            // other items still fall through to the checks below.
            mDrawerToggle.OnOptionsItemSelected(item);

            // Search hides its own action, copies the document list's filter into the filter
            // fragment, and shows that fragment with the matching title.
            if (item.ItemId.Equals(Resource.Id.action_search))
            {
                menuSearchItem.SetVisible(false);
                mDocumentFilterFragment.filter = mDocumentListFragment.getDocumentFilter();
                ReplaceFragment(mDocumentFilterFragment);
                SupportActionBar.SetTitle(Resource.String.document_filter_str);
            }

            return base.OnOptionsItemSelected(item);
        }
        
        /// <summary>
        /// Clears the filter screen's static values, then opens the login list with "Exit" and the
        /// user's full name so it prefills the user name and clears the password, and finishes this
        /// activity.
        /// </summary>
        private void txtSignOutEvent(object sender, EventArgs e)
        {
            // Sign Out.
            DocumentFilterViewController.clearStaticValues();
            Intent signout = new Intent(this, typeof(LoginListViewController));
            signout.PutExtra("Exit", true);
            signout.PutExtra("UserName", LoginDialogViewController.appCont.UserFullname);
            StartActivity(signout);
            this.Finish();
        }

        /// <summary>
        /// Every selection hides search first; only Documents shows it again, after pointing the
        /// document list's static account at the signed-in user's own account.
        /// </summary>
        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            String label = mLeftDataSet[e.Position];
            menuSearchItem.SetVisible(false);
            switch (label)
            {
                case "Documents":
                    mDrawerLayout.CloseDrawer(mDrawerLinear);
                    DocumentListViewController.selectedAccountID = LoginDialogViewController.appCont.UserAccountId;
                    DocumentListViewController.selectedAccountName = LoginDialogViewController.appCont.UserAccountName;
                    ReplaceFragment(mDocumentListFragment);
                    SupportActionBar.SetTitle(Resource.String.documents_str);
                    menuSearchItem.SetVisible(true);
                    break;
                case "Orders":
                    mDrawerLayout.CloseDrawer(mDrawerLinear);
                    ReplaceFragment(mOrderListFragment);
                    SupportActionBar.SetTitle(Resource.String.orders_str);
                    break;
                case "Template":
                    mDrawerLayout.CloseDrawer(mDrawerLinear);
                    ReplaceFragment(mTemplateListFragment);
                    SupportActionBar.SetTitle(Resource.String.template_str);
                    break;
                case "Help":
                    mDrawerLayout.CloseDrawer(mDrawerLinear);
                    ReplaceFragment(mHelpFragment);
                    SupportActionBar.SetTitle(Resource.String.help_str);
                    break;
                case "Terms and Conditions":
                    mDrawerLayout.CloseDrawer(mDrawerLinear);
                    ReplaceFragment(mTermsAndConditionsFragment);
                    SupportActionBar.SetTitle(Resource.String.terms_and_conidtions_str);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing for a fragment already visible, so choosing the current screen again adds
        /// no transaction; every other switch replaces the container's content and is recorded on
        /// the back stack.
        /// </summary>
        public void ReplaceFragment(global::Android.Support.V4.App.Fragment fragment)
        {
            if (fragment.IsVisible)
                return;

            global::Android.Support.V4.App.FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.wtbar_frag_container, fragment);
            transaction.AddToBackStack(null);
            transaction.Commit();
            mCurrentFragment = fragment;
        }

        public void setAccountToDocumentFilter()
        {
            // Passes parentDocumentFilterViewController (2) as the "Parent" extra; StartActivity
            // is used, so no result comes back to OnActivityResult from this call.
            Intent accountActivity = new Intent(this, typeof(AccountSearchListViewController));
            accountActivity.PutExtra("Parent", Helper.Common.parentDocumentFilterViewController);
            this.StartActivity(accountActivity);
        }
		
		protected override async void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                    string selectedAccountId = data.GetStringExtra("SelectedAccountId");
                    string selectedAccountName = data.GetStringExtra("SelectedAccountName");
            }
		}
		
		protected override void OnResume()
		{
			base.OnResume();
		}
		
		/// <summary>
		/// Copies the filter screen's static account into the document list's static account,
		/// applies the filter, and shows the list with search visible.
		/// </summary>
		public void SearchDocuments(DocumentFilter docFilter)
		{
            DocumentListViewController.selectedAccountID = DocumentFilterViewController.selectedAccountID;
            DocumentListViewController.selectedAccountName = DocumentFilterViewController.selectedAccountName;
            mDocumentListFragment.setDocumentFilter(docFilter);
            ReplaceFragment(mDocumentListFragment);
            SupportActionBar.SetTitle(Resource.String.documents_str);
            menuSearchItem.SetVisible(true);
        }

        public void showError(string err)
        {
            ErrorMessageCustomDialogView customDialog = new ErrorMessageCustomDialogView();
            Bundle customBundle = new Bundle();
            customBundle.PutString("ErrorMsg", err);
            customDialog.Arguments = customBundle;
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            customDialog.Show(transaction, "ErrorMsg");
        }

        /// <summary>
        /// base.OnBackPressed is never called, so back neither pops the back stack nor closes the
        /// activity. From the document filter it returns to the document list; from any other
        /// title, including the orders title, it shows the order list, and ReplaceFragment does
        /// nothing if that list is already visible.
        /// </summary>
        public override void OnBackPressed()
        {
            if (SupportActionBar.Title.Equals(this.GetString(Resource.String.document_filter_str)))
            {
                ReplaceFragment(mDocumentListFragment);
                menuSearchItem.SetVisible(true);
                SupportActionBar.SetTitle(Resource.String.documents_str);
            }
            else
            {
                if (SupportActionBar.Title.Equals(this.GetString(Resource.String.orders_str)))
                {
                    ReplaceFragment(mOrderListFragment);
                    SupportActionBar.SetTitle(Resource.String.orders_str);
                    menuSearchItem.SetVisible(false);
                }
                else
                {
                    ReplaceFragment(mOrderListFragment);
                    SupportActionBar.SetTitle(Resource.String.orders_str);
                    menuSearchItem.SetVisible(false);
                }
            }
        }
	}
}
