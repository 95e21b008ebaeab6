/*
 * Shows the document headers for the selected account and opens a detail screen when one is
 * tapped. The list is fetched again each time the fragment resumes, using the current filter and
 * the static account id. A failed fetch keeps the earlier list and adapter on screen.
 * listDocuments is static and shows its errors and progress dialog through the tabbed menu
 * activity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ObnoRo.Common.Documents;
using ObnoRo.Android.Screens.LoginScreen;
using ObnoRo.Android.Screens.TabbedMenuScreen;
using Fragment = Android.Support.V4.App.Fragment;

namespace ObnoRo.Android.Screens.DocumentScreen
{
    /// <summary>
    /// The documents that the filter asks for, of the account in selectedAccountID; loaded again
    /// on each resume. Starts with every type and no dates.
    /// </summary>
    public class DocumentListViewController : Fragment
    {
        /// <summary>
        /// Static, so every instance reads the same account. It is passed as filterAccountId on
        /// each resume.
        /// </summary>
        public static string selectedAccountID;
        public static string selectedAccountName;
        DocumentFilter filter = new DocumentFilter { Invoices = true, Orders = true, Quotes = true, CreditNotes = true };
        List<DocumentHeader> documents = new List<DocumentHeader>();
        ListView listView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_document_list, container, false);
            view.FindViewById<TextView>(Resource.Id.documentsAccountName).Text = selectedAccountName;
            listView = view.FindViewById<ListView>(Resource.Id.documentsListView);
            listView.ItemClick += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(DocumentDetailItemListViewController));
                // e.Position indexes documents, which lines up with the rows only because OnResume
                // gives the adapter this same list.
                intent.PutExtra("documentHeader", documents[e.Position].DocumentId);
                StartActivity(intent);
            };
            return view;
        }

        public override async void OnResume()
        {
            base.OnResume();
            // The cast throws unless the fragment is hosted by TabbedMenuViewController.
            var list = await listDocuments((TabbedMenuViewController)Activity, filter, selectedAccountID);
            // A null result means the error has already been shown, so the earlier documents and
            // adapter are kept.
            if (list != null)
            {
                documents = list;
                listView.Adapter = new DocumentListViewItemAdapter(Activity, documents, true, "Documents");
            }
        }

        public DocumentFilter getDocumentFilter()
        {
            return filter;
        }

        public void setDocumentFilter(DocumentFilter docFilter)
        {
            // The new filter is used from the next resume on. Nothing is reloaded here.
            filter = docFilter;
        }

        /// <summary>
        /// Lists the signed-in user's documents of the filter's types and dates, narrowed to
        /// filterAccountId when it is set; null after an error, which is shown.
        /// </summary>
        public static async Task<List<DocumentHeader>> listDocuments(TabbedMenuViewController menu, DocumentFilter documentFilter, string filterAccountId)
        {
            // With no connection, the server is not called and no progress dialog is opened.
            if (!Helper.Common.CheckInternetConnection())
            {
                menu.showError("Internet Network is not available. Please try again.");
                return null;
            }
            var progress = ProgressDialog.Show(menu, "Please wait...", "Loading Documents...", true);
            var service = new DocumentService(LoginDialogViewController.appCont);
            var response = await service.List(LoginDialogViewController.appCont.Server, LoginDialogViewController.appCont.UserAccountId,
                documentFilter.Invoices, documentFilter.Orders, documentFilter.CreditNotes, documentFilter.Quotes, documentFilter.FromDate, documentFilter.ToDate, filterAccountId, 0);
            // The dialog is dismissed before the response is checked, so it closes on success and
            // on a server-reported failure alike.
            progress.Dismiss();
            if (!response.Success)
            {
                menu.showError(response.Error);
                return null;
            }
            return response.Documents.ToList();
        }
    }
}
