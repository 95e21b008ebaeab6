/*
 * Edits the documents list's filter and account. OnCreateView copies the given filter into the
 * checkboxes and the dd/MM/yyyy date boxes, and copies the list's account into this class's
 * statics, which OnResume then shows. Search_Click reads the controls into a new DocumentFilter
 * and passes it to the host's SearchDocuments, or shows an error and stops when a date won't
 * parse. The host activity must be a TabbedMenuViewController, since every handler casts Activity
 * to it, and filter must be set before the view is made.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using ObnoRo.Common.Extensions;
using ObnoRo.Android.Screens.LoginScreen;
using ObnoRo.Android.Screens.TabbedMenuScreen;
using Fragment = Android.Support.V4.App.Fragment;

namespace ObnoRo.Android.Screens.DocumentScreen
{
    /// <summary>
    /// Shows the documents list's filter and account, and hands a new filter to the menu's
    /// SearchDocuments; an account picked through account search comes back in the statics.
    /// </summary>
    public class DocumentFilterViewController : Fragment
    {
        /// <summary>
        /// Static, so the account survives while account search runs and is shared by every
        /// instance; OnCreateView overwrites both from DocumentListViewController each time the
        /// view is made.
        /// </summary>
        public static string selectedAccountID;
        public static string selectedAccountName;
        /// <summary>
        /// Read only in OnCreateView to fill the controls; a search builds a new filter and leaves
        /// this one unchanged.
        /// </summary>
        public DocumentFilter filter;
        CheckBox chkInvoices, chkOrders, chkQuotes, chkCreditNotes;
        EditText txtFromDate, txtToDate;
        TextView txtAccountName;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_document_filter, container, false);
            chkInvoices = view.FindViewById<CheckBox>(Resource.Id.filterInvoices);
            chkOrders = view.FindViewById<CheckBox>(Resource.Id.filterOrders);
            chkQuotes = view.FindViewById<CheckBox>(Resource.Id.filterQuotes);
            chkCreditNotes = view.FindViewById<CheckBox>(Resource.Id.filterCreditNotes);
            txtFromDate = view.FindViewById<EditText>(Resource.Id.filterFromDate);
            txtToDate = view.FindViewById<EditText>(Resource.Id.filterToDate);
            txtAccountName = view.FindViewById<TextView>(Resource.Id.filterAccountName);
            selectedAccountID = DocumentListViewController.selectedAccountID;
            selectedAccountName = DocumentListViewController.selectedAccountName;

            chkInvoices.Checked = filter.Invoices;
            chkOrders.Checked = filter.Orders;
            chkQuotes.Checked = filter.Quotes;
            chkCreditNotes.Checked = filter.CreditNotes;
            txtFromDate.Text = filter.FromDate.HasValue ? filter.FromDate.Value.ToString("dd/MM/yyyy") : "";
            txtToDate.Text = filter.ToDate.HasValue ? filter.ToDate.Value.ToString("dd/MM/yyyy") : "";

            // Only admin and parent users may filter by another account.
            txtAccountName.Enabled = LoginDialogViewController.isAdminOrParent();
            txtAccountName.Click += (sender, e) => ((TabbedMenuViewController)Activity).setAccountToDocumentFilter();
            view.FindViewById<Button>(Resource.Id.filterSearch).Click += Search_Click;
            return view;
        }

        /// <summary>
        /// Shows the account, which account search may have changed while this screen waited.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            txtAccountName.Text = selectedAccountName;
        }

        void Search_Click(object sender, EventArgs e)
        {
            var docFilter = new DocumentFilter { Invoices = chkInvoices.Checked, Orders = chkOrders.Checked, Quotes = chkQuotes.Checked, CreditNotes = chkCreditNotes.Checked };
            try
            {
                // An empty date box means no limit on that side.
                docFilter.FromDate = txtFromDate.Text == "" ? (DateTime?)null : txtFromDate.Text.ToDate();
                // Only an exactly empty box counts as no limit; a box holding spaces still goes to
                // ToDate. A FormatException from either box skips the search, while other
                // exceptions are not caught here.
                docFilter.ToDate = txtToDate.Text == "" ? (DateTime?)null : txtToDate.Text.ToDate();
            }
            catch (FormatException)
            {
                ((TabbedMenuViewController)Activity).showError("Please enter dates as dd/MM/yyyy.");
                return;
            }
            ((TabbedMenuViewController)Activity).SearchDocuments(docFilter);
        }

        /// <summary>
        /// Sets the picked account back to null; a view made afterwards takes the list's account
        /// again in OnCreateView.
        /// </summary>
        public static void clearStaticValues()
        {
            selectedAccountID = null;
            selectedAccountName = null;
        }
    }
}
