/*
 * An activity that edits one order row received through the launching Intent. It shows the row's
 * name, unit price, quantity, comment and a rounded line total, and lets the quantity change by
 * typing or through the plus and minus buttons. OnCreate reads the Intent before filling the
 * controls, because the quantity watcher and both button handlers read orderDetailItem. The
 * quantity field is shared by the watcher, the buttons and the save action, and each of them
 * recomputes the displayed total. Save returns the edited row as the result, while Back returns Ok
 * with Update set to false and no row.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Provider;
using System;
using ObnoRo.Common.Documents;
using ObnoRo.Common;
using ObnoRo.Android.Screens.DocumentScreen;
using Clans.Fab;

namespace ObnoRo.Android.Screens.OrderScreen
{
    [Activity(Label = "OrderDetailItemEdit", ParentActivity = typeof(OrderListViewController), Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class OrderDetailItemEditViewController: ActionBarActivity
    {
        private global::Android.Support.V7.Widget.Toolbar mToolbar;
        private FloatingActionButton addFab;
        private FloatingActionButton minusFab;
        private EditText edtxtQuantity, edtxtComment;
        private TextView txtPrice, txtTotalPrice, txtItemName;
        private decimal price;
        /// <summary>
        /// Last parsed quantity, written by the text watcher, both buttons and the save action, so
        /// whichever ran last decides what is saved.
        /// </summary>
        private float quantity;
        private DocumentRowItem orderDetailItem;
        private int position;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.OrderDetailItemEdit);
            mToolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.mToolbar);
            mToolbar.Title = "Edit Order Detail";
            SetSupportActionBar(mToolbar);
            // The order matters: populateControls reads orderDetailItem, which getIntentValues
            // sets.
            getIntentValues();
            populateControls();

            addFab = FindViewById<FloatingActionButton>(Resource.Id.fab_add);
            minusFab = FindViewById<FloatingActionButton>(Resource.Id.fab_minus);
            addFab.Click += Fab_AddClick;
            minusFab.Click += Fab_MinusClick;
            

        }
        public void getIntentValues()
        {
            // The row arrives as a parcelable extra; when it is missing this is null and
            // populateControls leaves the fields empty.
            orderDetailItem = (DocumentRowItem)this.Intent.GetParcelableExtra("DocumentRowItem");
            // A missing "Position" extra reads as 0, the same as the first row.
            position = this.Intent.GetIntExtra("Position", 0);
        }
        public void populateControls()
        {
            edtxtQuantity = FindViewById<EditText>(Resource.Id.edtxtQuantity);
            edtxtComment = FindViewById<EditText>(Resource.Id.edtxtComment);
            txtPrice = FindViewById<TextView>(Resource.Id.txtPrice);
            txtTotalPrice = FindViewById<TextView>(Resource.Id.txtTotalPrice);
            txtItemName = FindViewById<TextView>(Resource.Id.txtItemName);

            // The watcher is added before the Text is set below, so the initial assignment runs it
            // once and the formatted total written afterwards replaces its result.
            edtxtQuantity.AfterTextChanged += delegate
            {
                // Empty or non-numeric text sets quantity to 0, so the total becomes $0.
                if (edtxtQuantity.Text != "" && float.TryParse(edtxtQuantity.Text, out quantity))
                {
                    float.TryParse(edtxtQuantity.Text, out quantity);
                }
                else
                {
                    quantity = 0;
                }
                // Example: quantity 3 at price 2.499 gives 7.497, rounded to 7.50 and shown as
                // "$7.50"; this path uses ToString, so the decimals shown follow the value's scale
                // rather than a fixed two.
                decimal lineTotal = Convert.ToDecimal(quantity) * orderDetailItem.Price;
                lineTotal = Math.Round(lineTotal, 2);
                txtTotalPrice.Text = "$" + lineTotal.ToString();


            };

            if (orderDetailItem != null)
            {
                edtxtQuantity.Text = orderDetailItem.Quantity.ToString();
                // Moves the cursor to the end of the text, which is repeated after every
                // programmatic change to the quantity.
                edtxtQuantity.SetSelection(edtxtQuantity.Text.Length, edtxtQuantity.Text.Length);
                quantity = orderDetailItem.Quantity;
                decimal price = orderDetailItem.Price;
                price = Math.Round(price, 2);
                txtPrice.Text = "$" + String.Format("{0:0.00}", Math.Round(price, 2));
                decimal lineTotal = Convert.ToDecimal(orderDetailItem.Quantity) * orderDetailItem.Price;
                lineTotal = Math.Round(lineTotal, 2);
                txtTotalPrice.Text = "$" + String.Format("{0:0.00}", Math.Round(lineTotal, 2));
                edtxtComment.Text = orderDetailItem.Comment;
                txtItemName.Text = orderDetailItem.ItemName;
            }
        }
        private void Fab_AddClick(object sender, EventArgs eventArgs)
        {
            // TryParse sets quantity to 0 on failure, so non-numeric text becomes 1 after the
            // increment; "2.5" becomes 3.5.
            float.TryParse(edtxtQuantity.Text, out quantity);
            quantity = quantity + 1;
            // Setting Text also runs the AfterTextChanged watcher, and the total written below
            // then replaces the watcher's unformatted value.
            edtxtQuantity.Text = quantity.ToString();
            edtxtQuantity.SetSelection(edtxtQuantity.Text.Length, edtxtQuantity.Text.Length);

            decimal lineTotal;
            if (edtxtQuantity.Text != null && edtxtQuantity.Text != "")
            {
                // The text here comes from float.ToString in the same culture, so
                // Convert.ToDecimal reads it back in that culture.
                lineTotal = Convert.ToDecimal(edtxtQuantity.Text) * orderDetailItem.Price;
            }
            else
            {
                lineTotal = 0.00m;
            }
            lineTotal = Math.Round(lineTotal, 2);
            txtTotalPrice.Text = "$" + String.Format("{0:0.00}", Math.Round(lineTotal, 2));

        }
        private void Fab_MinusClick(object sender, EventArgs eventArgs)
        {
            // Quantities of 0 or less, or unparsable text, leave everything unchanged, so the
            // minus button never goes below zero.
            float.TryParse(edtxtQuantity.Text, out quantity);
               
            if (txtTotalPrice.Text != "" && quantity > 0)
            {
                // A fraction below one drops to 0 instead of going negative: 0.5 becomes 0, while
                // 2.5 becomes 1.5.
                if (quantity > 0 && quantity < 1)
                {
                    quantity = 0;
                }
                else {
                    quantity = quantity - 1;
                }
                edtxtQuantity.Text = quantity.ToString();
                edtxtQuantity.SetSelection(edtxtQuantity.Text.Length, edtxtQuantity.Text.Length);
                decimal lineTotal;
                if (edtxtQuantity.Text != null && edtxtQuantity.Text != "")
                {
                    lineTotal = Convert.ToDecimal(edtxtQuantity.Text) * orderDetailItem.Price;
                }
                else
                {
                    lineTotal = 0.00m;
                }
                lineTotal = Math.Round(lineTotal, 2);
                txtTotalPrice.Text = "$" + String.Format("{0:0.00}", Math.Round(lineTotal, 2));
            }
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.OrderDetailItemMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {                   
                case Resource.Id.actionSaveDetailItem ://Save menu button click 
                    // The comment and quantity are copied onto the same row object that is then
                    // sent back in the result.
                    orderDetailItem.Comment = edtxtComment.Text;

                    // The text is parsed again only when it differs from the cached quantity's
                    // string form, for example after an edit the watcher could not parse.
                    if (!quantity.ToString().Equals(edtxtQuantity.Text))
                    {
                        float.TryParse(edtxtQuantity.Text, out quantity);
                    }
                    orderDetailItem.Quantity = quantity;
                    var intent = new Intent(this, typeof(OrderEditViewController));
                    intent.PutExtra("DocumentRowItem", orderDetailItem);
                    // Position is added only when above 0, so an edit of the first row returns no
                    // Position extra and the receiver sees its default.
                    if (position > 0)
                    {
                        intent.PutExtra("Position", position);
                    }
                    SetResult(Result.Ok, intent);
                    this.Finish();
                    break;
            }

            // Save finishes the activity and then still falls through to the base handler, like
            // any other menu item.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Back reports Ok with Update false and no row, so the caller can tell it apart from a
            // save.
            var intent = new Intent(this, typeof(OrderEditViewController));
            intent.PutExtra("Update", false);
            SetResult(Result.Ok, intent);
            this.Finish();
        }

    }
}
