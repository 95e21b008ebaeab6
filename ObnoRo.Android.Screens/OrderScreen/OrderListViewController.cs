/*
 * Lists orders and opens them: OnResume asks DocumentListViewController.listDocuments for orders
 * only and, when the result isn't null, replaces both the list and the adapter. Tapping a row
 * starts OrderEditViewController with that order's document id and customer; the floating button
 * starts OrderCreateViewController with no extras. The host activity must be a
 * TabbedMenuViewController.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ObnoRo.Common.Documents;
using ObnoRo.Android.Screens.DocumentScreen;
using ObnoRo.Android.Screens.TabbedMenuScreen;
using Fragment = Android.Support.V4.App.Fragment;

namespace ObnoRo.Android.Screens.OrderScreen
{
    /// <summary>
    /// The orders of the signed-in user's account; loaded again on each resume, so a created or
    /// edited order shows.
    /// </summary>
    public class OrderListViewController : Fragment
    {
        List<DocumentHeader> orders = new List<DocumentHeader>();
        ListView listView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_order_list, container, false);
            listView = view.FindViewById<ListView>(Resource.Id.ordersListView);
            listView.ItemClick += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(OrderEditViewController));
                // Reads the list that backs the current adapter; both are replaced together in
                // OnResume, so the tapped position names the shown order.
                intent.PutExtra("DocumentID", orders[e.Position].DocumentId);
                intent.PutExtra("selectedAccountID", orders[e.Position].CustomerId);
                intent.PutExtra("selectedAccountName", orders[e.Position].CustomerName);
                StartActivity(intent);
            };
            view.FindViewById<Clans.Fab.FloatingActionButton>(Resource.Id.ordersFab).Click += (sender, e) =>
            {
                StartActivity(new Intent(Activity, typeof(OrderCreateViewController)));
            };
            return view;
        }

        public override async void OnResume()
        {
            base.OnResume();
            var list = await DocumentListViewController.listDocuments((TabbedMenuViewController)Activity, new DocumentFilter { Orders = true }, null);
            // A null result keeps the previous orders and adapter on screen.
            if (list != null)
            {
                orders = list;
                listView.Adapter = new DocumentListViewItemAdapter(Activity, orders, true, "Orders");
            }
        }
    }
}
